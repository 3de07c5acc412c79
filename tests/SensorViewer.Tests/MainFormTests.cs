using System;
using System.Linq;
using System.Windows.Forms;
using SensorViewerGUI;
using Xunit;

namespace SensorViewer.Tests
{
    // The program from its start: MainForm connecting, showing the product's panels, disconnecting.
    public class MainFormTests
    {
        // G1 and the connect error path: without the stick the load fails, the status line says why,
        // nothing stays loaded and the same window then connects once the stick is there.
        [Fact]
        public void G1_ConnectWithoutHardwareShowsTheErrorAndTheFormStaysUsable()
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", "NoStick");
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Connect(AppComHwType.IoWarrior, AppProductType.Sht3x, null, null);
                Assert.Contains("Could not connect to USB stick", SensorViewerControl.ToolStripStatusLabel.Text);
                Assert.False(SensorViewerControl.AppLayerManager.SystemLoaded);

                Environment.SetEnvironmentVariable("IOWKIT_SENSOR", "Sht3x");
                form.Connect(AppComHwType.IoWarrior, AppProductType.Sht3x, null, null);
                Assert.True(SensorViewerControl.AppLayerManager.SystemLoaded);
                form.Close();
                Assert.False(SensorViewerControl.AppLayerManager.SystemLoaded);
            }
        }

        // G3: an error the product's panel reports while it initializes stays in the status line
        // (the SF04 panel with an SDP3x on the cable).
        [Fact]
        public void G3_PanelErrorOnConnectStaysInTheStatusLine()
        {
            using (MainForm form = GuiDriver.ConnectCable(AppProductType.LiquidFlowSensor_SF04, "sdp3x"))
            {
                Assert.StartsWith("Error", SensorViewerControl.ToolStripStatusLabel.Text);
                form.Close();
            }
        }

        // G2: each stick product loads with its protocol settings and shows its panels.
        [Theory]
        [InlineData(AppProductType.Sht1x7x, typeof(MeasureControlGeneric))]
        [InlineData(AppProductType.Sht2x, typeof(ElaraProductControl))]
        [InlineData(AppProductType.Sht3x, typeof(MonsunProductControl))]
        [InlineData(AppProductType.Shtc1, typeof(MeasureControlGeneric))]
        [InlineData(AppProductType.Sts21, typeof(MeasureControlGeneric))]
        [InlineData(AppProductType.Stsc1, typeof(Stsc1ProductControl))]
        [InlineData(AppProductType.Sts3x, typeof(Sts3xProductControl))]
        [InlineData(AppProductType.LiquidFlowSensor_SF04, typeof(TitanProductControlAdvAdv))]
        [InlineData(AppProductType.Atlas, typeof(MeasureControlGeneric))]
        [InlineData(AppProductType.Sfm4100Series, typeof(TitanProductControl))]
        [InlineData(AppProductType.Sdp600Series, typeof(TitanProductControl))]
        public void G2_StickProductConnectsAndShowsItsPanel(AppProductType aProduct, Type aPanel)
        {
            using (MainForm form = GuiDriver.ConnectStick(aProduct))
            {
                Assert.Equal(System.Drawing.Color.Black, SensorViewerControl.ToolStripStatusLabel.ForeColor);
                Assert.Single(form.Controls.Find("_PanelHost", true).Single().Controls.Cast<Control>(), c => c.GetType() == aPanel);
                form.Close();
            }
        }
    }
}
