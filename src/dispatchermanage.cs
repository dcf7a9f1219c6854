// 調度伺服器定址資料
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Net; 
using System;


/// <summary>
/// Keeps a table of dispatcher server addresses keyed by "ip:port", seeds it with a fixed list,
/// grows and shrinks it from 6-byte address records, and hands out one random entry or a shuffled
/// list of up to ten. The same file holds data records for remote players, groups and sent packets,
/// plus a per-service counter that frames outgoing data and keeps a resend history. CSocket is a
/// TCP client: connect starts an asynchronous connect, send writes 3-byte length-prefixed frames,
/// and a caller must keep polling onSocketRev so that completed frames reach a queue read by
/// getQueue. CSocket_udp does the same over UDP with a 4-byte length prefix, queueing each payload
/// with its sender. The JNI wrapper at the end creates a Java login object, keeps global references
/// to it, and forwards state, account, backspace and lobby calls to it.
/// </summary>
public class CDispatcherAddr
{
	/// <summary>
	/// Lookup key for the manager's hashtable; the _sIP and _iPort setters rebuild it, so it
	/// follows the address unless _sKey is assigned directly.
	/// </summary>
	private string m_sKey 	= string.Empty;
	private string m_sIP	= string.Empty;
	/// <summary>
	/// Default port, used in the key if _sIP is set before _iPort.
	/// </summary>
	private int m_iPort		= 9580;
	
	/// <summary>
	/// Each setter rebuilds the key, so after both assignments the key is ip + ":" + port.
	/// </summary>
	public CDispatcherAddr (string ip, int port)
	{
		_sIP 	= ip;
		_iPort	= port;
	}
	
	/// <summary>
	/// Reads a 6-byte record: four unsigned bytes joined with dots as the IP text, then a 2-byte
	/// port read through ByteArray.readInt(bt, 2); addDispatcher and removeDispatcher both depend
	/// on this layout.
	/// </summary>
	public CDispatcherAddr( ByteArray bt )
	{
		byte bt1	= bt.readUnsignedByte();
		byte bt2	= bt.readUnsignedByte();
		byte bt3	= bt.readUnsignedByte();
		byte bt4	= bt.readUnsignedByte();
		_sIP 	= bt1.ToString() + "." + bt2.ToString() + "." + bt3.ToString() + "." + bt4.ToString();
		_iPort	= ByteArray.readInt( bt, 2 );
	}

	public string _sKey
	{
		get
		{
			return m_sKey;
		}
		set
		{
			m_sKey = value;
		}
	}
	
	public string _sIP
	{
		get
		{
			return m_sIP;
		}
		
		// Assigning the IP also refreshes m_sKey so hashtable lookups keep matching the address.
		set
		{
			m_sIP	= value;
			m_sKey	= m_sIP + ":" + m_iPort.ToString();
		}
	}
	
	public int _iPort
	{
		get
		{
			return m_iPort;
		}
		
		// Same key refresh as the IP setter, so setting them in either order ends with a matching
		// key.
		set
		{
			m_iPort	= value;
			m_sKey	= m_sIP + ":" + m_iPort.ToString();
		}
	}
}




public class CDispatcherManager
{
	// 列表定址, 利用hash儲存
	private Hashtable m_colDispatcher = new Hashtable();
	
	/// <summary>
	/// Hashtable.Add throws on a key that is already present, so every seeded ip:port pair must be
	/// different.
	/// </summary>
	public CDispatcherManager ()
	{
		CDispatcherAddr addr;
		addr	= new CDispatcherAddr( "203.0.113.1", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.2", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.3", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.4", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.5", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.6", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.7", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.8", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.9", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
		
		addr	= new CDispatcherAddr( "203.0.113.10", 9580 );
		m_colDispatcher.Add( addr._sKey, addr );
	}

	/// <summary>
	/// Once cleared, getDispatcher_Ran returns null and getRanDispatchers returns an empty list
	/// until addDispatcher puts entries back.
	/// </summary>
	public void clear()
	{
		m_colDispatcher.Clear();
	}
	
	/// <summary>
	/// The Contains check makes a repeated record a no-op instead of letting Hashtable.Add throw on
	/// the duplicate key.
	/// </summary>
	public void addDispatcher( ByteArray bt )
	{
		CDispatcherAddr dis = new CDispatcherAddr(bt);
		if ( !m_colDispatcher.Contains(dis._sKey) )
		{
			m_colDispatcher.Add( dis._sKey, dis);
		}
	}
	
	/// <summary>
	/// Parses the record the same way to rebuild its key; a key that is not in the table leaves the
	/// table unchanged.
	/// </summary>
	public void removeDispatcher( ByteArray bt )
	{
		CDispatcherAddr dis = new CDispatcherAddr(bt);
		m_colDispatcher.Remove( dis._sKey );
	}

	/// <summary>
	/// Returns null on an empty table; otherwise walks the table in its enumeration order to the
	/// chosen position, which is hashtable order and not insertion order.
	/// </summary>
	public CDispatcherAddr getDispatcher_Ran()
	{
		if (m_colDispatcher.Count <= 0)
		{
			return null;
		}

		CDispatcherAddr disAddress = null;

		System.Random ran = new System.Random();
		// NextDouble is in [0,1), so scaling by 10^8, flooring and taking the remainder gives an
		// index from 0 to Count-1; for example 0.123456789 gives 12345678, and 12345678 % 10 = 8.
		int iRndIndex = (int) (System.Math.Floor(ran.NextDouble() * 10000000 * 10) % m_colDispatcher.Count);
		int iIdx = 0;
		foreach (DictionaryEntry de in m_colDispatcher)
		{
			if (iIdx == iRndIndex)
			{
				disAddress = (CDispatcherAddr)de.Value;
				break;
			}
			iIdx++;
		}
		return disAddress;
	}

	// 主伺服器連線失敗可找不同的調度伺服器備援
	public List<CDispatcherAddr> getRanDispatchers()
	{
		// Copies the entries into a list so picked items can be removed without changing the
		// hashtable.
		List<CDispatcherAddr> tmpList = new List<CDispatcherAddr>();
		foreach (DictionaryEntry de in m_colDispatcher)
		{
			tmpList.Add((CDispatcherAddr)de.Value);
		}

		List<CDispatcherAddr> ranList = new List<CDispatcherAddr>();
		int iRndIndex = 0;
		// Each pass picks a random remaining entry, moves it to ranList and removes it, so no
		// dispatcher appears twice and the result comes out in shuffled order.
		while (tmpList.Count > 0)
		{
			System.Random ran = new System.Random();
			iRndIndex = (int)(System.Math.Floor(ran.NextDouble() * 10000000 * 10) % tmpList.Count);
			ranList.Add(tmpList[iRndIndex]);
			tmpList.RemoveAt(iRndIndex);

			// Clearing tmpList ends the loop after ten picks, so the list holds at most ten
			// entries even when the table has more.
			if (ranList.Count >= 10)
			{
				tmpList.Clear();
			}
		}
		return ranList;
	}

}





public class CFarPlayer  {
	/// <summary>
	/// Holds the integer read from the record's first four bytes; 總編號bt holds those same four
	/// bytes.
	/// </summary>
	public int 總編號;
	public byte[] 總編號bt;
	public IPEndPoint IP;
	public IPEndPoint 分流udpIP;
	/// <summary>
	/// Both 重連完成 and the field initializer leave this false.
	/// </summary>
	public bool 打洞完成 = false;
	public CSocket Tcp = null;
	/// <summary>
	/// When true, OnDestroy leaves Tcp open; 重連完成 sets it back to false before closing.
	/// </summary>
	public bool Tcp不準釋放 = false;
	public bool Tcp已進多緒 = false;
	/// <summary>
	/// Both counters start at 1.
	/// </summary>
	public int  發送旗標  = 1;
	public int  接收旗標  = 1;
	public ArrayList c發送紀錄 = new ArrayList();
	public object L_發送紀錄 = new object();
	
	public DateTime 建立時間 = DateTime.Now;
	public DateTime 告知時間 = DateTime.Now;
	/// <summary>
	/// Starts 100 seconds before construction, so the time elapsed since SendTime is already at
	/// least 100 seconds.
	/// </summary>
	public DateTime SendTime = DateTime.Now.AddSeconds(-100);
	
	/// <summary>
	/// Record layout: bytes 0-3 are the number, 4-7 and 8-9 the address and big-endian port for
	/// 分流udpIP, and 10-13 and 14-15 the address and port for IP; with port bytes 0x12,0x34 the IP
	/// port is 18*256+52 = 4660 and the 分流udpIP port is 4661, because one is added.
	/// </summary>
	public CFarPlayer(ByteArray s)
	{
		總編號	= ByteArray.readInt(s, 4);
		ByteArray tempba	= new ByteArray( s, 0, 4 );
		總編號bt	= tempba.ToArray();
		分流udpIP = new IPEndPoint( IPAddress.Parse( s[0+4]+"."+s[1+4]+"."+s[2+4]+"."+s[3+4] ), s[4+4]*256 + s[5+4] + 1 );
		IP		= new IPEndPoint( IPAddress.Parse( s[6+4]+"."+s[7+4]+"."+s[8+4]+"."+s[9+4] ), s[10+4]*256 + s[11+4] );
	}
	
	/// <summary>
	/// Drops any current TCP link and clears its flags, then parses both endpoints from the same
	/// offsets as the constructor. Bytes 0-3 are skipped, so 總編號 and 總編號bt keep their values.
	/// </summary>
	public void 重連完成(ByteArray s)	// 重連用 不會動到編號
	{
		if (Tcp!=null)
		{
			Tcp不準釋放   = false;
			Tcp已進多緒   = false;
			Tcp.closeSocket();
			Tcp = null;
		}

		建立時間 = DateTime.Now;
        打洞完成 = false;
        分流udpIP = new IPEndPoint(IPAddress.Parse(s[0 + 4] + "." + s[1 + 4] + "." + s[2 + 4] + "." + s[3 + 4]), s[4 + 4] * 256 + s[5 + 4] + 1);
        IP = new IPEndPoint(IPAddress.Parse(s[6 + 4] + "." + s[7 + 4] + "." + s[8 + 4] + "." + s[9 + 4]), s[10 + 4] * 256 + s[11 + 4]);
	}

    /// <summary>
    /// Skips closing when Tcp不準釋放 is set; any exception from closeSocket is swallowed.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (Tcp != null && !Tcp不準釋放)
        {
            try
            {
                Tcp.closeSocket();      // 確定用沒有關掉的
            }
            catch (Exception ex)
            {

            }
        }
    }
}

public class CGroup
{
    public int 編號;
    public byte[] 編號bt;
    public string 名稱;
    public System.Collections.Hashtable c玩家;
    /// <summary>
    /// Lock object declared together with c玩家; the class itself never takes it.
    /// </summary>
    public object L_Sync = new object();

    public CGroup()
    {
        c玩家 = new System.Collections.Hashtable();
    }
}
/// <summary>
/// One sent frame with its sequence number; CService drops it from history once sendTime is more
/// than packetKeepTime old.
/// </summary>
public class CPacket{
	
	public int packetNo;
	public ByteArray buffer;
	public DateTime sendTime;
	
	/// <summary>
	/// Leaves sendTime at DateTime's default value.
	/// </summary>
	public CPacket(){
		
	}
	
	public CPacket(int no, ByteArray buff){
		packetNo   = no;
		buffer     = buff;
		sendTime   = DateTime.Now;
	}
	
}


public class CService {
	
	public int serviceID;
	
	public ByteArray serviceIDBytes;
	
	/// <summary>
	/// History retention in milliseconds, which is 60 seconds.
	/// </summary>
	int packetKeepTime = 60000;
	
	/// <summary>
	/// Last issued sequence number; 0 means no number has been issued yet.
	/// </summary>
	int m_iSendNum = 0;
	
	public int  recvNum = 1;
	
	/// <summary>
	/// CPacket entries in send order, oldest first; that order lets both trimming loops stop at the
	/// first entry they keep.
	/// </summary>
	ArrayList  sendHistory;
	
	object L_Packet = new object();
	/// <summary>
	/// Two group tables with L_群組Sync declared next to them; this class reads and writes neither.
	/// </summary>
	public Hashtable c群組_編號 = new Hashtable();
	public Hashtable c群組_名稱 = new Hashtable();
	public object L_群組Sync = new object();
	
	public CService(int num){
		serviceID = num;
		serviceIDBytes = ByteArray.writeInt(serviceID,2);
		sendHistory    = new ArrayList();
		m_iSendNum = 0;
		recvNum = 1;
	}
	
	/// <summary>
	/// Numbers run 1..60000 and then wrap back to 1, so 0 is never issued. The method takes no
	/// lock; addPacket calls it inside L_Packet.
	/// </summary>
	public int getNewSendNumber(){
		
		m_iSendNum++;
		
		if( m_iSendNum  > 60000 ){
			m_iSendNum = 1;
		}
		return m_iSendNum;
	}
	
	/// <summary>
	/// Drops expired entries from the front first, then frames data as: one byte 30, the 2-byte
	/// service ID, the 2-byte sequence number, then data. The same ByteArray is returned and stored
	/// in history.
	/// </summary>
	public ByteArray addPacket(ByteArray data){
		lock(L_Packet){
			DateTime now = DateTime.Now;
			while(sendHistory.Count > 0){
				TimeSpan diffSpan = now - ((CPacket)sendHistory[0]).sendTime;
				if(diffSpan.TotalMilliseconds > packetKeepTime){
					sendHistory.RemoveAt(0);
				}else{
					break;
				}
			}
			int thisPacketNo  = getNewSendNumber();

			ByteArray content = new ByteArray();
			content.writeByte(30);
			content.writeBytes(serviceIDBytes);
			content.writeBytes(ByteArray.writeInt(thisPacketNo,2));
			content.writeBytes(data);

			CPacket tempPack = new CPacket(thisPacketNo,content);
			sendHistory.Add(tempPack);
			return content;
		}
	} 
	
	/// <summary>
	/// Discards entries from the front until one's number equals serverRecvNum, then returns a copy
	/// of the rest from that packet onward. With history 5,6,7 and serverRecvNum 6, entry 5 is
	/// dropped and 6,7 are returned and also kept. If no number matches, the history is emptied and
	/// the list is empty.
	/// </summary>
	public ArrayList getSendHistory(int serverRecvNum){
		lock(L_Packet){
			while(sendHistory.Count > 0){
				if(((CPacket)sendHistory[0]).packetNo != serverRecvNum){
					sendHistory.RemoveAt(0);
				}else{
					break;
				}
			}
			ArrayList   historyPackets  = new ArrayList();
			for( int i=0 ; i<sendHistory.Count ; i++ ){
				historyPackets.Add( sendHistory[i] );
			}
			return historyPackets;
			
		}		
	}
}

/// <summary>
/// socket對象接收的資料
/// </summary>
public class CSocket
{
    /// <summary>
    /// Assigned only in OnConnect after a successful connect, and set back to null by closeSocket.
    /// </summary>
    private System.Net.Sockets.Socket m_socket = null;
    private object L_Socket = new object();
    private bool m_bConnected;

    // socket連線用queue收到的buffer
    private ArrayList m_queue = new ArrayList();
    private object L_Queue = new object();

    public System.DateTime lastRecvTime = new System.DateTime();	// 最後接收封包時間

    /// <summary>
    /// Bytes still missing from the current frame; 0 means the next receive must read a 3-byte
    /// header first.
    /// </summary>
    int m_revCurrentSize = 0;
    /// <summary>
    /// Buffer sized to the frame length; m_i已收長度 is the offset where the next chunk is copied.
    /// </summary>
    byte[] m_收集包;	// 收集包
    int m_i已收長度 = 0;

    public CSocket() { }

    /// <summary>
    /// 釋放SOCKET
    /// </summary>
    public void release()
    {
        closeSocket();
    }

    // 關閉
    public void closeSocket()
    {
        // Clearing the flag under L_Socket stops send and onSocketRev from using the socket after
        // it is closed.
        lock (L_Socket)
        {
            m_bConnected = false;
            try
            {
                if (m_socket != null)
                {
                    m_socket.Close();
                    m_socket = null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error:關閉Socket出錯!!");
            }
        }
    }

    // 是否有連上
    public bool isConnected()
    {
        lock (L_Socket)
        {
            return m_bConnected;
        }
    }

    /// <summary>
    /// m_socket is null before OnConnect succeeds and after closeSocket.
    /// </summary>
    public System.Net.IPEndPoint getIPEndPoint()
    {
        return (System.Net.IPEndPoint)m_socket.RemoteEndPoint;
    }

    /// <summary>
    /// 連線啟動Tcp連線
    /// </summary>
    /// <param name="address">請求連線的Dispatcher</param>
    public void connect(CDispatcherAddr address)
    {
        // Each call creates a new socket and only starts the connect; the outcome arrives in
        // OnConnect, so isConnected stays false until then. Setup exceptions are swallowed.
        lock (L_Socket)
        {
            try
            {
                Debug.Log("進行TCP/IP連線");
                System.Net.Sockets.Socket s = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
                                                                            System.Net.Sockets.SocketType.Stream,
                                                                            System.Net.Sockets.ProtocolType.Tcp);
                // The 3000 ms timeout applies to the blocking Receive calls in receive.
                s.ReceiveTimeout = 3000;
                s.ReceiveBufferSize = 65536;
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(address._sIP), address._iPort);
                s.BeginConnect(ipEndPoint, new AsyncCallback(OnConnect), s);
            }
            catch (Exception ex)
            {
            }
        }
    }

    /// <summary>
    /// socket的發送
    /// </summary>
    /// <param name="data">要發送的資料</param>
    public void send(ByteArray data)
    {

        int len = data.Count;

        ByteArray pkt = new ByteArray();
        // Prefixes the payload with a 3-byte length, the header size that receive decodes on the
        // incoming side; 3 bytes can express at most 16,777,215.
        pkt.writeBytes(ByteArray.writeInt(len, 3));
        pkt.writeBytes(data);
        lock (L_Socket)
        {
            try
            { if (m_bConnected)
                    m_socket.BeginSend(pkt.ToArray(), 0, pkt.Count, 0, null, null); }
            catch
            {
                Debug.Log("Socket Send Error");
                m_bConnected = false;
            }
        }
    }

    /// <summary>
    /// socket的Conncet事件
    /// </summary>
    /// <param name="ar"></param>
    private void OnConnect(IAsyncResult ar)
    {
        // Runs as the async connect callback; EndConnect throws when the connect failed, which
        // ends in the catch with the flag false.
        try
        {
            lock (L_Socket)
            {
                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@TCP OnConnect");

                Socket mSocket = (Socket)ar.AsyncState;
                mSocket.EndConnect(ar);

                if (mSocket.Connected)
                {
                    m_socket = mSocket;
                    m_bConnected = true;
                }
            }
        }
        catch (Exception ex)
        {
            m_bConnected = false;
        }
    }

    /// <summary>
    /// socket的接收資料
    /// </summary>
    void receive()
    {
        // A two-step state machine that reads only what Available reports, so it does not wait for
        // data. First it waits for 3 bytes and decodes a big-endian length: header 0x00,0x01,0x02
        // means 258 bytes. Later calls copy chunks into m_收集包 until the count reaches 0, then
        // queue the frame.
        try
        {
            if (m_revCurrentSize == 0)
            {
                // 沒有正在收資料
                if (m_socket.Available < 3)
                {
                    return;
                }

                byte[] headerBytes = new byte[3];	// 長度標頭
                m_socket.Receive(headerBytes, 0, 3, SocketFlags.None);
                // A zero length leaves m_revCurrentSize at 0, so nothing is queued and the next
                // call reads a fresh header.
                m_revCurrentSize = (headerBytes[0] << 16) + (headerBytes[1] << 8) + headerBytes[2];//pkt長度

                m_i已收長度 = 0;
                m_收集包 = new byte[m_revCurrentSize];
            }

            if (m_revCurrentSize > 0 && m_socket.Available > 0)
            {
                byte[] data;

                if (m_socket.Available >= m_revCurrentSize)
                {
                    data = new byte[m_revCurrentSize];
                    // Receive can return fewer bytes than requested, so the returned count, not
                    // the request, moves both counters.
                    int iSize = m_socket.Receive(data, 0, m_revCurrentSize, SocketFlags.None);

                    Array.Copy(data, 0, m_收集包, m_i已收長度, iSize);

                    m_revCurrentSize -= iSize;
                    m_i已收長度 += iSize;
                }
                else
                {
                    int iSize = m_socket.Available;
                    data = new byte[iSize];
                    int iTmp = m_socket.Receive(data, 0, iSize, SocketFlags.None);

                    Array.Copy(data, 0, m_收集包, m_i已收長度, iTmp);

                    m_revCurrentSize -= iTmp;
                    m_i已收長度 += iTmp;
                }

                if (m_revCurrentSize == 0)
                {
                    ByteArray tempba = new ByteArray();
                    tempba.AddRange(m_收集包);
                    addQueue(tempba);

                    // Updated only when a whole frame is complete, not for each chunk.
                    lastRecvTime = DateTime.Now;// 最後接收封包時間
                }
            }
        }
        catch (Exception ex)
        {
            m_bConnected = false;
        }
    }

    /// <summary>
    /// The caller must call this repeatedly; each call handles at most one header and one chunk,
    /// and the lock keeps it from overlapping send or closeSocket.
    /// </summary>
    public void onSocketRev()
    {
        lock (L_Socket)
        {
            if (m_bConnected)
            {
                receive();
            }
        }
    }

    private void addQueue(ByteArray bt)
    {
        lock (L_Queue)
        {
            m_queue.Add(bt);
        }
    }

    /// <summary>
    /// Returns frames in arrival order, or null when none are waiting.
    /// </summary>
    public ByteArray getQueue()
    {
        lock (L_Queue)
        {
            if (m_queue.Count <= 0)
            {
                return null;
            }

            ByteArray tmp = (ByteArray)m_queue[0];
            // Rewinds the read position so the reader starts at the frame's first byte.
            tmp.position = 0;			// 非常重要
            m_queue.RemoveAt(0);
            return tmp;
        }
    }

    public void clearQueue()
    {
        lock (L_Queue)
        {
            m_queue.Clear();
        }
    }
}

/// <summary>
/// UDP的Socket
/// </summary>
public class CSocket_udp
{
    private System.Net.Sockets.Socket m_socket = null;
    private Thread m_revThread = null;

    // udp收到的buffer用queue
    private ArrayList m_queue = new ArrayList();
    private object L_Queue = new object();

    /// <summary>
    /// Reused for every datagram; each payload is copied out before it is queued, so later receives
    /// do not overwrite queued data.
    /// </summary>
    byte[] udp_接收bt = new byte[65536];       // 位元暫存
    int udp_已接收位元組 = 0;
    int udp_長度 = 0;

    public CSocket_udp()
    {
        // Binding to port 0 lets the OS choose a local port; a bind failure is swallowed.
        m_socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        m_socket.ReceiveBufferSize = 65536;        // 接收視窗的大小，設大一點較佳，但受OS限制
        try
        {
            m_socket.Bind(new IPEndPoint(IPAddress.Any, 0));
        }
        catch { }

        // The thread runs onSocketRev, which makes a single receive call.
        m_revThread = new Thread(new ThreadStart(onSocketRev));
        m_revThread.Start();
    }

    /// <summary>
    /// 釋放Socket對象
    /// </summary>
    public void release()
    {
        // Closes first, then aborts the receive thread.
        closeSocket();

        m_revThread.Abort();
    }

    /// <summary>
    /// 關閉Socket對象
    /// </summary>
    public void closeSocket()
    {
        try
        {
            if (m_socket != null)
            {
                m_socket.Close();
                m_socket = null;
            }
        }
        catch
        { }
    }

    /// <summary>
    /// 傳送的方法
    /// </summary>
    /// <param name="data">要傳送的資料</param>
    /// <param name="ip">目的地IP</param>
    /// <param name="port">目的地Port</param>
    public void send(ByteArray data, string ip, int port)
    {
        IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        send(data, ipEndPoint);
    }

    public void send(ByteArray data, IPEndPoint ipEndPoint)
    {
        int len = data.Count;

        ByteArray pkt = new ByteArray();
        // A 4-byte length prefix, matching the header that receive parses.
        pkt.writeBytes(ByteArray.writeInt(len, 4));
        pkt.writeBytes(data);

        try
        {
            // Errors are swallowed, including the case where m_socket is already null after
            // closeSocket.
            m_socket.SendTo(pkt.ToArray(), ipEndPoint);
        }
        catch
        { }
    }

    /// <summary>
    /// 啟動udp接收資料
    /// </summary>
    void receive()
    {
        // Handles at most one datagram per call. Datagrams of 4 bytes or fewer are ignored, and
        // the big-endian 4-byte header must be between 1 and the bytes after it: a 10-byte
        // datagram with header 6 queues 6 bytes taken from offset 4, while header 7 is rejected.
        // Bytes after the stated length are ignored.
        try
        {
            if (m_socket.Available > 0)
            {
                //1.取得IP;當備註來源
                IPEndPoint fromip = new IPEndPoint(IPAddress.Any, 0);
                EndPoint remote = (EndPoint)(fromip);

                // ref lets ReceiveFrom replace remote with the sender's endpoint.
                udp_已接收位元組 = m_socket.ReceiveFrom(udp_接收bt, 0, 65536, SocketFlags.None, ref remote);	// ref 表示帶入的值要與傳出的值共用位址

                if (udp_已接收位元組 > 4)
                {
                    udp_長度 = (udp_接收bt[0] << 24) + (udp_接收bt[1] << 16) + (udp_接收bt[2] << 8) + (udp_接收bt[3]);

                    if (udp_長度 < 1 || udp_長度 > udp_已接收位元組 - 4)
                    {
                        Debug.Log(((IPEndPoint)remote).Address.ToString() + " 收包長度不對");
                        return; // 收到的長度不正常
                    }

                    ByteArray tmpba = new ByteArray();
                    tmpba.writeBytes(udp_接收bt, 4, udp_長度);

                    // A queue item is a two-element list: payload ByteArray first, then the sender
                    // EndPoint.
                    ArrayList tempList = new ArrayList();
                    tempList.Add(tmpba);
                    tempList.Add(remote);

                    addQueue(tempList);

                }

            }
        }
        catch { }

    }

    /// <summary>
    /// udp接收啟動
    /// </summary>
    public void onSocketRev()
    {
        receive();
    }

    /// <summary>
    /// 新增資料到Queue
    /// </summary>
    /// <param name="ary"></param>
    private void addQueue(ArrayList ary)
    {
        lock (L_Queue)
        {
            m_queue.Add(ary);
        }
    }

    /// <summary>
    /// 取得queue資料
    /// </summary>
    /// <returns></returns>
    public ArrayList getQueue()
    {
        // Returns the oldest [payload, sender] pair, or null when the queue is empty.
        lock (L_Queue)
        {
            if (m_queue.Count <= 0)
            {
                return null;
            }

            ArrayList tmp = (ArrayList)m_queue[0];
            m_queue.RemoveAt(0);
            return tmp;
        }
    }

    /// <summary>
    /// 清除queue
    /// </summary>
    public void clearQueue()
    {
        lock (L_Queue)
        {
            m_queue.Clear();
        }
    }
}

public class dorlaTroLoginAPI
{
    /// <summary>
    /// Static, like m_pFuncStartLobby, so every instance and the static StartLobby share it;
    /// Dispose on any instance resets both.
    /// </summary>
    private static System.IntPtr m_pClassID = System.IntPtr.Zero;
    private System.IntPtr m_pFuncConstructor = System.IntPtr.Zero;
    private System.IntPtr m_pFuncStartLogin = System.IntPtr.Zero;
    private System.IntPtr m_pFuncGetStateInt = System.IntPtr.Zero;
    private System.IntPtr m_pFuncGetAccout = System.IntPtr.Zero;
    private System.IntPtr m_pFuncDispose = System.IntPtr.Zero;
    private static System.IntPtr m_pFuncStartLobby = System.IntPtr.Zero;
    private System.IntPtr m_pFuncRemoveEditTextLastChar = System.IntPtr.Zero;
    private System.IntPtr m_pILoginModule = System.IntPtr.Zero;
    private System.IntPtr m_pIAccount = System.IntPtr.Zero;

    /// <summary>
    /// A zero-length argument array shared by every call to a Java method that takes no arguments.
    /// </summary>
    private static jvalue[] m_arkEmptyArg = new jvalue[0];
    private jvalue[] m_arkThreeArg = new jvalue[3];
    private jvalue[] m_arkFourArg = new jvalue[4];
    private bool m_bBackSpaceDown = false;

    /// <summary>
    /// Attaches the current thread to the JVM, resolves the class and its method IDs, and builds
    /// the Java object from three object references and an int. The local reference is promoted to
    /// a global one so it stays valid after this call. If creation fails, m_pILoginModule stays
    /// zero and the instance methods that check it return without calling Java. On success, the
    /// Java StartLogin runs right away.
    /// </summary>
    public dorlaTroLoginAPI(System.IntPtr pINetwork, System.IntPtr pINetServiceMain, System.IntPtr pIAccountPersist, int iMainServiceNo)
    {

        AndroidJNI.AttachCurrentThread();

        m_pClassID = AndroidJNI.FindClass("dorlatro/login/unity/LoginAPI");
        Debug.LogError("CdorlaTroLoginAPI g");
        m_pFuncConstructor = AndroidJNI.GetMethodID(m_pClassID, "<init>", "(Llannezo/api/INetwork;Llannezo/api/INetService;Llannezo/account/IAccountPersist;I)V");
        Debug.LogError("CdorlaTroLoginAPI h");
        m_pFuncStartLogin = AndroidJNI.GetMethodID(m_pClassID, "StartLogin", "()V");
        Debug.LogError("CdorlaTroLoginAPI c");
        m_pFuncGetStateInt = AndroidJNI.GetMethodID(m_pClassID, "GetStateInt", "()I");
        Debug.LogError("CdorlaTroLoginAPI d");
        m_pFuncGetAccout = AndroidJNI.GetMethodID(m_pClassID, "GetAccount", "()Llannezo/account/IAccount;");
        Debug.LogError("CdorlaTroLoginAPI e");
        m_pFuncDispose = AndroidJNI.GetMethodID(m_pClassID, "Dispose", "()V");
        Debug.LogError("CdorlaTroLoginAPI f");
        m_pFuncRemoveEditTextLastChar = AndroidJNI.GetMethodID(m_pClassID, "RemoveEditTextLastChar", "()V");
        m_pFuncStartLobby = AndroidJNI.GetStaticMethodID(m_pClassID, "StartLobby", "()V");

        m_arkFourArg[0].l = pINetwork;
        m_arkFourArg[1].l = pINetServiceMain;
        m_arkFourArg[2].l = pIAccountPersist;
        m_arkFourArg[3].i = iMainServiceNo;

        System.IntPtr pLocalRef = AndroidJNI.NewObject(m_pClassID, m_pFuncConstructor,m_arkFourArg);
        Debug.LogError("CdorlaTroLoginAPI i");
        if (!pLocalRef.Equals(System.IntPtr.Zero))
        {

            m_pILoginModule = AndroidJNI.NewGlobalRef(pLocalRef);
            Debug.LogError("CdorlaTroLoginAPI j");
        }
        else
        {
            Debug.LogError("Create ILoginModule failed");
            return;
        }

        Debug.LogError("CdorlaTroLoginAPI k");
        int iState = AndroidJNI.CallIntMethod(m_pILoginModule, m_pFuncGetStateInt, m_arkEmptyArg);
        Debug.LogError("CdorlaTroLoginAPI Test Get State:" + iState);

        AndroidJNI.CallVoidMethod(m_pILoginModule, m_pFuncStartLogin, m_arkEmptyArg);
        Debug.LogError("CdorlaTroLoginAPI l");


    }

    public void StartLogin()
    {
      
    }

    /// <summary>
    /// Returns 0 when no Java object exists; otherwise returns whatever the Java GetStateInt
    /// reports.
    /// </summary>
    public int GetStateInt()
    {
        int iState = 0;
        if (m_pILoginModule.Equals(System.IntPtr.Zero))
        {
            return iState;
        }
        iState = AndroidJNI.CallIntMethod(m_pILoginModule, m_pFuncGetStateInt, m_arkEmptyArg);

        return iState;
    }

    /// <summary>
    /// Static, and resolves the class and method on demand, so it works without a constructed
    /// dorlaTroLoginAPI.
    /// </summary>
    static public void StartLobby()
    {
        AndroidJNI.AttachCurrentThread();
        if (m_pClassID.Equals(System.IntPtr.Zero) ) { m_pClassID = AndroidJNI.FindClass("dorlatro/login/unity/LoginAPI"); }
        if (m_pFuncStartLobby.Equals(System.IntPtr.Zero)) {m_pFuncStartLobby = AndroidJNI.GetStaticMethodID(m_pClassID, "StartLobby", "()V");}
        AndroidJNI.CallStaticVoidMethod(m_pClassID, m_pFuncStartLobby, m_arkEmptyArg);


    }

    /// <summary>
    /// Meant to be called each frame; m_bBackSpaceDown makes sure that one key press forwards
    /// exactly one RemoveEditTextLastChar call.
    /// </summary>
    public void UpdateGUI()
    {
        if (m_pILoginModule.Equals(System.IntPtr.Zero))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            if (!m_bBackSpaceDown)
            {
                m_bBackSpaceDown = true;
                Debug.LogError("######################  Get Backspace");
                AndroidJNI.CallVoidMethod(m_pILoginModule, m_pFuncRemoveEditTextLastChar, m_arkEmptyArg);
            }

        }
        else
        {
            m_bBackSpaceDown = false;

        }
    }

    /// <summary>
    /// The first call fetches the account and promotes it to a global reference, and later calls
    /// return that cached reference; the result is zero while no Java object exists.
    /// </summary>
    public System.IntPtr GetIAccount()
    {
        if (m_pILoginModule.Equals(System.IntPtr.Zero))
        {
            return System.IntPtr.Zero;
        }
        if (!m_pIAccount.Equals(System.IntPtr.Zero))
        {
            return m_pIAccount;
        }


        System.IntPtr pLocalRef = AndroidJNI.CallObjectMethod(m_pILoginModule, m_pFuncGetAccout, m_arkEmptyArg);
        m_pIAccount = AndroidJNI.NewGlobalRef(pLocalRef);
        return m_pIAccount;
    }

    /// <summary>
    /// Calls the Java Dispose, frees both global references and the class reference, and zeroes
    /// every method ID. The static class and StartLobby IDs are cleared for all instances, and
    /// StartLobby resolves them again on its next call.
    /// </summary>
    public void Dispose()
    {
        if (!m_pILoginModule.Equals(System.IntPtr.Zero))
        {
            AndroidJNI.CallVoidMethod(m_pILoginModule, m_pFuncDispose, m_arkEmptyArg);

           
            AndroidJNI.DeleteGlobalRef(m_pILoginModule);
          
            
            m_pILoginModule = System.IntPtr.Zero;
        }

        if (!m_pIAccount.Equals(System.IntPtr.Zero))
        {
            AndroidJNI.DeleteGlobalRef(m_pIAccount);
            m_pIAccount = System.IntPtr.Zero;
        }

        if (!m_pClassID.Equals(System.IntPtr.Zero))
        {
            AndroidJNI.DeleteLocalRef(m_pClassID);
            m_pClassID = System.IntPtr.Zero;
        }
        if (!m_pFuncRemoveEditTextLastChar.Equals(System.IntPtr.Zero))
        {
            m_pFuncRemoveEditTextLastChar = System.IntPtr.Zero;
        }
        if (!m_pFuncConstructor.Equals(System.IntPtr.Zero))
        {
            m_pFuncConstructor = System.IntPtr.Zero;
        }
        if (!m_pFuncStartLogin.Equals(System.IntPtr.Zero))
        {
            m_pFuncStartLogin = System.IntPtr.Zero;
        }
        if (!m_pFuncGetStateInt.Equals(System.IntPtr.Zero))
        {
            m_pFuncGetStateInt = System.IntPtr.Zero;
        }
        if (!m_pFuncGetAccout.Equals(System.IntPtr.Zero))
        {
            m_pFuncGetAccout = System.IntPtr.Zero;
        }
        if (!m_pFuncDispose.Equals(System.IntPtr.Zero))
        {
            m_pFuncDispose = System.IntPtr.Zero;
        }
        if (!m_pFuncStartLobby.Equals(System.IntPtr.Zero))
        {
            m_pFuncStartLobby = System.IntPtr.Zero;
        }
    }
}
