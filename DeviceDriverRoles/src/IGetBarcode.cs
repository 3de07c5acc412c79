namespace DeviceDriverRoles
{
    /// <summary>
    /// Scanner role; printers report their barcodes through IReportPrintedBarcodes.
    /// </summary>
    public interface IGetBarcode : IDeviceRole
    {
        /// <summary>
        /// Gets the Barcode.
        /// Use this Interface for scanners
        /// </summary>
        /// <remarks>
        /// Use the Interface IReportPrintedBarcodes instead for a printer,
        /// that prints barcodes
        /// </remarks>
        /// <returns>Returns the Barcode or throws an exception</returns>
        string GetBarcode();
    }
}
