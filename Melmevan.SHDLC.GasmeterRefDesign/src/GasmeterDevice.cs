/*
 * Exposes a gas meter board on an SHDLC connection as properties and methods, and each one
 * forwards a single request to the static GasmeterCommands helpers using the connection and slave
 * address held by the ShdlcDevice base. Nothing is stored on this side. Every property read or
 * write and every method call is its own device exchange, so reading the same property twice talks
 * to the device twice. Measurement reads return their values through out parameters, together with
 * a device timestamp. The mode switches and the recognition trigger only send a command. The only
 * local logic is the gas type mapping, the fixed air answer and the LUT count sent on writes.
 */
using System;
using Melmevan.SHDLC;
using Melmevan.SHDLC.GasmeterRefDesign;

namespace Melmevan.SHDLC.GasmeterRefDesign
{
    /// <summary>
    /// Represents a specific SHDLC device: Henge Gasmeter Reference Design.
    /// Derives from base class ShdlcDevice.
    /// This class covers the complete Henge API provided by the SF06 for Gasmeter.
    /// Refer to the digital interface datasheet for functional details.
    /// </summary>
    public class GasmeterDevice : ShdlcDevice
    {
        /// <summary>
        /// Type of gas supported by the Gasmeter Reference Design.
        /// </summary>
        public enum GasType
        {
            /// <summary>
            /// These numbers are also the raw byte codes the device reports, because CurrentGasType
            /// compares the received byte against these members cast to byte, so renumbering them
            /// changes how device answers are decoded.
            /// </summary>
            L_Gases = 0,
            H_Gases = 1
        }

        /// <summary>
        /// Creates an instance of Henge Gasmeter Reference Design device.
        /// </summary>
        /// <param name="aConnection">SHDLC connection object that is used to communicate with this slave device.</param>
        /// <param name="aSlaveAddr">Slave address of this device. Typically, this is 0.</param>
        public GasmeterDevice(ShdlcConnection aConnection, int aSlaveAddr)
            : base(aConnection, aSlaveAddr)
        {
        }

        // General.
        /// <summary>
        /// Sets/Gets "Gas Recognition Cycle" value of the Henge Gasmeter Reference Design.
        /// </summary>
        public uint GasRecognitionCycle
        {
            // Every get performs a fresh device exchange through GasmeterCommands and keeps no
            // cached copy, so polling this property costs one round trip per read.
            get
            {
                uint lGasRecognitionCycle;
                // The out variable is filled by the helper from the device reply, and _Connection
                // and _SlaveAddr come from the ShdlcDevice base set in the constructor.
                GasmeterCommands.GetGasRecognitionCycle(_Connection, _SlaveAddr, out lGasRecognitionCycle);
                return lGasRecognitionCycle;
            }
            set
            {
                // The value goes to the device unchanged with no range check here, so any uint,
                // including 0, reaches the board and only the device decides whether it is
                // accepted.
                GasmeterCommands.SetGasRecognitionCycle(_Connection, _SlaveAddr, value);
            }
        }

        /// <summary>
        /// Sets/Gets the "Timestamp Polling Period" value of the Henge Gasmeter Reference Design.
        /// This value is the base step for creating the clock Timestamps factor for the Henge API.
        /// When setting the value to 0, the timestamps are disabled since they are not needed by the gasmeter.
        /// </summary>
        public uint MeasureInterval
        {
            get
            {
                uint lMeasureInterval;
                GasmeterCommands.GetMeasureInterval(_Connection, _SlaveAddr, out lMeasureInterval);
                return lMeasureInterval;
            }
            set
            {
                // There is no local validation, so writing 0 sends 0 as is, which the summary
                // above describes as disabling timestamps.
                GasmeterCommands.SetMeasureInterval(_Connection, _SlaveAddr, value);
            }
        }

        /// <summary>
        /// Sets/Gets the "Accurate Measurement Interval" of the Henge Gasmeter Reference Design.
        /// This is the interval between two consecutive measurements in multiple of "Timestamp Polling Period".
        /// </summary>
        /// <remarks>
        /// The Henge default compensation rules are used with a "Temperature Update Rate = 32".
        /// Therefore, the value of the temperature used by this demonstration Reference Design is updated once every "Accurate Measurement Interval".
        /// </remarks>
        public uint AccurateMeasureInterval
        {
            get
            {
                uint lAccurateMeasureInterval;
                GasmeterCommands.GetAccurateMeasureInterval(_Connection, _SlaveAddr, out lAccurateMeasureInterval);
                return lAccurateMeasureInterval;
            }
            set
            {
                // The number is sent as is and counts in units of MeasureInterval, so writing 4
                // asks for one accurate measurement every fourth polling period.
                GasmeterCommands.SetAccurateMeasureInterval(_Connection, _SlaveAddr, value);
            }
        }

        /// <summary>
        /// Gets a Boolean that indicates whether the gas is Air or not.
        /// </summary>
        /// <returns>Always true.</returns>
        public bool IsAir
        {
            get
            {
                // This is a constant answer with no device call, so it reads true whatever gas is
                // flowing and whatever CurrentGasType reports.
                return true;
            }
        }

        /// <summary>
        /// Gets a GasType value that indicates whether the current gas is of type L or H.
        /// </summary>
        public GasType CurrentGasType
        {
            // Synchronous version.
            get
            {
                byte lCurrentGasType;
                GasmeterCommands.GetCurrentGasType(_Connection, _SlaveAddr, out lCurrentGasType);
                // The raw byte maps one to one onto the enum. For example, a reply of 1 becomes
                // H_Gases, while a reply of 2 matches no case and falls to the exception below.
                switch (lCurrentGasType)
                {
                    case (byte)GasType.L_Gases:
                        return GasType.L_Gases;
                    case (byte)GasType.H_Gases:
                        return GasType.H_Gases;
                    default:
                        // Any code outside the two known values raises ShdlcException with the raw
                        // byte in the message, for example "Unknown gas type: 2", instead of
                        // returning an undefined enum value.
                        throw new ShdlcException("Unknown gas type: " + lCurrentGasType);
                }
            }
        }

        /// <summary>
        /// Measures the volume recorded by the gasmeter.
        /// </summary>
        /// <remarks>
        /// No gas measurement is available if the internal clock is not started.
        /// </remarks>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aVolume">Volume in m3 recorded by the gasmeter.</param>
        public void ReadVolume(out ulong aTimestamp, out double aVolume)
        {
            // Both out values are assigned by the helper straight from the device reply, and this
            // wrapper applies no scaling or unit conversion on top.
            GasmeterCommands.ReadVolume(_Connection, _SlaveAddr, out aTimestamp, out aVolume);
        }

        /// <summary>
        /// Measures the flow that has passed through the gasmeter.
        /// </summary>
        /// <remarks>
        /// Note : When the gas type changes(e.g. Air->CH4 or inversely), the volumes drift
        /// because the read volumes are "zeroed" at first gas zone detection. This is because the
        /// Low ADC threshold is not the same and since we have different tube sections,
        /// the volumes computed are different.
        /// 
        /// No flow measurement is available if the internal clock is not started.
        /// </remarks>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aFlow">Flow in slm (Standard liters per minute).</param>
        public void ReadFlow(out ulong aTimestamp, out float aFlow)
        {
            // As in ReadVolume, timestamp and flow pass through unchanged from the helper's out
            // parameters.
            GasmeterCommands.ReadFlow(_Connection, _SlaveAddr, out aTimestamp, out aFlow);
        }

        /// <summary>
        /// Measures raw flow value (flow is not zeroed at departure) at application level.
        /// </summary>
        /// <remarks>
        /// This function can be called although internal clock is not set.
        /// To avoid "0" flow because internal clock is stopped, system can immediately after set the clock.
        /// </remarks>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aFlow">Flow in slm (Standard liters per minute).</param>
        public void ReadFlowWithoutZeroing(out ulong aTimestamp, out float aFlow)
        {
            // This follows the same out-parameter path as ReadFlow, and only the device command
            // chosen by the helper differs.
            GasmeterCommands.ReadFlowWithoutZeroing(_Connection, _SlaveAddr, out aTimestamp, out aFlow);
        }

        /// <summary>
        /// Measures the flow check value of the signal.
        /// </summary>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aFlowCheckValue">The flow check value.</param>
        public void ReadFlowCheckValue(out ulong aTimestamp, out float aFlowCheckValue)
        {
            // Timestamp and check value come directly from the helper with no local processing.
            GasmeterCommands.ReadFlowCheckValue(_Connection, _SlaveAddr, out aTimestamp, out aFlowCheckValue);
        }

        /// <summary>
        /// Measures the Sort2Long factor of the signal.
        /// </summary>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aShort2LongFactor">The Short2Long factor.</param>
        public void ReadShort2LongFactor(out ulong aTimestamp, out float aShort2LongFactor)
        {
            // Both out values are taken from the helper's decoding of the reply as they are.
            GasmeterCommands.ReadShort2LongFactor(_Connection, _SlaveAddr, out aTimestamp, out aShort2LongFactor);
        }

        /// <summary>
        /// Serves to force unambiguous gas detection, that is by-passing the timer to warm up the gas recognition.
        /// </summary>
        /// <para>
        /// It should be noted that there is a priori no limit to call this function.
        /// In practice as human triggering has to occur between two high concentration signals
        /// (with generally a few minutes between two gaz switches), there wouldn't be a point to
        /// set its repetition at less than about 10 seconds apart.
        /// </para>
        public void TriggerGasRecognition()
        {
            // This sends a command only, and nothing is returned or read back, so the effect can
            // only be seen through later calls such as ReadGasRecognitionSignals or
            // CurrentGasType.
            GasmeterCommands.TriggerGasRecognition(_Connection, _SlaveAddr);
        }

        /// <summary>
        /// Reads K, CF, CFF values of the gas recognition algorithm, as well as the selected lut index and the validity of the computed signals.
        /// </summary>
        /// <para>
        /// The values K, CF and CFF are available via USB during the Gas Recognition Algorithm run.
        /// The validity(aIsValide) of the returned values can be checked with the returned boolean.
        /// </para>
        /// <param name="aTimestamp">Timestamp in 100us increments.</param>
        /// <param name="aK">Value of Ratio radius.</param>
        /// <param name="aCF">Value of Coefficient Frequency.</param>
        /// <param name="aCFF">Value of Coefficient of First Frequency.</param>
        /// <param name="aLutNbr">Value of Selected Lut index.</param>
        /// <param name="aIsValide">Value True = value is valid / False = value is invalid.</param>
        public void ReadGasRecognitionSignals(out ulong aTimestamp, out float aK, out float aCF, out float aCFF,
            out byte aLutNbr, out bool aIsValide)
        {
            // All six out values come from one device exchange, so the timestamp, K, CF, CFF, LUT
            // index and validity flag describe the same moment.
            GasmeterCommands.ReadGasRecognitionSignals(_Connection, _SlaveAddr, out aTimestamp, out aK, out aCF, out aCFF,
                out aLutNbr, out aIsValide);
        }

        /// <summary>
        /// Writes the Lut values (65 x-values and 65 y-values) of a flow correction lut.
        /// </summary>
        /// <param name="lutNumber">The Lut Number</param>
        /// <param name="lutXValues">The 65 Lut x-values (measured short factor values) in increasing order.</param>
        /// <param name="lutYValues">The 65 matching Lut y-values (correction factors).</param>
        public void WriteFlowCorrectionLut(byte lutNumber, ushort[] lutXValues, short[] lutYValues)
        {
            // The entry count sent is taken only from lutXValues.Length and cast to byte, so a 65
            // entry table sends 65, and only counts up to 255 fit without wrapping. A null
            // lutXValues throws NullReferenceException here before any device exchange, and
            // lutYValues is handed over without its length being sent separately.
            GasmeterCommands.WriteFlowCorrectionLut(_Connection, _SlaveAddr, lutNumber, (byte)lutXValues.Length, lutXValues, lutYValues);
        }

        /// <summary>
        /// Reads out selected Lut x-values and y-values.
        /// </summary>
        /// <param name="lutNumber">The Lut Number</param>
        /// <param name="lutXValues">The 65 Lut x-values (measured short factor values) in increasing order.</param>
        /// <param name="lutYValues">The 65 matching Lut y-values (correction factors).</param>
        public void ReadFlowCorrectionLut(byte lutNumber, out ushort[] lutXValues, out short[] lutYValues)
        {
            // Both arrays are created by the helper from the device reply, so their lengths follow
            // what the device returns for this LUT number, not a size fixed in this wrapper.
            GasmeterCommands.ReadFlowCorrectionLut(_Connection, _SlaveAddr, lutNumber, out lutXValues, out lutYValues);
        }

        /// <summary>
        /// Sets the instance into normal mode. The test mode is not activated.
        /// </summary>
        /// <para>
        /// This command enables the Reference Design normal mode.
        /// In normal mode:
        /// - Timestamps are computed from the clock only if the internal clock is started.
        /// - Flow and Volume are reset to 0 if the internal clock is stopped.
        /// - Flow and Volume are computed only if the internal clock is started.
        /// </para>
        /// <remarks>
        /// Stops the internal "Fake" clock, so it can be "external driven".This is done in order not
        /// to mess with calculated timestamps when the flow check is being performed via USB.
        /// (modification from "handle_gasmeter_commands()" method of "Gasmeter_cmds.cpp"
        /// of SHDLC Gasmeter demo).
        /// </remarks>
        public void ActivateNormalMode()
        {
            // Normal and test mode share one device command, told apart only by the argument, and
            // 0 selects normal mode.
            GasmeterCommands.ActivateTestOrNormalMode(_Connection, _SlaveAddr, 0);
        }

        /// <summary>
        /// Sets the instance into test mode.
        /// </summary>
        /// <para>
        /// This command enables the SF06-LF demonstration reference design test mode.
        /// In test mode:
        /// - Timestamps are computed from the clock regardless of the internal clock(external clock).
        /// - Flow and Volume are calculated from timestamps.
        /// </para>
        /// <remarks>
        /// Switching from test mode to normal mode will stop and reset 
        /// the internal "Fake" clock. (modification from "handle_gasmeter_commands()" method
        /// of "Gasmeter_cmds.cpp" of SHDLC Gasmeter demo).
        /// </remarks>
        public void ActivateTestMode()
        {
            // The argument 1 selects test mode on the same shared command that ActivateNormalMode
            // sends with 0.
            GasmeterCommands.ActivateTestOrNormalMode(_Connection, _SlaveAddr, 1);
        }

        /// <summary>
        /// Returns the text corresponding to a given device-specific error code.
        /// </summary>
        /// <para>
        /// Related to SHDLC frame state byte.
        /// </para>
        /// <param name="aErrorCode">Status byte value of an SHDLC frame.</param>
        /// <returns>Textual description of the device-specific error.</returns>
        public override string TranslateErrorCode(uint aErrorCode)
        {
            // Error text lookup is delegated entirely to the GasmeterCommands helper, and the
            // override adds no device-specific mapping of its own.
            return GasmeterCommands.TranslateErrorCode(aErrorCode, "");
        }
    }
}
