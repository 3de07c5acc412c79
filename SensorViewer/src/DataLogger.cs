using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Windows.Forms;

namespace SensorViewer
{
    /// <summary>Handles data logging to CSV file.</summary>
    public class DataLogger
    {
        // member vars
        /// <summary>Header for log file.</summary>
        //##ModelId=489ED1EF0259
        private List<KeyValuePair<string, string>> _LogFileHeader;
        /// <summary>Associated sensor product.</summary>
        //##ModelId=489ED294032F
        private SensorProduct _SensorProduct;
        /// <summary>FileStream</summary>
        //##ModelId=489ED544032E
        private StreamWriter _CsvFileStream;
        /// <summary>Used for header processing.</summary>
        //##ModelId=489ED639024E
        private Boolean _FirstLogEventOccured;

        /// <summary>List of channels that are logged in the current CSV file.</summary>
        //##ModelId=4B7F021A0128
        private List<int> _CurrentChForLogging = new List<int>();
        /// <summary>List of decimals (value is number of decimals from corresponding This channel).</summary>
        //##ModelId=4BEFA1CB0001
        private Dictionary<int, int> _ChDecimals = new Dictionary<int, int>();

        // list separator
        private string _ListSeparator;

        /// <summary>New measure data event delegate object (used to subscribe to events).</summary>
        private SensorProduct.NewMeasureDataEventDelegate _NewMeasureDataEventDelegate;

        /// <summary>Number of decimals for the second decimal of TimeStamps.</summary>
        /// <remarks>Must be in the range [0...6].</remarks>
        private int _TimeStampSecondDecimal = 3;

        /// <summary>Constructor.</summary>
        /// <param name="aSensorProduct">Required to access the 'New measure data event' of SensorProduct.</param>
        ////##ModelId=48A2BFFA0128
        public DataLogger(SensorProduct aSensorProduct)
        {
            // init member vars
            _SensorProduct = aSensorProduct;

            // init delegates
            _NewMeasureDataEventDelegate = new SensorProduct.NewMeasureDataEventDelegate(NewMeasureDataEventHandler);
        }

        /// <summary>Creates a data logger without an associated sensor product.</summary>
        public DataLogger()
        {
        }

        /// <summary>Initializes the data logger.</summary>
        ////##ModelId=48A2C22B0280
        public void Load()
        {

        }

        /// <summary>Resets the data logger to its initial state.</summary>
        ////##ModelId=49E3B7D003C8
        public void Reload()
        {
            // disable logging
            DisableLogging();
            // close log file
            CloseLogFile();
        }

        /// <summary>Destroys the data logger.</summary>
        ////##ModelId=48B67DF80236
        public void ShutDown()
        {
            // Unsubscribing first stops new events from writing to the stream while it is being
            // closed.
            DisableLogging();
            CloseLogFile();
        }

        /// <summary>Open a CSV log file.</summary>
        /// <param name="aFilePath">File name (*.csv). If the file does not exist, it will be created.</param>
        /// <exception cref="Exception">thrown when on error</exception>"
        ////##ModelId=4880DB1B00AE
        public void OpenLogFile(string aFilePath)
        {
            string LogFileDir;			// full directory path
            string LogFileName;			// just the file name
            string LogFileNameNoExt;	// just the file name, no extension
            FileStream aLocalLogFile;

            // get list separator
            _ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // separate file path components
            LogFileDir = Path.GetDirectoryName(aFilePath);
            LogFileName = Path.GetFileName(aFilePath);
            LogFileNameNoExt = Path.GetFileNameWithoutExtension(aFilePath);
            // A path such as "dir\.csv" has no usable name and is rejected here.
            if (LogFileNameNoExt == "") throw new Exception("DataLogger.OpenLogFile: enter a file name (*.csv).");

            // check file extension
            if (Path.GetExtension(aFilePath) != ".csv" && Path.GetExtension(aFilePath) != "")
            {
                // The comparison is case-sensitive, so ".CSV" is rejected. A path with no
                // extension is accepted.
                throw (new Exception("DataLogger.OpenLogFile: the file extension must be 'csv'."));
            }

            if (!File.Exists(aFilePath))
            {
                // create directory if it does not exist
                if (!string.IsNullOrEmpty(LogFileDir) && !Directory.Exists(LogFileDir))
                {
                    Directory.CreateDirectory(LogFileDir);
                }
                // create new csv file
                aLocalLogFile = File.Create(aFilePath);
                aLocalLogFile.Close();
            }
            // open csv file (will return a stream, if file does not exist a FileNotFoundException will be raised)
            CloseLogFile();
            _CsvFileStream = File.CreateText(aFilePath);

            // reset FirstLogEventOccured
            _FirstLogEventOccured = false;
        }

        /// <summary>Close the log file.</summary>
        ////##ModelId=4880DB440222
        public void CloseLogFile()
        {
            if (_CsvFileStream != null)
            {
                // save any remaining data
                _CsvFileStream.Flush();
                // close file stream
                _CsvFileStream.Close();
                // Setting the stream to null makes the event handler skip writing, and makes a
                // second close do nothing.
                _CsvFileStream = null;
            }
        }

        /// <summary>Enables the logging.</summary>
        /// <remarks>Requires a log file. If none is open, nothing will happen. To open a log file
        /// use OpenLogFile() function.</remarks>
        ////##ModelId=4880DBF3027B
        public void EnableLogging()
        {
            // subscribe to NewDataEvent
            if (_SensorProduct != null) _SensorProduct._NewMeasureDataEvent += _NewMeasureDataEventDelegate;

        }

        /// <summary>Disables the logging.</summary>
        ////##ModelId=4880DC2E033F
        public void DisableLogging()
        {
            // unsubscribe to NewDataEvent
            if (_SensorProduct != null) _SensorProduct._NewMeasureDataEvent -= _NewMeasureDataEventDelegate;
            // the following statement gives the data logger the change to process the final new data event (that raises the flag to end
            // the thread)
            Application.DoEvents();
        }

        /// <summary>Number of decimals for the second decimal of TimeStamps.</summary>
        /// <value>Must be in the range [0...6].</value>
        ////##ModelId=49E2EE0203DE
        public int TimeStampSecondDecimal
        {
            ////##ModelId=49E2EE0203DF
            get 
            {
                return (_TimeStampSecondDecimal); 
            }
            ////##ModelId=49E2EE0203E0
            set
            {
                // The upper limit of 6 matches the six microsecond digits that
                // TimeStampToTimeString can produce.
                if (value < 0 || value > 6) throw (new Exception("DataLogger.TimeStampSecondDecimal: value out of range [0...6]."));
                _TimeStampSecondDecimal = value; 
            }
        }

        /// <summary>Log file header.</summary>
        /// <value>Contains pairs of information lines, e.g.
        /// "File Version [Key]"  "XXX [Value]".
        /// The actual log file data follows after this header.</value>
        ////##ModelId=48EFE8FF032D
        public List<KeyValuePair<string, string>> LogFileHeader
        {
            ////##ModelId=48EFE96102A0
            get { return (_LogFileHeader); }
            ////##ModelId=48EFE97C0337
            set { _LogFileHeader = value; }
        }


        /// <summary>Event handler after new measurements.</summary>
        /// <param name="o">Object issueing the event (not used).</param>
        /// <param name="aMeasData">Measurement result object.</param>
        ////##ModelId=4880DC340223
        private void NewMeasureDataEventHandler(object o, MeasEventData aMeasData)
        {
            // do not log, if no entries
            if (aMeasData.NoOfEntries == 0) return;
            // do not log, if no log file is open
            if (_CsvFileStream == null) return;
            // write header, if this is the first log event
            if (!_FirstLogEventOccured || aMeasData.FirstMeasureEvent) 
            {
                // The header is written again whenever a new measurement starts with cycle number
                // 0. A restarted measurement therefore gets fresh headers in the same file.
                WriteLogHeader(_CsvFileStream);
                WriteDataHeader(_CsvFileStream, aMeasData);
                _FirstLogEventOccured = true;
            }
            // write log data
            WriteData(_CsvFileStream, aMeasData);
            // flush file
            _CsvFileStream.Flush();
        }

        /// <summary>Writes the given log header to the log file.</summary>
        /// <param name="aStreamWriter">Stream to CSV log file.</param>
        ////##ModelId=48EFEAF20186
        private void WriteLogHeader(StreamWriter aStreamWriter)
        {
            if (this._LogFileHeader == null) return;
            for (int i = 0; i < this._LogFileHeader.Count; i++ )
            {
                // Keys and values are written between quotes as they are, so a quote inside them
                // is not escaped.
                aStreamWriter.WriteLine("\"" + this._LogFileHeader[i].Key + "\"" + _ListSeparator + "\"" + this._LogFileHeader[i].Value + "\"");
            }
        }

        /// <summary>Logs the measure data header.</summary>
        /// <param name="aStreamWriter">Stream writer for the wirte operation.</param>
        /// <param name="aMeasData">Measure data.</param>
        /// <remarks>The format depends on the time stamp information file.</remarks>
        ////##ModelId=48BA425601A5
        private void WriteDataHeader(StreamWriter aStreamWriter, MeasEventData aMeasData)
        {
            // remember measure channel info for log file header
            _CurrentChForLogging = aMeasData.GetMeasureChannelNumbers();

            // remember number of decimals for each channel
            _ChDecimals.Clear();
            foreach (int channel_nb in _CurrentChForLogging)
            {
                // Every logged channel must already have its MeasureInfo set, because
                // GetMeasureChannelInfo clones the stored value.
                _ChDecimals.Add(channel_nb, aMeasData.GetMeasureChannelInfo(channel_nb).ProdMeasType.GetNbrOfDecimals());
            }

            if (aMeasData.TimeStampFormat == TimeInfoFormat.Absolute)
            {
                // write line for channel name, unit code and pan
                aStreamWriter.Write("\"Sample #\"" + _ListSeparator + "\"Date\"" + _ListSeparator + "\"Time");
                foreach(int channel_nb in _CurrentChForLogging)
                {
                    aStreamWriter.Write("\"" + _ListSeparator + "\"" + aMeasData.GetMeasureChannelInfo(channel_nb).ProdMeasType.LogHeader() + " [" + aMeasData.GetMeasureChannelInfo(channel_nb).UnitCode.ToUnitStringLog() + "]");
                }
                aStreamWriter.WriteLine("\"");
            }
            else
            {
                aStreamWriter.Write("\"Sample #\"" + _ListSeparator + "\"Relative Time[s]");
                foreach (int channel_nb in _CurrentChForLogging)
                {
                    aStreamWriter.Write("\"" + _ListSeparator + "\"" + aMeasData.GetMeasureChannelInfo(channel_nb).ProdMeasType.LogHeader() + " [" + aMeasData.GetMeasureChannelInfo(channel_nb).UnitCode.ToUnitStringLog() + "]");
                }
                aStreamWriter.WriteLine("\"");
            }
        }

        /// <summary>Writes the given data event to the log file.</summary>
        /// <param name="aStreamWriter">Stream to CSV log file.</param>
        /// <param name="aMeasData">Measurement result object.</param>
        ////##ModelId=48BA446B034D
        private void WriteData(StreamWriter aStreamWriter, MeasEventData aMeasData)
        {
            DateTime Timestamp;

            for(int sample_i = 0; sample_i < aMeasData.NoOfEntries; sample_i++)
            {
                // get timestamp
                Timestamp = aMeasData.GetTimeStamp(sample_i);
                // write polling cycle, date and time
                if (aMeasData.TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    // The date uses the current culture's short date format, which fits the
                    // culture list separator used for the CSV.
                    aStreamWriter.Write("\"" + aMeasData.GetMeasNbr(sample_i).ToString() + "\"" + _ListSeparator + "\"" + Timestamp.Date.ToShortDateString() + "\"" + _ListSeparator + "\"" + TimeStampToTimeString(Timestamp));
                }
                else
                {
                    // Relative time is the tick count in seconds. Example: 12.5 s with 3 decimals
                    // gives "12.500". The "N" format also inserts the culture's group separators.
                    aStreamWriter.Write("\"" + aMeasData.GetMeasNbr(sample_i).ToString() + "\"" + _ListSeparator + "\"" + ((double)Timestamp.Ticks/(double)TimeSpan.TicksPerSecond).ToString("N" + this.TimeStampSecondDecimal.ToString()));
                }

                // write all measure channels as comma separated vars
                foreach (int channel_nb in _CurrentChForLogging)
                {
                    if (aMeasData.GetMeasureSample(sample_i, channel_nb).Error == AppLayerError.Type.NoError)
                    {
                        // The value is written with the number of decimals taken for this channel
                        // when the header was written.
                        aStreamWriter.Write("\"" + _ListSeparator + "\"" + aMeasData.GetMeasureSample(sample_i, channel_nb).MeasVal.ToString(_ChDecimals[channel_nb]));
                    }
                    else
                    {
                        // Failed samples write the error name instead of a value, so the column
                        // keeps its position.
                        aStreamWriter.Write("\"" + _ListSeparator + "\"" + aMeasData.GetMeasureSample(sample_i, channel_nb).Error.ToString());
                    }
                }
                // write CR/LF
                aStreamWriter.WriteLine("\"");
            }
        }

        /// <summary>Converts a time stamp date time object to a time string.</summary>
        /// <param name="aTimeStamp">The TimeStamp that will be converted to a string.</param>
        /// <returns>String containing the time. Format: "hh:mm:ss.ssssss".</returns>
        ////##ModelId=48F263E50311
        private string TimeStampToTimeString(DateTime aTimeStamp)
        {
            string sTimeStamp;

            TimeSpan ts = aTimeStamp.TimeOfDay;
            // Only the sub-second part is kept, converted from 100 ns ticks to microseconds.
            // Example: 0.0421234 s gives 42123.
            int microseconds = (int)((ts.Ticks - new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds).Ticks) / 10);

            sTimeStamp = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            if (this.TimeStampSecondDecimal != 0)
            {
                if (this.TimeStampSecondDecimal > 6) throw (new Exception("DataLogger.TimeStampToTimeString: TimeStampSecondDecimal must be <= 6."));
                // Digits are cut, not rounded. Example: 42123 µs is padded to "042123", and with 3
                // decimals that gives ".042".
                sTimeStamp = sTimeStamp + "." + microseconds.ToString().PadLeft(6, '0').Substring(0, this.TimeStampSecondDecimal);
            }
            return (sTimeStamp);
        }
    }
}
