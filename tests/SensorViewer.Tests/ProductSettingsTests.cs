using System;
using System.Linq;
using System.Windows.Forms;
using SensorViewerGUI;
using Xunit;

namespace SensorViewer.Tests
{
    // G6-G8: the product settings changed in the panels and their dialogs as a user does, then checked
    // in what the panel or dialog shows after a re-read and in what the sensor holds. Connects and
    // clicks run under User, so a message box fails the test instead of blocking it.
    public class ProductSettingsTests
    {
        // G6 on the stick: the resolution chosen in the Titan panel's combo is written to the sensor.
        [Theory]
        [InlineData(AppProductType.Sdp600Series)]
        public void G6_TitanResolutionIsWrittenAndReadBack(AppProductType aProduct)
        {
            MainForm form = null;
            GuiDriver.User(() => form = GuiDriver.ConnectStick(aProduct));
            using (form)
            {
                ComboBox resolution = GuiDriver.Find<ComboBox>(GuiDriver.FindPanel<TitanProductControl>(form), "_CBoxResolution");
                int chosen = (int)resolution.SelectedItem == 14 ? 13 : 14;
                GuiDriver.User(() => resolution.SelectedItem = chosen);
                GuiDriver.User(() => form.Connect(AppComHwType.IoWarrior, aProduct, null, null));

                Assert.Equal(chosen, GuiDriver.Find<ComboBox>(GuiDriver.FindPanel<TitanProductControl>(form), "_CBoxResolution").SelectedItem);
                Assert.Equal(chosen, Resolution());
                form.Close();
            }
        }

        // G6 over the cable: a resolution chosen in the SF04 panel, then a default resolution set in
        // its dialog, which the sensor takes on at the reset the panel sends.
        [Fact]
        public void G6_CableLiquiFlowResolutionAndDefaultResolution()
        {
            MainForm form = null;
            GuiDriver.User(() => form = GuiDriver.ConnectCable(AppProductType.LiquidFlowSensor_SF04, "sf04"));
            using (form)
            {
                MeasureControlScLiquiFlowSensor panel = GuiDriver.FindPanel<MeasureControlScLiquiFlowSensor>(form);
                ComboBox resolution = GuiDriver.Find<ComboBox>(panel, "_CBoxResolution");
                GuiDriver.User(() => { resolution.SelectedItem = 11; GuiDriver.Raise(resolution, "OnSelectionChangeCommitted"); });
                Assert.Equal(11, Resolution());

                int chosen = 0;
                GuiDriver.User(() => GuiDriver.Click(panel, "_BtnEditDefaultResolution"), dialog =>
                {
                    ComboBox setting = (ComboBox)dialog.Controls["_CBoxSetting"];
                    setting.SelectedItem = chosen = (int)setting.SelectedItem == 13 ? 12 : 13;
                });
                Assert.Equal(chosen, resolution.SelectedItem);
                Assert.Equal(chosen, Resolution());
                Assert.Equal(chosen, ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetDefaultResolution(true));
                form.Close();
            }
        }

        // G7: in the register panel of the Titan products a register is read, written and read back,
        // and an EEPROM word is written and read.
        [Theory]
        [InlineData(AppProductType.Sdp600Series)]
        public void G7_TitanRegisterAndEepromAreWrittenAndReadBack(AppProductType aProduct)
        {
            MainForm form = null;
            GuiDriver.User(() => form = GuiDriver.ConnectStick(aProduct));
            using (form)
            {
                TitanProductControlAdvAdv panel = GuiDriver.FindPanel<TitanProductControlAdvAdv>(form);
                TitanProduct product = (TitanProduct)SensorViewerControl.AppLayerManager.SensorProduct;
                ComboBox register = GuiDriver.Find<ComboBox>(panel, "_CBoxRegister");
                TextBox content = GuiDriver.Find<TextBox>(panel, "_TbxRegisterContent");
                GuiDriver.User(() => register.SelectedItem = "Advanced User Register");
                ushort written = (ushort)(ConversionHelper.HexStrToInt(content.Text) ^ 0x0200);
                GuiDriver.User(() => { content.Text = ConversionHelper.IntToHexStr(written, 4); GuiDriver.Click(panel, "_BtnRegWrite"); });
                GuiDriver.User(() => { register.SelectedIndex = 0; register.SelectedItem = "Advanced User Register"; });
                Assert.Equal(ConversionHelper.IntToHexStr(written, 4), content.Text);
                Assert.Equal(AppLayerError.Type.NoError, product.ReadRegister(TitanSensor.TitanRegID.AdvUserReg, out ushort value));
                Assert.Equal(written, value);

                TextBox data = GuiDriver.Find<TextBox>(panel, "_TbxData");
                GuiDriver.User(() => { GuiDriver.Find<TextBox>(panel, "_TbxAddress").Text = "0x0100"; data.Text = "0xBEEF"; GuiDriver.Click(panel, "_BtnEepromWrite"); });
                GuiDriver.User(() => { data.Text = "0x0000"; GuiDriver.Click(panel, "_BtnEepromRead"); });
                Assert.Equal("0xBEEF", data.Text);
                Assert.Equal(AppLayerError.Type.NoError, product.ReadEeprom(0x100, out value));
                Assert.Equal(0xBEEF, value);
                form.Close();
            }
        }

        // G8 on the stick: the heater check box switches the heater bit of the status register.
        [Theory]
        [InlineData(AppProductType.Sht3x)]
        [InlineData(AppProductType.Sts3x)]
        public void G8_HeaterCheckBoxSwitchesTheHeater(AppProductType aProduct)
        {
            MainForm form = null;
            GuiDriver.User(() => form = GuiDriver.ConnectStick(aProduct));
            using (form)
            {
                CheckBox heater = GuiDriver.Find<CheckBox>(form, "_CbxHeater");
                GuiDriver.User(() => heater.Checked = true);
                Assert.Equal(0x2000, Status() & 0x2000);
                GuiDriver.User(() => heater.Checked = false);
                Assert.Equal(0, Status() & 0x2000);
                form.Close();
            }
        }

        // G8 over the cable: the default heater dialog writes the heater bits of the sensor's default
        // register, which the dialog shows again when reopened.
        [Fact]
        public void G8_CableLiquiFlowDefaultHeaterSetting()
        {
            MainForm form = null;
            GuiDriver.User(() => form = GuiDriver.ConnectCable(AppProductType.LiquidFlowSensor_SF04, "sf04"));
            using (form)
            {
                MeasureControlScLiquiFlowSensor panel = GuiDriver.FindPanel<MeasureControlScLiquiFlowSensor>(form);
                bool keepOn = false;
                GuiDriver.User(() => GuiDriver.Click(panel, "_BtnEditDefaultHeaterSetting"), dialog =>
                {
                    ((ComboBox)dialog.Controls["_CBoxSetting"]).SelectedItem = TitanSensor.HeaterPowerUpBehavior.NeverPoerUp;
                    CheckBox keep = dialog.Controls.OfType<CheckBox>().Single();
                    keep.Checked = keepOn = !keep.Checked;
                });
                object shown = null;
                GuiDriver.User(() => GuiDriver.Click(panel, "_BtnEditDefaultHeaterSetting"), dialog =>
                    shown = ((ComboBox)dialog.Controls["_CBoxSetting"]).SelectedItem + " " + dialog.Controls.OfType<CheckBox>().Single().Checked);
                Assert.Equal("NeverPoerUp " + keepOn, shown);
                ushort bits = (ushort)(((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).SensorCable.ReadDefaultRegister(Melmevan.SHDLC.SensorCable.TitanRegister.AdvUserRegister) & 0x7000);
                Assert.Equal(keepOn ? 0x3000 : 0x2000, bits);
                form.Close();
            }
        }

        private static int Status()
        {
            SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
            ushort status;
            Assert.Equal(AppLayerError.Type.NoError, product is MonsunProduct monsun
                ? monsun.ReadRegister(MonsunSensor.MonsunRegID.SysStatReg, out status)
                : ((MonsunSTS3xProduct)product).ReadRegister(MonsunSensor.MonsunRegID.SysStatReg, out status));
            return status;
        }

        private static int Resolution()
        {
            SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
            Assert.Equal(AppLayerError.Type.NoError, product.GetResolution(product.GetCurrentMeasurementType(0), out int resolution));
            return resolution;
        }
    }
}
