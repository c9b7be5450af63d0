/*
 * An immutable server address and port, passed to the socket wrapper when BillingVerificator is
 * set up.
 */
namespace GALMEZA.Billing.Verification
{
    public sealed class ConnectionInfo
    {
        public readonly string IPAddress;
        public readonly int Port;

        public ConnectionInfo(string ipAddress, int port)
        {
            IPAddress = ipAddress;
            Port = port;
        }
    }
}
