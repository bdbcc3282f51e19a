/*
 * Wraps the TCP stream to the management port. A static factory connects with retries,
 * GetStatusAsync returns whatever chunk is waiting without blocking, and WriteLine sends one
 * newline-terminated command. Errors in reading and writing are swallowed, so callers see only a
 * null chunk or a lost write.
 */
namespace VPN.OpenVpn
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using VPN.Common.Exceptions;

    internal class Telnet
    {
        private NetworkStream NetworkStream;
        private const int BufferSize = 4096;

        private Telnet(NetworkStream netStream)
        {
            NetworkStream = netStream;
            NetworkStream.ReadTimeout = 1000;
        }

        /// <summary>
        /// Returns null when nothing is waiting, when the read returns 0 bytes, or on any
        /// exception, and the caller treats null as a reason to poll again. One call returns at
        /// most 4096 bytes, which may hold several lines.
        /// </summary>
        internal async Task<string> GetStatusAsync()
        {
            try
            {
                if (NetworkStream.DataAvailable)
                {
                    byte[] bytes = new byte[BufferSize];
                    int resp = await NetworkStream.ReadAsync(bytes, 0, BufferSize);
                    if (resp > 0)
                    {
                        return Encoding.UTF8.GetString(bytes, 0, resp);
                    }
                }
            }
            catch { }
            return null;
        }

        internal void WriteLine(string line)
        {
            try
            {
                // Environment.NewLine, "\r\n" on Windows, ends the command.
                line += Environment.NewLine;
                byte[] data = Encoding.Default.GetBytes(line);
                NetworkStream.Write(data, 0, data.Length);
            }
            catch { }
        }

        /// <summary>
        /// Tries up to 6 times, half a second apart so the starting process can open the port, then
        /// throws. On success it turns on log and state messages so the status checks see them.
        /// </summary>
        internal static Telnet ConnectTelnet(int telnetPort)
        {
            Telnet telnet = null;
            int counter = 1;
            while (telnet == null)
            {
                TcpClient tcp = null;
                try
                {
                    var ip = new IPEndPoint(IPAddress.Parse("127.0.0.1"), telnetPort);
                    tcp = new TcpClient();

                    tcp.Connect(ip);
                    tcp.ReceiveBufferSize = BufferSize;
                    telnet = new Telnet(tcp.GetStream());
                }
                catch
                {
                    // Each failure closes its client before retrying. The counter reaches 6 on the
                    // sixth failure, which throws instead of sleeping, so at most about 2.5 s is
                    // spent in sleeps. Thread.Sleep blocks the calling thread meanwhile.
                    tcp?.Close();
                    if (counter > 5)
                        throw new OpenVpnException("Unable to open desired port");
                    counter++;
                    Thread.Sleep(500);
                }
            }
            if (telnet != null)
            {
                telnet.WriteLine("log on");
                telnet.WriteLine("state on"); 
            }

            return telnet;
        }
    }
}
