/*
 * Exposes the collection of PrintedBarcode entries from the last print.
 */
using System.Collections.Generic;

namespace DeviceDriverRoles
{
    public interface IReportPrintedBarcodes
    {
        ICollection<PrintedBarcode> LastPrintedBarcodes { get; }
    }
}
