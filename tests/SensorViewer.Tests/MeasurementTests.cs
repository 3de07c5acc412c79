using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SensorViewerGUI;
using GraphPane = ZedGraph.GraphPane;
using RollingPointPairList = ZedGraph.RollingPointPairList;
using ZedGraphControl = ZedGraph.ZedGraphControl;
using Xunit;

namespace SensorViewer.Tests
{
    // Measuring from the main window: Run and Stop on the product's measurement panel, the chart and
    // its filter, CSV logging, and disconnecting while the measurement runs.
    public class MeasurementTests
    {
        public static IEnumerable<object[]> Products()
        {
            // The main window's paths: a stick product on the generic panel, SF04 on its own panel,
            // the gas meter's panel and a cable product on the generic panel.
            yield return new object[] { AppComHwType.IoWarrior, AppProductType.Shtc1, null, null };
            yield return new object[] { AppComHwType.SensorCable, AppProductType.LiquidFlowSensor_SF04, "sf04", null };
            yield return new object[] { AppComHwType.SensorCable, AppProductType.GasmeterReferenceDesign, "sf06", "0=gasmeter" };
            yield return new object[] { AppComHwType.SensorCable, AppProductType.Eris, "sf06", null };
        }

        private static MainForm Connect(AppComHwType aHw, AppProductType aProduct, string aSensor, string aBus)
        {
            return aHw == AppComHwType.IoWarrior ? GuiDriver.ConnectStick(aProduct) : GuiDriver.ConnectCable(aProduct, aSensor, aBus);
        }

        private static RollingPointPairList RunUntilCharted(MainForm aForm, int aPoints)
        {
            DataVisualizationControl chart = GuiDriver.Find<DataVisualizationControl>(aForm, "_DataVisualizationControl");
            int channel = SensorViewerControl.AppLayerManager.SensorProduct.GetListOfEnabledMeasureChannels().First();
            GuiDriver.Click(aForm, "_BtnRun");
            Assert.True(SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning);
            GuiDriver.WaitFor(() => chart.GetChannelPoints(channel) != null && chart.GetChannelPoints(channel).Count >= aPoints);
            GuiDriver.Click(aForm, "_BtnStop");
            Assert.False(SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning);
            return chart.GetChannelPoints(channel);
        }

        // G3 and G4: every product connects from the main window, Run charts its samples, Stop ends
        // the measurement.
        [Theory]
        [MemberData(nameof(Products))]
        public void G4_RunChartsTheSamplesOfEachProduct(AppComHwType aHw, AppProductType aProduct, string aSensor, string aBus)
        {
            using (MainForm form = Connect(aHw, aProduct, aSensor, aBus))
            {
                Assert.Equal(System.Drawing.Color.Black, SensorViewerControl.ToolStripStatusLabel.ForeColor);
                RollingPointPairList points = RunUntilCharted(form, 1);
                Assert.All(Enumerable.Range(0, points.Count), i => Assert.False(double.IsNaN(points[i].Y)));
                form.Close();
            }
        }

        // G4: Eris fills channel 0 with flow whatever measurement is chosen; the curve and the axis
        // are named after the quantity the samples carry.
        [Fact]
        public void G4_CurveIsNamedAfterTheQuantityItPlots()
        {
            using (MainForm form = GuiDriver.ConnectCable(AppProductType.Eris, "sf06"))
            {
                ComboBox measurement = GuiDriver.Find<ComboBox>(form, "_CBoxMeasurement");
                measurement.SelectedIndex = 1;
                RollingPointPairList points = RunUntilCharted(form, 1);
                GraphPane pane = GuiDriver.Find<ZedGraphControl>(form, "_ZedGraph").GraphPane;
                Assert.NotEqual(measurement.SelectedItem.ToString(), pane.CurveList[0].Label.Text);
                Assert.Equal("Flow linearized", pane.CurveList[0].Label.Text);
                Assert.StartsWith("Flow linearized [", pane.YAxis.Title.Text);
                Assert.InRange(points[0].Y, 4000.0, 6000.0);
                form.Close();
            }
        }

        // G4 error path: samples a missing sensor doesn't give are not charted, and the status line
        // says why.
        [Fact]
        public void G4_FailedSampleShowsItsErrorInTheStatusLine()
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", null);
            using (MainForm form = new MainForm())
            {
                form.Show();
                form.Connect(AppComHwType.IoWarrior, AppProductType.Shtc1, null, null);
                GuiDriver.Click(form, "_BtnRun");
                GuiDriver.WaitFor(() => SensorViewerControl.ToolStripStatusLabel.Text.StartsWith("Error: "));
                GuiDriver.Click(form, "_BtnStop");
                Assert.Equal(0, GuiDriver.Find<DataVisualizationControl>(form, "_DataVisualizationControl").GetChannelPoints(0).Count);
                form.Close();
            }
        }

        // G4: the moving average over the chosen depth is the mean of the newest charted values;
        // "No Filter" gives none (Sht3x charts temperature and humidity). Relative time starts at the
        // first sample.
        [Fact]
        public void G4_FilterGivesTheMovingAverageOfTheNewestValues()
        {
            using (MainForm form = GuiDriver.ConnectStick(AppProductType.Sht3x))
            {
                GuiDriver.Find<RadioButton>(form, "_RBtnRelative").Checked = true;
                RollingPointPairList points = RunUntilCharted(form, 3);
                Assert.InRange(points[0].X, 0.0, 5.0);

                GuiDriver.Find<NumericUpDown>(form, "_NumFilterDepth").Value = 2;
                GuiDriver.Find<ComboBox>(form, "_CBoxFilter").SelectedIndex = 1;
                double expected = (points[points.Count - 1].Y + points[points.Count - 2].Y) / 2;
                Assert.StartsWith(expected.ToString("G6") + ";", GuiDriver.Find<Label>(form, "_LblFilteredValue").Text);

                GuiDriver.Find<ComboBox>(form, "_CBoxFilter").SelectedIndex = 0;
                Assert.Equal("-; -", GuiDriver.Find<Label>(form, "_LblFilteredValue").Text);
                form.Close();
            }
        }

        // G5: the log file holds the data header and one row per sample charted.
        [Fact]
        public void G5_LoggingWritesTheHeaderAndOneRowPerSample()
        {
            string path = Path.Combine(Path.GetTempPath(), "G5_" + Guid.NewGuid().ToString("N") + ".csv");
            using (MainForm form = GuiDriver.ConnectStick(AppProductType.Sht3x))
            {
                form.StartLogging(path);
                RollingPointPairList points = RunUntilCharted(form, 2);
                form.StopLogging();

                string[] lines = File.ReadAllLines(path);
                Assert.StartsWith("\"Sample #\"", lines[0]);
                Assert.Contains("[", lines[0]);
                Assert.Equal(points.Count, lines.Length - 1);
                Assert.StartsWith("\"0\"", lines[1]);
                form.Close();
            }
            File.Delete(path);
        }

        // G12: Disconnect while measuring stops the measurement, shuts the system down and removes
        // the panels; another product then loads, and closing while measuring ends it all.
        [Fact]
        public void G12_DisconnectWhileMeasuringThenReconnectAndClose()
        {
            using (MainForm form = GuiDriver.ConnectStick(AppProductType.Sht3x))
            {
                SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
                GuiDriver.Click(form, "_BtnRun");
                GuiDriver.Pump(300);
                ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems["_MenuItemDisconnect"].PerformClick();
                Assert.False(product.MeasureThreadRunning);
                Assert.False(SensorViewerControl.AppLayerManager.SystemLoaded);
                Assert.Empty(form.Controls.Find("_PanelHost", true).Single().Controls);
                Assert.Empty(GuiDriver.Find<ZedGraphControl>(form, "_ZedGraph").GraphPane.CurveList);

                Environment.SetEnvironmentVariable("IOWKIT_SENSOR", "Sts3x");
                form.Connect(AppComHwType.IoWarrior, AppProductType.Sts3x, null, null);
                Assert.True(SensorViewerControl.AppLayerManager.SystemLoaded);
                product = SensorViewerControl.AppLayerManager.SensorProduct;
                GuiDriver.Click(form, "_BtnRun");
                GuiDriver.Pump(300);
                form.Close();
                Assert.False(product.MeasureThreadRunning);
                Assert.False(SensorViewerControl.AppLayerManager.SystemLoaded);
            }
        }
    }
}
