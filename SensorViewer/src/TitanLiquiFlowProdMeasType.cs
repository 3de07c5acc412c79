/*
 * Gives LiquiFlow-specific display text for the same TitanProdMeasureID values the Titan base type
 * uses. The ID itself lives in TitanProdMeasType: it is set through the base constructors and read
 * through the inherited ID property. This class only replaces the texts, the decimal count, Clone,
 * Equals and GetHashCode. IsEqual is inherited, so there a LiquiFlow instance and a plain
 * TitanProdMeasType with the same ID match, while Equals here accepts only LiquiFlow instances.
 */
using System;

namespace SensorViewer
{
    public class TitanLiquiFlowProdMeasType : TitanProdMeasType
    {
        /// <summary>
        /// Hands the ID to the base, which stores it; this class adds no fields.
        /// </summary>
        public TitanLiquiFlowProdMeasType(TitanProdMeasureID aMeasureID)
            : base(aMeasureID)
        {
        }

        /// <summary>
        /// Copy constructor behind Clone; the base copy constructor copies the stored ID. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public TitanLiquiFlowProdMeasType(TitanLiquiFlowProdMeasType aTitanLiquiFlowProdMeasType)
            : base(aTitanLiquiFlowProdMeasType)
        {
        }

        /// <summary>
        /// Private; it runs the base's protected parameterless constructor, which leaves the ID at
        /// the enum's default.
        /// </summary>
        private TitanLiquiFlowProdMeasType()
        {
        }

        /// <summary>
        /// Returns a LiquiFlow instance rather than a plain Titan one, so the clone keeps this
        /// class's texts.
        /// </summary>
        public override object Clone()
        {
            return new TitanLiquiFlowProdMeasType(this);
        }

        /// <summary>
        /// Requires the other object to be a TitanLiquiFlowProdMeasType or a subclass of it with
        /// the same ID; a plain TitanProdMeasType with that ID is not equal here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TitanLiquiFlowProdMeasType asTitanLiquiFlowProdMeasType = obj as TitanLiquiFlowProdMeasType;
            if ((object)asTitanLiquiFlowProdMeasType == null)
            {
                return false;
            }

            return (ID.Equals(asTitanLiquiFlowProdMeasType.ID));
        }

        /// <summary>
        /// Same integer-of-enum hash as the base, consistent with the ID-based Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(ID);
        }

        /// <summary>
        /// Names carry the unit in brackets or parentheses; for example, TempMeasLinCelsius gives
        /// "Temperature [Linearized °C]". Any of the seven IDs not listed throws.
        /// </summary>
        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow [Raw Ticks]";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temperature [Raw Ticks]";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temperature [Linearized °C]";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temperature (Linearized °F)";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD (Raw Tick)";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD (Linearized V)";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow [Linearized]";
                    break;
                default:
                    throw new Exception("TitanLiquiFlowProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }

        /// <summary>
        /// Both linearized temperature units share "Temperature lin", and the linearized flow is
        /// labelled just "Flow".
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow";
                    break;
                default:
                    throw new Exception("TitanLiquiFlowProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }

        /// <summary>
        /// Returns the same text as AxisLable for each of the seven IDs.
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow";
                    break;
                default:
                    throw new Exception("TitanLiquiFlowProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }


        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {

            // Raw tick values get 0 decimals, linearized temperatures get 2, and linearized VDD
            // and flow get 3; these are the same numbers the base class returns.
            int ret;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = 2;
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = 2;
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = 3;
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = 3;
                    break;
                default:
                    throw new Exception("TitanLiquiFlowProdMeasType.GetNbrOfDecimals: unknown enum value.");

            }
            return ret;
        }
    }
}
