/*
 * Declares an abstract base that adds no members, so cable-attached products get their hardware
 * link and protocol settings only through the one constructor, which forwards them to
 * SensorProductShdlc.
 */

namespace SensorViewer
{
    /// <summary>
    /// Being abstract, it can only be created as a subclass, and that subclass must call the
    /// constructor below.
    /// </summary>
    public abstract class SensorProductSensorCable : SensorProductShdlc
    {
        #region Constructors

        /// <summary>
        /// The body adds no checks or state, so whatever the base does with null or invalid
        /// arguments is all that happens.
        /// </summary>
        public SensorProductSensorCable(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
        }


        #endregion Constructors
    }
}
