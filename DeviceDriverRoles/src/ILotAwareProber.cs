/*
 * Extends IProber with lot handling: wafer counts, retest, cassette restore, and loading by serial
 * number or by slot. WaferStates holds single-bit flags that combine into one status, with None as
 * zero.
 */
using System;


namespace DeviceDriverRoles
{
    public interface ILotAwareProber : IProber
    {
        int GetTotalNumberOfWafers();

        int GetNumberOfUnprobedWafers();

        void RetestLot();

        Boolean LoadWafer(String aSerialNumber);

        void RestoreCassette();

        bool LoadWaferFromSlot(Int32 aStartWaferSlot);
    }

    [Flags]
    public enum WaferStates
    {
        WaferIsProfiled = 4,
        WaferIsOnChuck = 2, 
        WaferIsAligned = 8,
        ChuckInZupPosition = 0x10,
        NoWaferPresent = 0x01,
        None = 0
    }
}
