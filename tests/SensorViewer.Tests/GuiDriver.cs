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

        public static void Raise(Control aControl, string aOnMethod)
        {
            aControl.GetType().GetMethod(aOnMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null).Invoke(aControl, new object[] { EventArgs.Empty });
            Pump(0);
        }

        // Runs a user action while a timer answers the modal dialog it opens (aDialog sets its
        // controls, then its OK is clicked unless aDialog closed it); a message box is closed and fails
        // the test.
        public static void User(Action aAction, Action<Form> aDialog = null)
        {
            string message = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            message = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            form.Close();
                        }
                        else if (form.Modal && aDialog != null)
                        {
                            aDialog(form);
                            aDialog = null;
                            if (form.DialogResult == DialogResult.None)
                                Click(form, "_BtnOK");
                        }
                    }
                };
                timer.Start();
                aAction();
                Pump(100);
            }
            Assert.Null(message);
            Assert.Null(aDialog);
        }

        // Mono's DoEvents raises no Idle, on which the panels update their controls.
        public static void Pump(int aMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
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
