/*
 * Base contract for the hardware interfaces below: opening and closing a connection.
 */
namespace SensorViewer
{
    public interface IComHw
    {
        void OpenConnection();
        void CloseConnection();
    }
}
