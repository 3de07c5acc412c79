/*
 * Provides a visualization panel derived from SensorViewerControl: a ZedGraph chart of the
 * running measurement, one curve per enabled channel, and the value of the chosen MeasureFilter
 * per channel beside it. Each curve is named after the channel info its samples carry; the first
 * failed sample of a run is shown in the status line. Initialize subscribes to the product's
 * measure thread events and Deinitialize drops them and the curves. The designer routes both
 * Resize and Move to ResizeControl, which suspends layout and then resumes it with an immediate
 * layout pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SensorViewer;
using ZedGraph;


namespace SensorViewerGUI
{
    public partial class DataVisualizationControl : SensorViewerControl
    {
        public enum SamplingTimeResType
        {
            SecondsInt,
            SecondsFloat,
            MillisecondsInt,
        }

        /// <summary>
        /// Number of points each curve keeps; older points roll out.
        /// </summary>
        private const int ChartCapacity = 2000;
        private static readonly Color[] _CurveColors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple };

        /// <summary>
        /// The points of each enabled channel of the running measurement, by channel number.
        /// </summary>
        private readonly Dictionary<int, RollingPointPairList> _ChannelPoints = new Dictionary<int, RollingPointPairList>();
        private SensorProduct _SensorProduct;
        private bool _SampleErrorShown;

        public DataVisualizationControl()
        {
            InitializeComponent();

            _CBoxFilter.Items.Add(new MeasureFilterNoFilter());
            _CBoxFilter.Items.Add(new MeasureFilterAverage());
            _CBoxFilter.SelectedIndex = 0;
        }

        public override void Initialize()
        {
            if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            _SensorProduct = SensorViewerControl.AppLayerManager.SensorProduct;
            _SensorProduct._BeforeMeasureThreadStartedEvent += BeforeMeasureThreadStartedEventHandler;
            _SensorProduct._NewMeasureDataEvent += NewMeasureDataEventHandler;
        }

        public override void Deinitialize()
        {
            if (_SensorProduct == null)
                return;

            _SensorProduct._BeforeMeasureThreadStartedEvent -= BeforeMeasureThreadStartedEventHandler;
            _SensorProduct._NewMeasureDataEvent -= NewMeasureDataEventHandler;
            _SensorProduct = null;
            _ZedGraph.GraphPane.CurveList.Clear();
            _ChannelPoints.Clear();
            _LblFilteredValue.Text = "-";
            _ZedGraph.Invalidate();
        }

        /// <summary>
        /// The points of a channel, or null when the channel is not charted.
        /// </summary>
        public RollingPointPairList GetChannelPoints(int aChannel)
        {
            RollingPointPairList points;
            _ChannelPoints.TryGetValue(aChannel, out points);
            return points;
        }

        /// <summary>
        /// Sets up one curve per enabled channel and the time axis.
        /// </summary>
        private void BeforeMeasureThreadStartedEventHandler(object sender)
        {
            GraphPane pane = _ZedGraph.GraphPane;
            pane.CurveList.Clear();
            _ChannelPoints.Clear();

            bool absolute = _SensorProduct.TimeStampFormat == TimeInfoFormat.Absolute;
            pane.XAxis.Type = absolute ? AxisType.Date : AxisType.Linear;
            pane.XAxis.Title.Text = absolute ? "Time" : "Time [s]";
            pane.YAxis.Title.Text = "";
            _SampleErrorShown = false;

            foreach (int channel in _SensorProduct.GetListOfEnabledMeasureChannels())
            {
                RollingPointPairList points = new RollingPointPairList(ChartCapacity);
                _ChannelPoints[channel] = points;
                pane.AddCurve("", points, _CurveColors[channel % _CurveColors.Length], SymbolType.None);
            }
            _LblFilteredValue.Text = "-";
            _ZedGraph.AxisChange();
            _ZedGraph.Invalidate();
        }

        /// <summary>
        /// Raised on the measure thread, so the data is handed to the GUI thread.
        /// </summary>
        private void NewMeasureDataEventHandler(object sender, MeasEventData aMeasData)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<MeasEventData>(AddMeasureData), aMeasData);
            else
                AddMeasureData(aMeasData);
        }

        private void AddMeasureData(MeasEventData aMeasData)
        {
            GraphPane pane = _ZedGraph.GraphPane;
            foreach (int channel in aMeasData.GetMeasureChannelNumbers())
            {
                RollingPointPairList points = GetChannelPoints(channel);
                if (points == null)
                    continue;

                // The product fills each channel with its own quantity, which the event names.
                MeasureInfo measureInfo = aMeasData.GetMeasureChannelInfo(channel);
                pane.CurveList.Find(curve => curve.Points == points).Label.Text = measureInfo.ProdMeasType.ToString();
                if (pane.CurveList[0].Points == points)
                    pane.YAxis.Title.Text = measureInfo.ProdMeasType.AxisLable() + " [" + measureInfo.UnitCode.ToUnitStringLog() + "]";

                for (int i = 0; i < aMeasData.NoOfEntries; i++)
                {
                    MeasSample sample = aMeasData.GetMeasureSample(i, channel);
                    if (sample.Error == AppLayerError.Type.NoError)
                        points.Add(aMeasData.GetFormattedTimeStamp(aMeasData.TimeStampFormat, i), sample.GetDoubleValue());
                    else if (!_SampleErrorShown)
                    {
                        WriteToolStripStatusLable("Error: " + AppLayerError.Translate(sample.Error), true);
                        _SampleErrorShown = true;
                    }
                }
            }
            UpdateFilteredValue();
            _ZedGraph.AxisChange();
            _ZedGraph.Invalidate();
        }

        /// <summary>
        /// Shows the chosen filter's value of each charted channel; "-" where the filter gives none.
        /// </summary>
        private void UpdateFilteredValue()
        {
            MeasureFilter filter = (MeasureFilter)_CBoxFilter.SelectedItem;
            List<string> values = new List<string>();
            foreach (KeyValuePair<int, RollingPointPairList> channelPoints in _ChannelPoints)
            {
                double value = filter.Filter(channelPoints.Value, (int)_NumFilterDepth.Value);
                values.Add(double.IsNaN(value) ? "-" : value.ToString("G6", CultureInfo.CurrentCulture));
            }
            _LblFilteredValue.Text = values.Count == 0 ? "-" : string.Join("; ", values);
        }

        private void _CBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFilteredValue();
        }

        private void ResizeControl()
        {
            this.SuspendLayout();
            // Passing true runs any pending layout at once, so children are laid out again on
            // every size or position change.
            this.ResumeLayout(true);
        }

        private void DataVisualizationControl_Resize(object sender, EventArgs e)
        {
            ResizeControl();
        }
    }
}
