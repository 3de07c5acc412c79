/*
 * Prober control: initialize, load wafers from a stack, unload them to a stack or manually,
 * profile and align, move by die steps, machine steps or Z, query position, contact height and
 * wafer status, clean the probe card, and run probe mark inspection, which reports a bad pad
 * count. OperatorRequest asks for operator help. The interface is IDisposable but not an
 * IDeviceRole.
 */
using System.Drawing;
using System;

namespace DeviceDriverRoles
{
    public interface IProber : IDisposable
    {
        event OperatorInteractionRequiredDelegate OperatorRequest;

        bool InitializeProber();
        void UnloadWaferManually();
        bool LoadWaferFromStack();
        void ProfileWafer();
        void AlignWafer(bool aEnableMoveToFirstDie);
        void ReAlignWafer(bool aEnableMoveToFirstDie);

        void ReleaseContact();

        bool UnloadWaferToStack();

        String CurrentWaferID { get; }

        WaferStates GetWaferStatus();

        Point RequestCurrentXYPosition();
        float RequestContactHeight();

        void MoveToZup();
        void MoveRelativeDieSteps(int axsteps, int aysteps);
        void MoveRelativeZ(float aZDistance);
        void MoveRelativeMachineSteps(int axsteps, int aysteps);
        void MoveToFirstDiePosition();
        Boolean MoveToDiePosition(int xPos, int yPos);
        void CleanProbeCard();

        bool PerformProbeMarkInspection(Point aDieCoordinate, out byte aNumberOfBadPads);
                     
    }
}
