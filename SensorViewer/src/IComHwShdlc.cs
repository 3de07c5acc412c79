/*
 * Extends IComHw by handing out an ShdlcConnection instead of defining frame methods.
 */
using Melmevan.SHDLC;

namespace SensorViewer
{
    public interface IComHwShdlc : IComHw
    {
        ShdlcConnection GetShdlcConnection();
    }
}
