// Stand-in for the vendor's Java network library, molonetwork/unity/NetworkAPI. It opens one TCP
// connection on loopback to the game server stand-in (stubs/GameServer) at the address of the
// setting GAME_SERVER (host:port, default 127.0.0.1:15816) and carries the game's messages in
// frames: a 4-byte big-endian length of the rest, a kind byte (0 data, 1 join a service, 2 leave
// it, 3 sign in, 4 a packet was read), a 4-byte big-endian service number and the payload.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace molonetwork.unity
{
    public class NetworkAPI
    {
        public const byte KIND_DATA = 0;
        public const byte KIND_JOIN = 1;
        public const byte KIND_EXIT = 2;
        public const byte KIND_SIGN_IN = 3;
        public const byte KIND_READ = 4;
        public const string EVENT_KICKED = "103";

        /// <summary>The game server's address, host:port.</summary>
        public static string ServerAddress = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:15816";

        private readonly int m_iMainServiceNo;
        private readonly ConcurrentQueue<byte[]> m_packets = new ConcurrentQueue<byte[]>();
        private readonly ConcurrentQueue<int> m_packetServices = new ConcurrentQueue<int>();
        private readonly ConcurrentQueue<string> m_events = new ConcurrentQueue<string>();
        private readonly object m_sendLock = new object();
        private TcpClient m_client;
        private NetworkStream m_stream;
        private volatile bool m_bConnected;
        private volatile bool m_bClosing;
        private int m_iLastPacketService;
        private string m_szDevelopIP;
        private int m_iDevelopPort;

        public NetworkAPI(int iMainServiceNo)
        {
            m_iMainServiceNo = iMainServiceNo;
        }

        public void SetServerIP_DevelopVersion(string szIP, int iPort)
        {
            m_szDevelopIP = szIP;
            m_iDevelopPort = iPort;
        }

        // Connects in the background, as the library does; IsConnected turns true once it is up.
        public void Connect()
        {
            string host = m_szDevelopIP;
            int port = m_iDevelopPort;
            if (host == null)
            {
                int colon = ServerAddress.LastIndexOf(':');
                host = ServerAddress.Substring(0, colon);
                port = int.Parse(ServerAddress.Substring(colon + 1));
            }
            m_bClosing = false;
            Thread thread = new Thread(() => Run(host, port));
            thread.IsBackground = true;
            thread.Start();
        }

        // Tries again every half second until the server answers or Disconnect is called.
        private void Run(string host, int port)
        {
            try
            {
                TcpClient client = null;
                while (client == null)
                {
                    if (m_bClosing)
                        return;
                    try
                    {
                        client = new TcpClient();
                        client.NoDelay = true;
                        client.Connect(host, port);
                    }
                    catch (SocketException)
                    {
                        client.Dispose();
                        client = null;
                        Thread.Sleep(500);
                    }
                }
                m_client = client;
                m_stream = client.GetStream();
                m_bConnected = true;
                byte kind;
                int service;
                byte[] payload;
                while (ReadFrame(m_stream, out kind, out service, out payload))
                {
                    if (kind != KIND_DATA)
                        continue;
                    m_packetServices.Enqueue(service);
                    m_packets.Enqueue(payload);
                }
            }
            catch (Exception)
            {
            }
            bool wasConnected = m_bConnected;
            m_bConnected = false;
            if (wasConnected && !m_bClosing)
                m_events.Enqueue(EVENT_KICKED);
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>Reads one frame; false at the end of the stream.</summary>
        public static bool ReadFrame(Stream stream, out byte kind, out int service, out byte[] payload)
        {
            kind = 0;
            service = 0;
            payload = null;
            byte[] header = new byte[4];
            if (!ReadFully(stream, header))
                return false;
            byte[] frame = new byte[(header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3]];
            if (!ReadFully(stream, frame))
                return false;
            kind = frame[0];
            service = (frame[1] << 24) | (frame[2] << 16) | (frame[3] << 8) | frame[4];
            payload = new byte[frame.Length - 5];
            Array.Copy(frame, 5, payload, 0, payload.Length);
            return true;
        }

        /// <summary>One frame, ready to write.</summary>
        public static byte[] Frame(byte kind, int service, byte[] payload)
        {
            int length = 5 + payload.Length;
            byte[] frame = new byte[4 + length];
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[4] = kind;
            frame[5] = (byte)(service >> 24);
            frame[6] = (byte)(service >> 16);
            frame[7] = (byte)(service >> 8);
            frame[8] = (byte)service;
            Array.Copy(payload, 0, frame, 9, payload.Length);
            return frame;
        }

        private void Write(byte kind, int service, byte[] payload)
        {
            if (!m_bConnected)
                return;
            byte[] frame = Frame(kind, service, payload);
            try
            {
                lock (m_sendLock)
                    m_stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
            }
        }

        public void Disconnect()
        {
            m_bClosing = true;
            m_bConnected = false;
            if (m_client != null)
                m_client.Close();
        }

        public bool IsConnected()
        {
            return m_bConnected;
        }

        public string GetEvent()
        {
            string szEvent;
            return m_events.TryDequeue(out szEvent) ? szEvent : string.Empty;
        }

        public byte[] ReceivePacket()
        {
            byte[] packet;
            if (!m_packets.TryDequeue(out packet))
                return null;
            m_packetServices.TryDequeue(out m_iLastPacketService);
            Write(KIND_READ, m_iLastPacketService, new byte[0]);
            return packet;
        }

        public int GetLastPacketServiceNo()
        {
            return m_iLastPacketService;
        }

        public void JoinService(int iServiceNo)
        {
            Write(KIND_JOIN, iServiceNo, new byte[0]);
        }

        public void ExitService(int iServiceNo)
        {
            Write(KIND_EXIT, iServiceNo, new byte[0]);
        }

        public void Send(int iServiceNo, byte[] data)
        {
            Write(KIND_DATA, iServiceNo, data);
        }

        public void MainSend(byte[] data)
        {
            Write(KIND_DATA, m_iMainServiceNo, data);
        }

        public int GetMainServiceState()
        {
            return m_bConnected ? 1 : 0;
        }

        // The library's INetService and INetwork are this object.
        public NetworkAPI GetMainServiceInterface()
        {
            return this;
        }

        public NetworkAPI GetNetwork()
        {
            return this;
        }

        // Used by the sign-in stand-in: tells the server whose connection this is.
        public void SignIn(string szAccount)
        {
            Write(KIND_SIGN_IN, m_iMainServiceNo, Encoding.UTF8.GetBytes(szAccount));
        }
    }
}
