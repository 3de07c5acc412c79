/*
 * Defines the shared behaviour of a sensor product: two measurement channel slots, a list of the
 * measurements the product supports, and a background measurement thread whose loop each product
 * supplies. RunMeasureThread validates the thread data, runs the product's initialization and
 * raises the before-start event. It then marks the thread as running and starts MeasureThread on a
 * new highest-priority thread. StopMeasureThread sets the stop flag and pumps GUI messages until
 * the running flag drops, then raises the after-stop event. The running flag, the stop flag and
 * the time stamp format are read and written under one shared lock.
 */
using System;
using System.Collections.Generic;

namespace SensorViewer
{
    //
    // This base class should be implemented by all supported products.
    //
    public abstract class SensorProduct
    {
        //
        // Events
        //

        // Interval for the NewMeasureDataEvent
        private int _MeasureDataEventIntervalMinMs = 100;
        /// <summary>
        /// Handlers receive the product that raised the event and the measurement data.
        /// </summary>
        public delegate void NewMeasureDataEventDelegate(object sender, MeasEventData aMeasData);
        public event NewMeasureDataEventDelegate _NewMeasureDataEvent;
        /// <summary>
        /// The handlers run synchronously on whichever thread calls this method. When nobody has
        /// subscribed, the call does nothing.
        /// </summary>
        protected void SendNewMeasureDataEvent(MeasEventData aMeasData)
        {
            if (_NewMeasureDataEvent != null)
            {
                _NewMeasureDataEvent(this, aMeasData);
            }
        }

        public delegate void BeforeMeasureThreadStartedEventDelegate(object sender);
        public event BeforeMeasureThreadStartedEventDelegate _BeforeMeasureThreadStartedEvent;
        /// <summary>
        /// Raised from RunMeasureThread on the caller's thread, before the measurement thread
        /// exists.
        /// </summary>
        protected void SendBeforeMeasureThreadStartedEvent()
        {
            if (_BeforeMeasureThreadStartedEvent != null)
            {
                _BeforeMeasureThreadStartedEvent(this);
            }
        }

        public delegate void AfterMeasureThreadStopedEventDelegate(object sender);
        public event AfterMeasureThreadStopedEventDelegate _AfterMeasureThreadStopedEvent;
        /// <summary>
        /// Raised by StopMeasureThread only after the running flag has gone false.
        /// </summary>
        protected void SendAfterMeasureThreadStopedEvent()
        {
            if (_AfterMeasureThreadStopedEvent != null)
            {
                _AfterMeasureThreadStopedEvent(this);
            }
        }

        public delegate void MeasurementOnChannelSetEventDelegate(object sender, int aChannelNumber);
        public event MeasurementOnChannelSetEventDelegate _MeasurementOnChannelSetEvent;
        /// <summary>
        /// Raised by SelectMeasurement for both setting and clearing a channel.
        /// </summary>
        protected void SendMeasurementOnChannelSetEvent(int aChannelNumber)
        {
            if (_MeasurementOnChannelSetEvent != null)
            {
                _MeasurementOnChannelSetEvent(this, aChannelNumber);
            }
        }

        public delegate void AlertLimitOnChangedEventDelegate(object sender, int aChannelNumber, int aAlertLimitNumber, float aValue);
        public event AlertLimitOnChangedEventDelegate _AlertLimitOnChangedEvent;
        /// <summary>
        /// Carries the channel, the alert limit index and its new value.
        /// </summary>
        protected void SendAlertLimitOnChangedEvent(int aChannelNumber, int aAlertLimitNumber, float aValue)
        {
            if (_AlertLimitOnChangedEvent != null)
            {
                _AlertLimitOnChangedEvent(this, aChannelNumber, aAlertLimitNumber, aValue);
            }
        }

        /// <summary>
        /// Declared volatile, yet the property still goes through _Lock, so reads and writes stay
        /// consistent with the other lock-guarded flags.
        /// </summary>
        protected volatile TimeInfoFormat _TimeStampFormat = TimeInfoFormat.Relative;
        public TimeInfoFormat TimeStampFormat
        {
            get
            {
                lock (_Lock)
                {
                    return _TimeStampFormat;
                }
            }
            set
            {
                lock (_Lock)
                {
                    _TimeStampFormat = value;
                }
            }
        }

        public abstract void Load();
        public abstract void ShutDown();

        //
        // Member variables
        //

        protected Sensor _Sensor;

        /// <summary>
        /// A single lock guards the running flag, the stop flag and the time stamp format.
        /// </summary>
        private object _Lock = new object();

        /// <summary>
        /// Set to true only inside RunMeasureThread and never cleared in this class.
        /// StopMeasureThread keeps waiting until the product's thread code clears it.
        /// </summary>
        protected volatile bool _MeasureThreadRunning;
        public bool MeasureThreadRunning
        {
            get
            {
                lock (_Lock)
                {
                    return _MeasureThreadRunning;
                }
            }
        }

        /// <summary>
        /// Two channel slots. A null entry means that channel is disabled.
        /// </summary>
        protected ProdMeasType[] _MeasurementChannel = new ProdMeasType[2];

        /// <summary>
        /// Defaults to 0, meaning no delay. Only negative values are rejected by the setter.
        /// </summary>
        int _MeasureThreadLoopDelayMs;

        protected List<ProdMeasType> _PossibleMeasurements = new List<ProdMeasType>();

        /// <summary>
        /// Cleared at each start and set by StopMeasureThread. Product thread code reads it through
        /// the protected property.
        /// </summary>
        volatile Boolean _MeasureThreadStopRequested;
        protected Boolean MeasureThreadStopRequested
        {
            get
            {
                lock (_Lock)
                {
                    return _MeasureThreadStopRequested;
                }
            }
            set
            {
                lock (_Lock)
                {
                    _MeasureThreadStopRequested = value;
                }
            }
        }

        //
        // Member functions
        //

        public void RunMeasureThread(MeasureThreadData aMeasureThreadData)
        {
            // Sanity checks
            if (MeasureThreadRunning)
            {
                // Checked early so a second call fails before the sensor is initialized again.
                throw new Exception("SensorProduct.RunMeasureThread: Measure thread already running, restart not possible.");
            }
            // Product-specific validation. It is expected to throw when the data is unusable.
            CheckMeasurtThreadData(aMeasureThreadData);

            // Call the product specific sensor initialization function
            AppLayerError.Type error = InitializeSensorBeforeMeasureThreadStarts();
            // Any result other than NoError aborts the start, with the translated error in the
            // exception message.
            if (error != AppLayerError.Type.NoError)
            {
                throw new Exception("Error occured while sensor initialization: " + AppLayerError.Translate(error));
            }

            // The flag is reset before the GUI is pumped. A StopMeasureThread call that arrives
            // during DoEvents sets it again, and the check under the lock then cancels the start.
            MeasureThreadStopRequested = false;

            // Send event, so e.g. a chart component can prepare its part
            SendBeforeMeasureThreadStartedEvent();

            // Give the GUI a chance to prepare itself
            System.Windows.Forms.Application.DoEvents();

            // Start the thread
            lock (_Lock)
            {
                // Checked again under the lock, because DoEvents can re-enter RunMeasureThread
                // from a GUI handler.
                if (_MeasureThreadRunning)
                {
                    throw new Exception("SensorProduct.RunMeasureThread: Measure thread already running, restart not possible.");
                }
                if (_MeasureThreadStopRequested)
                {
                    // A stop was requested while the GUI was pumped, so the method returns quietly
                    // and no thread is created. In that case StopMeasureThread sees the running
                    // flag as false and exits at once.
                    return;
                }
                // Set before the thread is created, so MeasureThreadRunning is already true when
                // this method returns.
                _MeasureThreadRunning = true;
            }
            System.Threading.Thread thread = new System.Threading.Thread(MeasureThread);
            thread.Priority = System.Threading.ThreadPriority.Highest;
            // The thread receives the object returned by Clone, not the caller's instance.
            thread.Start(aMeasureThreadData.Clone());   // The cloned MeasurementThreadData will be converted to a specific one in the MeasurementThread function
        }

        public void StopMeasureThread()
        {
            // Setting the flag only requests a stop. The running thread must notice it and clear
            // _MeasureThreadRunning itself.
            MeasureThreadStopRequested = true;

            // Wait till measurement thread is stopped
            while (MeasureThreadRunning == true)
            {
                // Give the GUI a chance to update itself during the wait
                System.Windows.Forms.Application.DoEvents();
                // Polls every 10 ms and pumps messages between checks, so the GUI thread that
                // calls this stays responsive but does not return until the thread ends.
                System.Threading.Thread.Sleep(10);
            }

            // Raised even when no thread was running, because the wait loop then ends immediately.
            SendAfterMeasureThreadStopedEvent();

            // Give the GUI a chance to update itself
            System.Windows.Forms.Application.DoEvents();
        }


        abstract public AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue);

        abstract public AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo);

        abstract public AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo);

        abstract protected void MeasureThread(object aMeasureThreadData);

        abstract protected void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData);

        /// <summary>
        /// Returns clones, so callers cannot change the product's own list of supported
        /// measurements.
        /// </summary>
        public List<ProdMeasType> GetPossibleMeasurements()
        {
            List<ProdMeasType> possibleMeasurements = new List<ProdMeasType>();

            foreach (ProdMeasType measure in _PossibleMeasurements)
            {
                possibleMeasurements.Add((ProdMeasType)measure.Clone());
            }

            return possibleMeasurements;
        }

        /// <summary>
        /// A null measurement disables the channel. A non-null one must match a supported
        /// measurement and is stored as a clone.
        /// </summary>
        public void SelectMeasurement(int aChannel, ProdMeasType aMeasurement)
        {
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw new Exception("SensorProduct.SelectMeasurement: The channel number is out of range [0..." + (_MeasurementChannel.Length - 1) + "].");
            }

            if (aMeasurement != null)
            {
                // Check if measurement is supported by sensor product
                if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
                {
                    throw new Exception("SensorProduct.SelectMeasurement: The sensor product does not support the measurement (" + aMeasurement + ").");
                }

                // All good. Set new measurement to channel
                _MeasurementChannel[aChannel] = (ProdMeasType)aMeasurement.Clone();
            }
            else
            {
                _MeasurementChannel[aChannel] = null;
            }

            // Send event
            SendMeasurementOnChannelSetEvent(aChannel);
            // Lets GUI handlers of the channel event repaint before control returns to the caller.
            System.Windows.Forms.Application.DoEvents();
        }

        public int GetNumberOfMeasureChannels()
        {
            return _MeasurementChannel.Length;
        }

        /// <summary>
        /// Returns the indices of non-null slots. For example, with slot 0 null and slot 1 set, the
        /// result is [1].
        /// </summary>
        public List<int> GetListOfEnabledMeasureChannels()
        {
            List<int> enabledMeasureChannels = new List<int>();

            for (int i = 0; i < _MeasurementChannel.Length; i++)
            {
                if (_MeasurementChannel[i] != null)
                {
                    enabledMeasureChannels.Add(i);
                }
            }

            return enabledMeasureChannels;
        }

        /// <summary>
        /// Checks the index range and returns a clone of the stored measurement.
        /// </summary>
        public ProdMeasType GetCurrentMeasurementType(int aChannel)
        {
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw new Exception("SensorProduct.GetCurrentMeasurementType: The channel number is out of range [0..." + (_MeasurementChannel.Length - 1) + "].");
            }


            return (ProdMeasType)_MeasurementChannel[aChannel].Clone();
        }



        public int MeasureDataEventIntervalMinMs
        {
            get
            {
                return _MeasureDataEventIntervalMinMs;
            }
            set
            {
                // Zero and negative intervals are rejected. The default is 100 ms.
                if (value <= 0)
                {
                    throw new Exception("SensorProduct.MeasureDataEventMinIntervalMs: Measure event interval must be > 0 ms.");
                }

                _MeasureDataEventIntervalMinMs = value;
            }
        }

        public int MeasureThreadLoopDelayMs
        {
            get
            {
                return _MeasureThreadLoopDelayMs;
            }
            set
            {
                // Zero is allowed here, unlike the event interval.
                if (value < 0)
                {
                    throw new Exception("SensorProduct.MeasureThreadLoopDelayMs: Measure thread loop delay must be >= 0 ms.");
                }

                _MeasureThreadLoopDelayMs = value;
            }
        }

        /// <summary>
        /// Read-only access to the sensor object that the product stores in _Sensor.
        /// </summary>
        public Sensor Sensor
        {
            get
            {
                return _Sensor;
            }
        }

        public abstract List<int> GetPossibleResolutions(ProdMeasType aMeasureType);

        public abstract AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution);

        public abstract AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution);

        public abstract AppLayerError.Type GetProductSerial(out UInt64 aSerial);

        public abstract AppLayerError.Type GetProductArticleCode(out String aArticleCode);

        //
        // This function can be used to do initializations after sensor connection before the measurement is started
        // In case an error is returned, the measurement will not start
        //
        virtual protected AppLayerError.Type InitializeSensorBeforeMeasureThreadStarts()
        {
            // The default does no setup, so products without special initialization start
            // measuring directly.
            return AppLayerError.Type.NoError;
        }
    }
}
