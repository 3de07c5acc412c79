using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SensorViewerGUI;
using Xunit;

namespace SensorViewer.Tests
{
    // Drives the program as a user would: the stand-ins chosen by environment, MainForm connected the
    // way AppLoadForm hands it on (for the cable after the SHDLC panel's scan), controls found by name.
    public static class GuiDriver
    {
        public static MainForm ConnectStick(AppProductType aProduct)
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", aProduct.ToString());
            MainForm form = new MainForm();
            form.Show();
            form.Connect(AppComHwType.IoWarrior, aProduct, null, null);
            Pump(100);
            return form;
        }

        // aBus: SHDLC_SIM_BUS (null for the default cable at 0, gas meter at 1); aSensor: SHDLC_SIM_SENSOR.
        public static MainForm ConnectCable(AppProductType aProduct, string aSensor, string aBus = null)
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_SENSOR", aSensor);
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", aBus);
            ShdlcConnectionControl connection = new ShdlcConnectionControl(AppComHwType.SensorCable, aProduct);
            connection.PreferedBaudrate = 115200;
            Assert.True(connection.ScanForShdlcDevice());
            MainForm form = new MainForm();
            form.Show();
            form.Connect(AppComHwType.SensorCable, aProduct, connection.ComHwConfig, connection.ComProtocolConfig);
            Pump(100);
            return form;
        }

        public static T Find<T>(Control aRoot, string aName) where T : Control
        {
            return (T)aRoot.Controls.Find(aName, true).Single();
        }

        public static T FindPanel<T>(Form aForm) where T : Control
        {
            return aForm.Controls.Find("_PanelHost", true).Single().Controls.OfType<T>().Single();
        }

        // Raises the control's Click as a mouse click on it would.
        public static void Click(Control aRoot, string aName)
        {
            Control control = aRoot.Controls.Find(aName, true).Single();
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Pump(0);
        }

        public static void Pump(int aMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            } while (watch.ElapsedMilliseconds < aMs);
        }

        public static void WaitFor(Func<bool> aCondition, int aTimeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!aCondition())
            {
                Assert.True(watch.ElapsedMilliseconds < aTimeoutMs, "timed out");
                Pump(20);
            }
        }
    }
}
