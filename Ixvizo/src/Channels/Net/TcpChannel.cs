/*
 * Declares an empty channel class with only a parameterless constructor.
 */
using System.Net.Sockets;

namespace Ixvizo.Channels.Net
{
    public class TcpChannel
    {
        public TcpChannel()
        {
        }
    }
}
