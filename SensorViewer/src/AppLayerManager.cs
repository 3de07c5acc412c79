/*
 * Builds and tears down one sensor session at a time. LoadSystem uses the chosen hardware and
 * product enums to pick a communication hardware object and a sensor product class. It opens the
 * connection, loads the product and wraps it in a DataLogger. ShutDownSystem releases logger,
 * product and hardware in reverse order and clears the loaded flag, which allows a new LoadSystem
 * call. The query methods tell a caller which interfaces suit a product and which products suit an
 * interface; their tables mirror the cases LoadSystem accepts. Read-only properties expose the
 * stored configuration, product, logger and state.
 */
using System;
using System.Collections.Generic;

namespace SensorViewer
{
    /// <summary>
    /// An instance holds at most one loaded system. LoadSystem fills the fields below.
    /// ShutDownSystem clears the hardware, product and logger fields but leaves the configuration
    /// and type fields as they were.
    /// </summary>
    public class AppLayerManager
    {
        // *****************************************************************************************
        // *** Member variables
        // *****************************************************************************************

        ComHwConfig             _ComHwConfig;
        /// <summary>
        /// Stored as the caller's reference, without Clone, so later changes the caller makes to
        /// that object show through the ComProtocolConfig property.
        /// </summary>
        ComProtocolConfig       _ComProtocolConfig;
        /// <summary>
        /// Keeps the requested enum value even where several values map to the same product class,
        /// so it records which product the caller asked for.
        /// </summary>
        AppProductType          _ProductType;
        AppComHwType            _ComHwType;

        /// <summary>
        /// The concrete product object created by LoadSystem. It receives _ComHw cast to the bus
        /// interface its constructor expects, and the DataLogger is built from it.
        /// </summary>
        SensorProduct           _SensorProduct;

        // Sensor storage
        DataLogger              _DataLogger;

        /// <summary>
        /// Set true only as the last step of a successful LoadSystem. A load that throws leaves it
        /// false, and ShutDownSystem resets it.
        /// </summary>
        bool                    _SystemLoaded;

        /// <summary>
        /// Either a ComHwIoWarrior or a ComHwShdlc. LoadSystem opens it before the product is
        /// constructed, and ShutDownSystem closes it after the logger and product are shut down.
        /// </summary>
        IComHw                  _ComHw;

        // *****************************************************************************************
        // *** Public member functions
        // *****************************************************************************************

        /// <summary>
        ///  Lädt das System mit Auswahl der zu verwendenden Hardware und der Art des Sensors
        /// </summary>
        /// <param name="aComHw"></param>
        /// <param name="aComHwConfig"></param>
        /// <param name="aSensorProduct"></param>
        /// <param name="aComProtocolConfig"></param>
        public void LoadSystem(AppComHwType aComHw, ComHwConfig aComHwConfig, AppProductType aSensorProduct, ComProtocolConfig aComProtocolConfig)
        {
            // A second load without ShutDownSystem in between throws here instead of overwriting
            // the fields that hold the open hardware, the product and the logger.
            if (_SystemLoaded)
            {
                throw new Exception("AppLayerManager.LoadSystem: System already loaded.");
            }

            // These four fields are written before any validation. If a later check or hardware
            // call throws, the properties already report the rejected arguments while SystemLoaded
            // stays false.
            _ComHwConfig = aComHwConfig;
            _ComProtocolConfig = aComProtocolConfig;

            _ComHwType = aComHw;
            _ProductType = aSensorProduct;

            // Two-level dispatch: the outer switch is on the communication hardware and the inner
            // switch on the product. Every case checks both config types, creates the hardware,
            // opens it, constructs and loads the product, then constructs and loads the
            // DataLogger.
            switch (aComHw)
            {

                case AppComHwType.IoWarrior:
                    // LoadSystem checks only the type of the IoWarrior config; it never reads the
                    // config's UsedInterface value.
                    switch (aSensorProduct)
                    {
                        case AppProductType.Sdp600Series:
                            // GetType() compares exact types, so subclasses of the expected config
                            // classes are rejected as well as wrong types. A null config throws
                            // NullReferenceException at this call instead of the descriptive
                            // message.
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            // The hardware is created and its connection opened before the product
                            // is constructed, so the product receives an opened bus. The cast to
                            // IComHwI2c is checked only at run time and would throw
                            // InvalidCastException if ComHwIoWarrior lacked that interface.
                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new TitanSdp6xxProduct((IComHwI2c) _ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            // The product is loaded before the DataLogger is constructed, and the
                            // logger is loaded last. If any of these calls throws, the objects
                            // created so far stay in the fields until ShutDownSystem releases
                            // them.
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Sfm4100Series:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            // Same sequence as the Sdp600Series case, with TitanSfm4100Product as
                            // the product class.
                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new TitanSfm4100Product((IComHwI2c) _ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Atlas:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            // Over the IoWarrior, Atlas is built as AtlasProduct with I2C configs.
                            // The SensorCable branch builds ScAtlasProduct for the same enum
                            // value.
                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new AtlasProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // The same product enum maps to a different class per hardware:
                        // TitanLiquiFlowProduct here, and ScLiquiFlowSensorProduct in the
                        // SensorCable branch.
                        case AppProductType.LiquidFlowSensor_SF04:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new TitanLiquiFlowProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // The product class names do not follow the enum names (Sht2x creates
                        // ElaraProduct), so this switch is where the mapping is defined.
                        case AppProductType.Sht2x:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ElaraProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // This is the one IoWarrior case that expects ComProtocolConfigSensibus
                        // instead of ComProtocolConfigI2c. Passing an I2c protocol config for
                        // Sht1x7x throws the incompatible ComProtocolConfig exception.
                        case AppProductType.Sht1x7x:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigSensibus))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            // The hardware object is cast to IComHwSensibus here, not IComHwI2c,
                            // matching the Sensibus protocol config checked above.
                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new PlutoProduct((IComHwSensibus)_ComHw, (ComProtocolConfigSensibus)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Sts21:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new Sts2xProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Sts3x:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new MonsunSTS3xProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Shtc1:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new TaifunProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Sht3x:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new MonsunProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Stsc1:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new Stsc1Product((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.AdcAds1100:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new Ads1100VoltmeterProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.CO2SensorModule:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigIoWarrior))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwIoWarrior((ComHwConfigIoWarrior)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ZimbaCO2SensorProduct((IComHwI2c)_ComHw, (ComProtocolConfigI2c)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // Reached for a product with no IoWarrior case, such as
                        // LiquidFlowSensor_SF06 or Titan, which GetAvailableComHardware also lists
                        // as SensorCable only. Nothing has been created or opened at this point.
                        default:
                            throw new Exception("AppLayerManager.LoadSystem: Unknown sensor product enum value.");
                    }
                    break;

                // In the SensorCable branch every case requires ComHwConfigShdlc and
                // ComProtocolConfigShdlc, builds a ComHwShdlc and hands it to the product cast to
                // IComHwShdlc.
                case AppComHwType.SensorCable:
                    switch (aSensorProduct)
                    {
                        case AppProductType.LiquidFlowSensor_SF04:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            // ComHwShdlc is constructed from the ComHwConfigShdlc, whose
                            // ConnectionString carries the connection settings, and opened before
                            // the product sees it.
                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScLiquiFlowSensorProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // LiquidFlowSensor_SF06, Gasflow_Sensors_SF06 and Eris all produce
                        // ScErisSensorProduct over the same kind of hardware. They differ only in
                        // the _ProductType value stored above.
                        case AppProductType.LiquidFlowSensor_SF06:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScErisSensorProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.DP_Sensors_SDP3x_SDP8x:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScDpSensorsSDP3xSDP8xxProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Gasflow_Sensors_SF06:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScErisSensorProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // Atlas is accepted on both branches. Here the SHDLC variant
                        // ScAtlasProduct is built, while the IoWarrior branch builds AtlasProduct.
                        case AppProductType.Atlas:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScAtlasProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Titan:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            // The Titan enum value leads to ScGasFlowTitanSensorProduct. It has no
                            // IoWarrior case, so only this branch can load it.
                            _SensorProduct = new ScGasFlowTitanSensorProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.Eris:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            _SensorProduct = new ScErisSensorProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        case AppProductType.GasmeterReferenceDesign:
                            if (aComHwConfig.GetType() != typeof(ComHwConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComHwConfig type.");
                            if (aComProtocolConfig.GetType() != typeof(ComProtocolConfigShdlc))
                                throw new Exception("AppLayerManager.LoadSystem: incompatible ComProtocolConfig type.");

                            _ComHw = new ComHwShdlc((ComHwConfigShdlc)aComHwConfig);
                            _ComHw.OpenConnection();
                            // Same sequence as the other SHDLC cases, with
                            // ShdlcGasMeterRefDesignProduct as the product class.
                            _SensorProduct = new ShdlcGasMeterRefDesignProduct((IComHwShdlc)_ComHw, (ComProtocolConfigShdlc)aComProtocolConfig);
                            _SensorProduct.Load();
                            _DataLogger = new DataLogger(_SensorProduct);
                            _DataLogger.Load();
                            break;

                        // Products without a SensorCable case, for example Sht3x, end here before
                        // any hardware is created.
                        default:
                            throw new Exception("AppLayerManager.LoadSystem: Unknown sensor product enum value.");
                    }
                    break;
                // Thrown for any AppComHwType value other than IoWarrior and SensorCable, again
                // before anything has been opened.
                default:
                    throw new Exception("AppLayerManager.LoadSystem: Unknown COM interface enum value.");
            }

            _SystemLoaded = true;
        }

        /// <summary>
        /// Shuts down in the reverse of creation order: logger, then product, then hardware
        /// connection. Each step is null-checked and its field nulled afterwards. Calling it twice,
        /// before any load, or after a partly failed LoadSystem therefore only releases what
        /// exists.
        /// </summary>
        public void ShutDownSystem()
        {
            if (_DataLogger != null)
            {
                _DataLogger.ShutDown();
                _DataLogger = null;
            }
            if (_SensorProduct != null)
            {
                _SensorProduct.ShutDown();
                _SensorProduct = null;
            }
            if (_ComHw != null)
            {
                _ComHw.CloseConnection();
                _ComHw = null;
            }
            // The configuration and type fields are not reset, so ComHwConfig, ProductType and
            // ComHwType keep reporting the last load. Clearing this flag is what permits the next
            // LoadSystem.
            _SystemLoaded = false;
        }

        /// <summary>
        /// Gibt eine Liste mit allen für einen Gerätetyp (Sdp600Series, LiquidFlowSensor_SF04, ...) geeigneten Schnittstellen (USB, SHDLC, ...) zurück
        /// </summary>
        /// <param name="aAppProductType"></param>
        /// <returns>Liste der geeigneten Schnittstellen</returns>
        public List<AppComHwType> GetAvailableComHardware(AppProductType aAppProductType)
        {
            // Keep this table in step with LoadSystem: each product lists exactly the hardware
            // types that have a matching case there. For example, Atlas and LiquidFlowSensor_SF04
            // return IoWarrior followed by SensorCable, while Titan returns only SensorCable.
            List<AppComHwType> availableComHw = new List<AppComHwType>();

            switch (aAppProductType)
            {
                case AppProductType.Sdp600Series:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Sfm4100Series:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Sht2x:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Sht1x7x:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.LiquidFlowSensor_SF04:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.LiquidFlowSensor_SF06:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.Atlas:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.Titan:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.Sts21:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Sts3x:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Stsc1:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Shtc1:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Sht3x:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.Eris:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.DP_Sensors_SDP3x_SDP8x:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.Gasflow_Sensors_SF06:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.AdcAds1100:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                case AppProductType.GasmeterReferenceDesign:
                    availableComHw.Add(AppComHwType.SensorCable);
                    break;
                case AppProductType.CO2SensorModule:
                    availableComHw.Add(AppComHwType.IoWarrior);
                    break;
                // Product values without a case throw here. A new AppProductType value therefore
                // needs an entry in this switch as well as in LoadSystem.
                default:
                    throw new Exception("AppLayerManager.GetAvailableComHardware: function not ready for enum value '" + aAppProductType.ToString() + "'.");
            }

            return availableComHw;
        }

        /// <summary>
        /// Gibt eine Liste mit allen Schnittstellen zurück.
        /// </summary>
        /// <returns>Liste der geeigneten Schnittstellen</returns>
        public List<AppComHwType> GetAvailableComHardware()
        {
            // Enum.GetValues returns every declared AppComHwType value, sorted by underlying
            // value. A new enum member therefore appears here at once, although LoadSystem and
            // GetAvailableSensorProducts throw for it until they gain a case.
            List<AppComHwType> availableComHw = new List<AppComHwType>();
            foreach (AppComHwType comHwType in Enum.GetValues(typeof(AppComHwType)))
            {
                availableComHw.Add(comHwType);
            }
            return availableComHw;
        }

        /// <summary>
        /// Gibt eine Liste mit allen für die ausgewählte Schnittstelle geeigneten Sensoren zurück.
        /// </summary>
        /// <param name="aComHwType">ausgewählte Schnittstelle</param>
        /// <returns>Liste der geeigneten Sensoren</returns>
        public List<Object> GetAvailableSensorProducts(AppComHwType aComHwType)
        {
            // Returns a mixed list. String entries are group headings, and the AppProductType
            // entries after each heading are the selectable products in that group, so callers
            // must check each element's type. For SensorCable the list starts "Liquid Flow",
            // LiquidFlowSensor_SF04, LiquidFlowSensor_SF06, "DP Sensors". Atlas sits under
            // "Advanced Modes" here but under "Mass Flow" for the IoWarrior.
            List<object> sensorList = new List<object>();
            switch (aComHwType)
            {
                case AppComHwType.IoWarrior:
                    sensorList.Add("Humidity & Temperature");
                    sensorList.Add(AppProductType.Sht1x7x);
                    sensorList.Add(AppProductType.Sht2x);
                    sensorList.Add(AppProductType.Sht3x);
                    sensorList.Add(AppProductType.Shtc1);
                    sensorList.Add("Temperature");
                    sensorList.Add(AppProductType.Sts21);
                    sensorList.Add(AppProductType.Stsc1);
                    sensorList.Add(AppProductType.Sts3x);
                    sensorList.Add("Liquid Flow");
                    sensorList.Add(AppProductType.LiquidFlowSensor_SF04);
                    sensorList.Add("Mass Flow");
                    sensorList.Add(AppProductType.Atlas);
                    sensorList.Add(AppProductType.Sfm4100Series);
                    sensorList.Add("Differential Pressure");
                    sensorList.Add(AppProductType.Sdp600Series);
                    break;
                case AppComHwType.SensorCable:
                    sensorList.Add("Liquid Flow");
                    sensorList.Add(AppProductType.LiquidFlowSensor_SF04);
                    sensorList.Add(AppProductType.LiquidFlowSensor_SF06);
                    sensorList.Add("DP Sensors");
                    sensorList.Add(AppProductType.DP_Sensors_SDP3x_SDP8x);
                    sensorList.Add("Gas Flow Sensors");
                    sensorList.Add(AppProductType.Gasflow_Sensors_SF06);
                    sensorList.Add("Gas Meter Reference Design");
                    sensorList.Add(AppProductType.GasmeterReferenceDesign);
                    sensorList.Add("Advanced Modes");
                    sensorList.Add(AppProductType.Atlas);
                    sensorList.Add(AppProductType.Titan);
                    sensorList.Add(AppProductType.Eris);
                    break;
                default:
                    // An unrecognised hardware value throws rather than returning an empty list.
                    throw new Exception("AppLayerManager.GetAvailableSensorProducts: unknown COM hardware type.");
            }            
            
            return sensorList;
        }

        /// <summary>
        /// Gibt eine Liste mit allen Sensoren zurück.
        /// </summary>
        /// <returns>Liste der geeigneten Sensoren</returns>
        public List<AppProductType> GetAvailableSensorProducts()
        {
            List<AppProductType> sensorList = new List<AppProductType>();
            // Lists every declared AppProductType without headings and without regard to hardware,
            // so the result can include products that LoadSystem rejects for a given hardware
            // type.
            foreach (AppProductType productType in Enum.GetValues(typeof(AppProductType)))
            {
                sensorList.Add(productType);
            }
            return sensorList;
        }

        /// <summary>
        /// Getter für Kommunikationseinstellungen der Kommunikationshardware
        /// </summary>
        public ComHwConfig ComHwConfig
        {
            // Returns the reference stored by LoadSystem, not a Clone. It is null before the first
            // load and keeps its value after ShutDownSystem.
            get { return _ComHwConfig; }
        }

        /// <summary>
        /// Getter für Kommunikationseinstellungen des Kommunikationsprotokolls
        /// </summary>
        public ComProtocolConfig ComProtocolConfig
        {
            get { return _ComProtocolConfig; }
        }

        /// <summary>
        /// Getter für den Produkttyp
        /// </summary>
        public AppProductType ProductType
        {
            // Holds default(AppProductType) until the first LoadSystem, and after a failed load it
            // holds the rejected value, so read SystemLoaded before relying on it.
            get { return _ProductType; }
        }

        /// <summary>
        /// Getter für das Kommunikationsinterface
        /// </summary>
        public AppComHwType ComHwType
        {
            get { return _ComHwType; }
        }

        /// <summary>
        /// Getter für den SensorProduct
        /// </summary>
        public SensorProduct SensorProduct
        {
            // Null before loading and after ShutDownSystem. After a load that failed in the
            // product's Load call, it still holds that product.
            get { return _SensorProduct; }
        }

        /// <summary>
        /// Getter für den Speicher des Sensors
        /// </summary>
        public DataLogger DataLogger
        {
            // Null unless a load got as far as constructing the logger; ShutDownSystem clears it
            // again.
            get { return _DataLogger; }
        }

        /// <summary>
        /// Non-null properties don't show that a load finished; only this flag tells whether the
        /// last LoadSystem completed without throwing.
        /// </summary>
        public bool SystemLoaded { get { return _SystemLoaded; } }
    }
}
