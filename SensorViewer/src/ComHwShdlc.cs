/*
 * Wraps one ShdlcConnection: OpenConnection creates and opens it from the configured connection
 * string, CloseConnection closes and drops it, and GetShdlcConnection hands it out to callers.
 */
using System;
using Melmevan.SHDLC;

namespace SensorViewer
{
    public class ComHwShdlc : IComHwShdlc, IComHw
    {
        protected ComHwConfigShdlc _ComHwConfig;
        /// <summary>
        /// Null whenever no connection is open: before OpenConnection, after a failed open and
        /// after CloseConnection.
        /// </summary>
        protected ShdlcConnection _ShdlcConnection;

        public ComHwShdlc(ComHwConfigShdlc aComHwConfig)
        {
            this._ComHwConfig = aComHwConfig;
            this._ShdlcConnection = null;
        }

        void IComHw.OpenConnection()
        {
            // On any failure the half-built connection is closed and dropped, then a new exception
            // carries the connection string and the inner message.
            try
            {
                this._ShdlcConnection = new ShdlcConnection();
                this._ShdlcConnection.Open(this._ComHwConfig.ConnectionString);
            }
            catch (System.Exception e)
            {
                // Null when the constructor itself failed (e.g. the driver could not be loaded).
                if (this._ShdlcConnection != null)
                    this._ShdlcConnection.ClosePort();
                this._ShdlcConnection = null;
                throw new System.Exception("Could not open COM port with the following connection string: " + _ComHwConfig.ConnectionString + "\n\nInner Exception:\n" + e.Message);
            }
        }

        void IComHw.CloseConnection()
        {
            if (this._ShdlcConnection != null)
            {
                // Errors while closing are swallowed; the field is cleared in finally so that a
                // later OpenConnection starts fresh.
                try
                {
                    this._ShdlcConnection.ClosePort();
                }
                catch
                {
                    // do nothing, connection will be set to null
                }
                finally
                {
                    this._ShdlcConnection = null;
                }
            }
        }
      
        /// <summary>
        /// Returns null when the connection is not open, so callers must check before use.
        /// </summary>
        ShdlcConnection IComHwShdlc.GetShdlcConnection()
        {
            return _ShdlcConnection;
        }
    }
}
