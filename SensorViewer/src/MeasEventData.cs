using System;
using System.Collections.Generic;

namespace SensorViewer
{
    /// <summary>Provides storage for a number of consolidated measurements (1 or more samples per channel).</summary>
    //##ModelId=48C4A92503DE
    public class MeasEventData : ICloneable
    {
        /// <summary>Time info format. To ensure correct logging.</summary>
        //##ModelId=48C552CD02EE
        private TimeInfoFormat _TimeStampFormat;

        //##ModelId=49BC071101E9
        /// <summary>Measurement cycle number.</summary>
        private List<ulong> _MeasNumbers;
        //##ModelId=48C4A9F80186
        /// <summary>Timestamp for the measurement (format: Absolute or Relative).</summary>
        private List<DateTime> _TimeStamps;
        /// <summary>Measurements (key: measure channel nbr).</summary>
        private Dictionary<int, List<MeasSample>> _MeasSamples;

        /// <summary>Contains the measure channel information for all measure channels in MeasSamples.</summary>
        //##ModelId=497BF31F029E
        private Dictionary<int, MeasureInfo> _MeasChInfo;

        //##ModelId=48C5533E00E4
        /// <summary>Creates a data storage object.</summary>
        /// <remarks>Use this constructor to create a data storage object that will hold data of the given channels.
        /// Up to now, it is only possible to log measurement data that has the same sample rate (PollingCycle/Sample).</remarks>
        /// <param name="aUsedChannels">The used channels. Key: measure channel number, Value: measured value (for construction of this object a null value).</param>
        public MeasEventData(List<int> aUsedChannels)
        {
            // Each channel starts with an empty sample list and a null MeasureInfo.
            // SetMeasureChannelInfo must fill the MeasureInfo before GetMeasureChannelInfo is
            // used.
            this._MeasNumbers = new List<ulong>();
            this._TimeStamps = new List<DateTime>();
            this._MeasSamples = new Dictionary<int, List<MeasSample>>();
            this._MeasChInfo = new Dictionary<int, MeasureInfo>();
            for (int i = 0; i < aUsedChannels.Count; i++)
            {
                this._MeasSamples.Add(aUsedChannels[i], new List<MeasSample>());
                this._MeasChInfo.Add(aUsedChannels[i], null);
            }
        }

        //##ModelId=48F985DB0109
        /// <summary>Copy constructor.</summary>
        /// <param name="aMeasEventData">Object that will be copied.</param>
        public MeasEventData(MeasEventData aMeasEventData)
        {
            // create new storage for measure numbers and time stamps
            this._MeasNumbers = new List<ulong>(aMeasEventData._MeasNumbers.Count);
            // Only the first NoOfEntries values are copied. That count comes from _MeasNumbers,
            // which every Add grows together with the timestamps and samples.
            this._TimeStamps = new List<DateTime>(aMeasEventData._TimeStamps.Count);
            // copy data
            for (int i = 0; i < aMeasEventData.NoOfEntries; i++)
            {
                this._MeasNumbers.Add(aMeasEventData._MeasNumbers[i]);
                this._TimeStamps.Add(aMeasEventData._TimeStamps[i]);
            }

            // create new storage for measure samples
            this._MeasSamples = new Dictionary<int, List<MeasSample>>();
            // copy data
            foreach (KeyValuePair<int, List<MeasSample>> kvp in aMeasEventData._MeasSamples)
            {
                this._MeasSamples.Add(kvp.Key, new List<MeasSample>(kvp.Value.Count));
                for (int i = 0; i < aMeasEventData.NoOfEntries; i++)
                {
                    // Samples are cloned, so changes to the copy do not reach the source.
                    this._MeasSamples[kvp.Key].Add((MeasSample)kvp.Value[i].Clone());
                }
            }

            // create new storage for measure channel info
            this._MeasChInfo = new Dictionary<int, MeasureInfo>();
            // copy data
            foreach (KeyValuePair<int, MeasureInfo> kvp2 in aMeasEventData._MeasChInfo)
            {
                // Channels whose MeasureInfo is still null keep a null entry in the copy's info map.
                this._MeasChInfo.Add(kvp2.Key, kvp2.Value != null ? (MeasureInfo)kvp2.Value.Clone() : null);
            }

            // copy time stamp format
            _TimeStampFormat = aMeasEventData._TimeStampFormat;
        }

        //##ModelId=48C55344018C
        /// <summary>Creates a copy of the data storage object.</summary>
        /// <returns>Exact copy of the data storage object (with its new location in memory).
        /// Note: the copy will return a copy of the default format.</returns>
        public object Clone()
        {
            return new MeasEventData(this);
        }

        //##ModelId=4A29C173023C
        /// <summary>Add data to the storage object.</summary>
        /// <param name="aMeasNbr">Measurements number/cycle number.</param>
        /// <param name="aTimeStamp">Time stamp.</param>
        /// <param name="aMeasValues">Measurements.</param>
        public void Add(ulong aMeasNbr, DateTime aTimeStamp, Dictionary<int, MeasSample> aMeasValues)
        {
            // Together with the key check below, this requires exactly the channels given at
            // construction. Dictionary keys are unique, so a matching count with no unknown key
            // means the same set.
            if (aMeasValues.Count != this.NoOfChannels) throw (new Exception("MeasEventData.Add: number of measured values does not match with the number of channels in the MeasEventData object."));
            foreach (int key in aMeasValues.Keys)
            {
                if (!this._MeasSamples.ContainsKey(key)) throw (new Exception("MeasEventData.Add: the measure channel number does not exist in the MeasEventData object."));
            }
            this._MeasNumbers.Add(aMeasNbr);
            this._TimeStamps.Add(aTimeStamp);
            foreach(KeyValuePair<int, MeasSample>kvp in aMeasValues)
            {
                // The sample is cloned, so the caller can reuse its dictionary and samples after
                // the call.
                this._MeasSamples[kvp.Key].Add((MeasSample)kvp.Value.Clone());
            }
        }

        //##ModelId=49B294D70145
        /// <summary>Returns the stroed measurement cycle number for the given index.</summary>
        /// <param name="aIndex">Index for for the measurement cycle number to be returned.</param>
        /// <returns>Measurement cycle number.</returns>
        public ulong GetMeasNbr(int aIndex)
        {
            if (aIndex >= NoOfEntries) throw (new Exception("MeasEventData.GetMeasNbr: index is out of range."));
            return (_MeasNumbers[aIndex]);
        }

        //##ModelId=49BEBEA9031D
        /// <summary>Gets the time stamp for the given index.</summary>
        /// <param name="aIndex">Measurement sample number/index.</param>
        /// <returns>Time stamp for the measurement sample.</returns>
        public DateTime GetTimeStamp(int aIndex)
        {
            if (aIndex >= NoOfEntries) throw (new Exception("MeasEventData.GetTimeStamp: index is out of range."));
            return (_TimeStamps[aIndex]);
        }

        //##ModelId=49BECA5B0122
        /// <summary>Gets a formatted time stamp for the given index.</summary>
        /// <param name="aTimeStampFormat">Time stamp format (Absolute or Relative).</param>
        /// <param name="aIndex">Measurement sample number/index.</param>
        /// <exception cref="Exception">thrown when on error</exception>"
        /// <returns>Formattted time stamp for the measurement sample.</returns>
        public double GetFormattedTimeStamp(TimeInfoFormat aTimeStampFormat, int aIndex)
        {
            if (aIndex >= NoOfEntries) throw (new Exception("MeasEventData.GetFormattedTimeStamp: index is out of range."));
            // The data holds timestamps in one format only, so converting to the other format is
            // refused.
            if (aTimeStampFormat != TimeStampFormat) throw (new Exception("MeasEventData.GetFormattedTimeStamp: the requested time stamp format must be the same format as the data."));

            switch (aTimeStampFormat)
            {
                case TimeInfoFormat.Absolute:
                    // Absolute time is returned as an OLE Automation date: days as a double, with
                    // the time as the fraction.
                    return (_TimeStamps[aIndex].ToOADate());
                case TimeInfoFormat.Relative:
                    // Example: a relative stamp of 2.5 s is returned as 2.5.
                    return (_TimeStamps[aIndex].Ticks / (double)TimeSpan.TicksPerSecond);
                default:
                    throw (new Exception("MeasEventData.GetFromattedTimeStamp: unknown time stamp format."));
            }
        }

        //##ModelId=48CF2DC70167
        //##ModelId=48F966310213
        /// <summary>Gets a measurement for the given index (sample number) and channel number.</summary>
        /// <param name="aIndex">Measurement sample number/index.</param>
        /// <param name="aMeasChannel">Measurement channel.</param>
        /// <returns>MeasSample sample</returns>
        public MeasSample GetMeasureSample(int aIndex, int aMeasChannel)
        {
            if (aIndex >= NoOfEntries) throw (new Exception("MeasEventData.GetMeasureSample: index is out of range."));
            if (!_MeasSamples.ContainsKey(aMeasChannel)) throw (new Exception("MeasEventData.GetMeasureSample: there is no data for the given measure channel."));
            // A clone is returned, so callers cannot change the stored sample.
            return ((MeasSample)_MeasSamples[aMeasChannel][aIndex].Clone());
        }

        //##ModelId=49BED27903B4
        /// <summary>Clears the measurement and time info storage.</summary>
        public void Clear()
        {
            this._MeasNumbers.Clear();
            this._TimeStamps.Clear();
            foreach (KeyValuePair<int, List<MeasSample>>kvp in this._MeasSamples)
            {
                // The channel keys and their MeasureInfo stay in place. Only the entries are
                // removed, so the object can be refilled with the same channels.
                kvp.Value.Clear();
            }
        }

        //##ModelId=497BE72F007E
        /// <summary>Returns true if the MeasEventData object contains values for the given measure channel.</summary>
        /// <param name="aChannelNbr">Measure channel number.</param>
        /// <returns>True = data exists, False = no data for the given channel.</returns>
        public bool ContainsDataForChannel(int aChannelNbr)
        {
            return (_MeasSamples.ContainsKey(aChannelNbr));
        }

        //##ModelId=497CFAE50287
        /// <summary>Sets the information for the given measure channel.</summary>
        /// <param name="aChannelNbr">Measure channel number.</param>
        /// <param name="aMeasureInfo">Measure info for the given channel.</param>
        public void SetMeasureChannelInfo(int aChannelNbr, MeasureInfo aMeasureInfo)
        {
            if (!_MeasChInfo.ContainsKey(aChannelNbr)) throw (new Exception("MeasEventData.SetMeasureChannelInfo: measure channel does not exist in data object."));
            // A clone is stored, so later changes to the caller's object do not alter this data.
            _MeasChInfo[aChannelNbr] = (MeasureInfo)aMeasureInfo.Clone();
        }

        //##ModelId=48C4AAD9008A
        /// <summary>Returns the corresponding measure channel info for the requested channel number.</summary>
        /// <param name="aChannelNbr">Number of the requested measure channel.</param>
        /// <returns>Measure channel info for the requested measure channel.</returns>
        public MeasureInfo GetMeasureChannelInfo(int aChannelNbr)
        {
            if (!_MeasChInfo.ContainsKey(aChannelNbr)) throw (new Exception("MeasEventData.GetMeasureChannelInfo: measure channel does not exist in data object."));
            return ((MeasureInfo)_MeasChInfo[aChannelNbr].Clone());
        }

        /// <summary>Gets the channels numbers of the measured values (i.e. the channels contained in the measurement data).</summary>
        /// <returns>List off the measurement channel numbers.</returns>
        public List<int> GetMeasureChannelNumbers()
        {
            List<int> numbers = new List<int>();

            // The keys come from the info map rather than the sample map. Both maps hold the same
            // channel keys.
            foreach (KeyValuePair<int, MeasureInfo> kvp in this._MeasChInfo)
            {
                numbers.Add(kvp.Key);
            }
            return (numbers);
        }

        //##ModelId=49B29537024E
        /// <summary>Gets the total number of data entries for a variable (in case of polling: number of Periods, in case of measure: number of Pans.</summary>
        //##ModelId=48C4A9B80222
        public int NoOfEntries
        {
            ////##ModelId=48C4A9DA02A8
            get { return (_MeasNumbers.Count); }
        }

        //##ModelId=49B29E810169
        /// <summary>Gets the total number of measurement channels.</summary>
        //##ModelId=48C5339F001F
        public int NoOfChannels
        {
            ////##ModelId=48C533CD02A8
            get { return (_MeasSamples.Count); }
        }

        //##ModelId=49C7AB03021F
        /// <summary>True if this is the first measure event (measure cycle number = 0), false otherwise.</summary>
        //##ModelId=49C7AAFE0289
        public bool FirstMeasureEvent
        {
            get
            {
                if (_MeasNumbers.Count == 0) return (false);
                // Cycle number 0 on the first entry marks the start of a measurement. DataLogger
                // uses this to write the headers again.
                if (_MeasNumbers[0] == 0) return (true);
                return (false);
            }
        }

        //##ModelId=48D8C3580355
        /// <summary>Time format of the time stamp information.</summary>
        //##ModelId=48C4AD4C00C8
        public TimeInfoFormat TimeStampFormat
        {
            ////##ModelId=48D8C3BB01E6
            get { return (_TimeStampFormat); }
            ////##ModelId=48D8C3C5026F
            set { _TimeStampFormat = value; }
        }

        //##ModelId=48542AFF01D5
        /// <summary>Creates a data storage object (hidden constructor).</summary>
        //##ModelId=48542AFF01C5
        private MeasEventData()
        {
        }
    }
}
