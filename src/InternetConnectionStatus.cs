/*
 * Connection states numbered implicitly, Idle as 0 through DisconnectError as 5, with a failure
 * state for connecting and for disconnecting.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

namespace CALBETEC.Mercury.Common
{
    public enum InternetConnectionStatus		
    {
        Idle,
        Connecting,
        Connected,
        ConnectError,
        Disconnecting,
        DisconnectError
    }
}
