/*
 * Declares an abstract base that adds no members, so cable-attached products get their hardware
 * link and protocol settings only through the one constructor, which forwards them to
 * SensorProductShdlc.
 */
using System.Windows.Forms;
using Melmevan.GasmeterRefDesign.AwareCloud.Json21;
using Melmevan.GasmeterRefDesign.AwareCloud.Transmission;
using Melmevan.GasmeterRefDesign.Common;
using Melmevan.GasmeterRefDesign.Common.Extensions;
using Melmevan.GasmeterRefDesign.DeviceManager;
using Melmevan.GasmeterRefDesign.FileManager;
using Melmevan.GasmeterRefDesign.Products;
using Melmevan.GasmeterRefDesign.Properties;
using Melmevan.Shdlc.Driver;
using Melmevan.Shdlc.Driver.Commands;
using Melmevan.Shdlc.Driver.Exceptions;
using Melmevan.Shdlc.DummySlave;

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
