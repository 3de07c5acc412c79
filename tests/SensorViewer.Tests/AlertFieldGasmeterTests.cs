using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SensorViewerGUI;
using Xunit;

namespace SensorViewer.Tests
{
    // Product settings from their panels and dialogs: alert limits and indicator (G9), calibration
    // field (G10), gas-meter settings and gas recognition (G11).
    public class AlertFieldGasmeterTests
    {
        // The temperature group of an alert-limit dialog (Monsun shows humidity beside it).
        private static Control TempLimits(Form aDialog)
        {
            return aDialog.Controls.Find("_GbxTitle", true).Single(g => g.Text.Contains("Temperature"));
        }

        private static float DeviceHighSet(SensorProduct aProduct)
        {
            float temp, humi;
            if (aProduct is MonsunProduct)
                ((MonsunProduct)aProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, out temp, out humi);
            else
                ((MonsunSTS3xProduct)aProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, out temp);
            return temp;
        }

        // G9: the limits read into the dialog, a high set limit below the room's 23 degC written on
        // OK and shown again on reopening; the next measurement raises the alert, the indicator
        // turns red; the former limits written back clear it.
        [Theory]
        [InlineData(AppProductType.Sht3x)]
        [InlineData(AppProductType.Sts3x)]
        public void G9_AlertLimitsAreWrittenReadBackAndDriveTheIndicator(AppProductType aProduct)
        {
            using (MainForm form = GuiDriver.ConnectStick(aProduct))
            {
                SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
                string dialogName = aProduct == AppProductType.Sht3x ? "MonsunAlertConfig" : "Sts3xAlertConfig";
                Label indicator = GuiDriver.Find<Label>(form, "_LabTempAlert");
                decimal shown = 0, former = 0;
                System.Collections.Generic.List<string> opened = new System.Collections.Generic.List<string>();

                GuiDriver.User(() => GuiDriver.Click(form, "_BtnAlertConfig"), d =>
                {
                    opened.Add(d.Name);
                    NumericUpDown highSet = GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownHighSet");
                    former = highSet.Value;
                    GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownHighClear").Value = -45M + 189 * 0.341796875M;
                    highSet.Value = -45M + 190 * 0.341796875M;   // 19.94 degC
                });
                Assert.InRange(former, 50M, 70M);   // the sensor's default, about 60 degC
                GuiDriver.User(() => GuiDriver.Click(form, "_BtnAlertConfig"), d =>
                {
                    opened.Add(d.Name);
                    shown = GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownHighSet").Value;
                    GuiDriver.Click(d, "_BtnCancel");
                });
                Assert.Equal(19.94, (double)shown, 2);   // the sensor keeps 9 bits of the limit
                Assert.Equal(19.94, DeviceHighSet(product), 2);

                MeasValue value;
                product.Measure(0, out value);
                GuiDriver.WaitFor(() => indicator.BackColor == Color.Red);

                GuiDriver.User(() => GuiDriver.Click(form, "_BtnAlertConfig"), d =>
                {
                    opened.Add(d.Name);
                    GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownHighSet").Value = former;
                    GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownHighClear").Value = former - 1M;
                });
                product.Measure(0, out value);
                GuiDriver.WaitFor(() => indicator.BackColor == Color.LightGray);
                Assert.Equal(new[] { dialogName, dialogName, dialogName }, opened);
                form.Close();
            }
        }

        // G9: in degF the dialog takes limits down to the sensor's -45 degC (-49 degF); a low set
        // limit of about -40 degF written on OK is shown again on reopening.
        [Theory]
        [InlineData(AppProductType.Sht3x)]
        [InlineData(AppProductType.Sts3x)]
        public void G9_FahrenheitLimitsReachTheSensorsLowEnd(AppProductType aProduct)
        {
            using (MainForm form = GuiDriver.ConnectStick(aProduct))
            {
                SensorViewerControl.AppLayerManager.SensorProduct.SelectMeasurement(0, aProduct == AppProductType.Sht3x
                    ? (ProdMeasType)new MonsunProdMeasType(MonsunProdMeasureID.TempMeasFahrenheit)
                    : new Sts3xProdMeasType(Sts3xProdMeasureID.TempMeasFahrenheit));
                decimal shown = 0;
                GuiDriver.User(() => GuiDriver.Click(form, "_BtnAlertConfig"), d =>
                    GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownLowSet").Value = -49M + 15 * 0.615234375M);
                GuiDriver.User(() => GuiDriver.Click(form, "_BtnAlertConfig"), d =>
                {
                    shown = GuiDriver.Find<NumericUpDown>(TempLimits(d), "_NbrUpDownLowSet").Value;
                    GuiDriver.Click(d, "_BtnCancel");
                });
                Assert.InRange(shown, -40.5M, -39M);
                form.Close();
            }
        }

        // G10: a calibration field chosen in the panel becomes the sensor's active one and the panel
        // re-reads it with its scale factor; a default field set in the dialog is active after the
        // reset and shown.
        [Fact]
        public void G10_CalibrationFieldChangesAndIsReadBack()
        {
            using (MainForm form = GuiDriver.ConnectCable(AppProductType.LiquidFlowSensor_SF04, "sf04"))
            {
                ScLiquiFlowSensorProduct product = (ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct;
                ComboBox field = GuiDriver.Find<ComboBox>(form, "_CBoxCalibField");
                Assert.Equal(0, field.SelectedItem);

                field.SelectedItem = 2;
                GuiDriver.Raise(field, "OnSelectionChangeCommitted");
                Assert.Equal(2, product.GetActiveCalibrationField());
                Assert.Equal(2, field.SelectedItem);
                Assert.Equal("1000", GuiDriver.Find<Label>(form, "_LblScaleFactorVal").Text);

                object shown = null;
                string opened = null;
                GuiDriver.User(() => GuiDriver.Click(form, "_BtnEditDefaultCalibField"), d =>
                {
                    opened = d.Name;
                    shown = GuiDriver.Find<ComboBox>(d, "_CBoxSetting").SelectedItem;
                    GuiDriver.Find<ComboBox>(d, "_CBoxSetting").SelectedItem = 3;
                });
                Assert.Equal("ScLiquiFlowSelectDefaultForm", opened);
                Assert.Equal(0, shown);
                Assert.Equal(3, product.GetActiveCalibrationField());
                Assert.Equal(3, field.SelectedItem);
                form.Close();
            }
        }

        // G11: units, standard conditions and Gasmeter Mode chosen in the panel reach the product on
        // Run; a manual gas recognition runs to its end; after Stop the panel re-reads the product
        // and shows the same choices, without an error box.
        [Fact]
        public void G11_GasmeterSettingsAreWrittenAndReadBackAndGasRecognitionRuns()
        {
            using (MainForm form = GuiDriver.ConnectCable(AppProductType.GasmeterReferenceDesign, "sf06", "0=gasmeter"))
            {
                MeasureControlGasmeterRefDesign panel = GuiDriver.FindPanel<MeasureControlGasmeterRefDesign>(form);
                ShdlcGasMeterRefDesignProduct product = (ShdlcGasMeterRefDesignProduct)SensorViewerControl.AppLayerManager.SensorProduct;
                string[] boxes = { "_CbxUnitPrefixAndUnit", "_CbxUnitTimebase", "_CbxUnitStdCondT", "_CbxUnitStdCondP", "_ComboboxMeasurementMode" };
                object[] chosen = { MeasureControlGasmeterRefDesign.GasmeterUnitPrefixAndUnit.m3, MeasureControlGasmeterRefDesign.GasmeterUnitTimebase.h,
                    MeasureControlGasmeterRefDesign.GasmeterUnitStdTemp.C_20, MeasureControlGasmeterRefDesign.GasmeterUnitStdPressure.HPA_980_67,
                    MeasureControlGasmeterRefDesign.GasmeterMeasureMode.Gasmeter_Mode };
                for (int i = 0; i < boxes.Length; i++)
                    GuiDriver.Find<ComboBox>(form, boxes[i]).SelectedItem = chosen[i];

                GuiDriver.User(() =>   // no error box on the way
                {
                    GuiDriver.Click(form, "_BtnRun");
                    Button force = GuiDriver.Find<Button>(form, "_BtnForceManualGasRecognition");
                    GuiDriver.WaitFor(() => force.Enabled);
                    GuiDriver.Click(form, "_BtnForceManualGasRecognition");
                    GuiDriver.WaitFor(() => force.Text == "Gas Recognition running...");
                    GuiDriver.WaitFor(() => force.Text == "Force Manual Gas Recognition", 10000);
                    Assert.Equal(ShdlcGasMeterRefDesignProduct.ManualGasRecognitionState.GasRecognitionIdle, product.ManualGasRecognitionRequest);
                    GuiDriver.Click(form, "_BtnStop");

                    Assert.Equal(new[] { 2000, 30000, 86400 }, new[] { product.QuickMeasureIntervalMs, product.AccurateMeasureIntervalMs, product.GasRecognitionIntervalS });
                    UnitCode flow = product.UserUnitCodeFlow;
                    Assert.Equal(new object[] { Prefix.PrefixEnum.kilo, Unit.UnitEnum.StandardLiterUserDefined, TimeBase.TimeBaseEnum.perHour, 20.0f, 980.67f },
                        new object[] { flow.Prefix.Val, flow.Unit.Val, flow.TimeBase.Val, flow.Unit.StdCondTempC, flow.Unit.StdCondPressureHpa });

                    for (int i = 0; i < boxes.Length; i++)
                        GuiDriver.Find<ComboBox>(form, boxes[i]).SelectedIndex = 0;
                    panel.Initialize();
                });
                Assert.Equal(chosen, boxes.Select(b => GuiDriver.Find<ComboBox>(form, b).SelectedItem));
                form.Close();
            }
        }
    }
}
