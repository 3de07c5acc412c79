using System;
using System.Linq;
using System.Windows.Forms;
using SensorViewerGUI;
using Xunit;

namespace SensorViewer.Tests
{
    // G2/G3 start in AppLoadForm (run under Xvfb): choosing the cable adds the SHDLC connection
    // panel, choosing the stick removes it again, and OK with the cable scans the port through the
    // panel (stubs/shdlc: the cable answers at address 0).
    public class GuiTests
    {
        [Fact]
        public void AppLoadFormSwitchesHardwareAndScansTheCable()
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_SENSOR", "sf06");
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", null);
            using (var form = new AppLoadForm(new AppLayerManager()))
            {
                form.Show();
                var hardware = (ComboBox)form.Controls.Find("_ComboBoxComHardware", true).Single();
                int stickWidth = form.Width;
                Assert.Empty(form.Controls.OfType<ShdlcConnectionControl>());

                hardware.SelectedItem = AppComHwType.SensorCable;
                Assert.Single(form.Controls.OfType<ShdlcConnectionControl>());
                Assert.True(form.Width > stickWidth);

                hardware.SelectedItem = AppComHwType.IoWarrior;
                Assert.Empty(form.Controls.OfType<ShdlcConnectionControl>());

                hardware.SelectedItem = AppComHwType.SensorCable;
                ((Button)form.Controls.Find("_BtnOK", true).Single()).PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.EndsWith(", 115200", form.ComHwConfigShdlc.ConnectionString);
                Assert.Equal(0, form.ComProtocolConfigShdlc.DeviceAddress);
                Assert.Contains("found", form.Text);
            }
        }
    }
}
