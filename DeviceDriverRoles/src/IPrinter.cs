/*
 * Barcode kinds, with Unknown as zero, and PrintedBarcode, a mutable pair of kind and value that
 * IReportPrintedBarcodes lists.
 */
using System;

namespace DeviceDriverRoles
{
    public enum BarcodeType
    {
        Unknown = 0, OneDimensional = 1, TwoDimensional = 2
    }

    public class PrintedBarcode
    {
        public PrintedBarcode(BarcodeType barcodeType, String value)
        {
            BarcodeType = barcodeType;
            Value = value;
        }

        public BarcodeType BarcodeType { get; set; }
        public string Value { get; set; }
    }
}
