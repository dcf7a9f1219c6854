/*
 * Runs a client connection to a dispatcher-based server as a state machine on a background worker
 * thread, started in the constructor and stepped by `onRun`. `connect` first sends UDP probes to
 * random dispatchers, and a UDP reply decides which dispatcher the TCP socket goes to. Without a
 * reply it falls back to a random dispatcher, then does a 112 handshake, joins the main service
 * and stays ONLINE with heartbeats. After a connection loss, the RECONNECT states resume with a
 * 113 request, one 31 message per joined service, and then wait for one 34 reply per service. The
 * worker only pumps the sockets. Packets are parsed, and events raised, when the owner calls
 * `onFixedUpdate`, so `currentState`, `serviceList` and `recordTime` are shared between the two
 * threads. Remote players in each group are reached either by UDP hole punching or by per-player
 * TCP sockets, depending on whether any UDP dispatcher reply has arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Net;

/// <summary>
/// 連線管理
/// </summary>
public class CConnectManager : IConnectManager
{
    /// <summary>
    /// Main service number stored by `connect`. It is joined after the 112 reply, looked up for the
    /// 113 resume request and used as the target of `mainSend`.
    /// </summary>
    private int m_iMainServiceNo;
    /// <summary>
    /// The CONNECT_* values drive the first login and the RECONNECT_* values resume after a loss.
    /// `connect` enters CONNECT_FIRST_UDP, and CONNECT_START is reached only when no UDP reply
    /// arrives within 1 s.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// 第一次連線
        /// </summary>
        CONNECT_START = 0,
        /// <summary>
        /// Polls the TCP socket for up to 5 s after `connect`, then returns to CONNECT_START for
        /// another counted attempt.
        /// </summary>
        CONNECT_WAIT_CONNECT = 1,
        /// <summary>
        /// Passes through for a single loop: the next pass writes the 112 request and moves on to
        /// CONNECT_WAIT_SUCCESS.
        /// </summary>
        CONNECT_CONNECT_SUCCESS = 2,
        /// <summary>
        /// Waits up to 12 s for the 112 reply, which `handPacket` turns into ONLINE. On timeout the
        /// machine goes back to CONNECT_START.
        /// </summary>
        CONNECT_WAIT_SUCCESS = 3,
        /// <summary>
        /// 確認重連
        /// </summary>
        RECONNECT_START = 4,
        /// <summary>
        /// Same 5 s socket poll as CONNECT_WAIT_CONNECT, but a timeout returns to RECONNECT_START,
        /// which is limited by time rather than by an attempt count.
        /// </summary>
        RECONNECT_WAIT_CONNECT = 5,
        /// <summary>
        /// Passes through for a single loop that writes the 113 resume request.
        /// </summary>
        RECONNECT_CONNECT_SUCCESS = 6,
        /// <summary>
        /// Waits up to 12 s for the 113 reply. The 31 and 34 exchange that follows ends in ONLINE
        /// only once every service has answered.
        /// </summary>
        RECONNECT_WAIT_SUCCESS = 7,
        /// <summary>
        /// While ONLINE, the worker sends a heartbeat every 5 s and starts a reconnect when the
        /// socket is down or silent for more than 15 s.
        /// </summary>
        ONLINE = 8,
        /// <summary>
        /// `onRun` has no case for OFFLINE, so in this state the worker only keeps pumping sockets
        /// and far players.
        /// </summary>
        OFFLINE = 9,

        CONNECT_FIRST_UDP = 10,           //第一次連線Udp
        CONNECT_WAIT_UDP = 11,              //等待Udp
    }
    /// <summary>
    /// Written through `setState` and read through `getState` under `L_State`, both from the worker
    /// thread and from the packet handlers run by `onFixedUpdate`.
    /// </summary>
    private State currentState;

    /// <summary>
    /// Supplies random candidate addresses. Its list is replaced by the address lists in type 8 UDP
    /// or TCP messages and adjusted by types 202 and 203.
    /// </summary>
    private CDispatcherManager dispatcherManager;
    /// <summary>
    /// The single main TCP connection. Every connect and reconnect attempt closes it and then
    /// connects it again to a new dispatcher.
    /// </summary>
    private CSocket m_tcpSocket;
    private CSocket_udp m_udpSocket;
    /// <summary>
    /// Joined services keyed by the boxed int service number, with `CService` values.
    /// `connectFarPlayer` walks every entry on each worker loop.
    /// </summary>
    private Hashtable serviceList;                  //已加入的所有服務
    /// <summary>
    /// `L_State` guards `currentState`. `L_ServiceingList` is taken around clearing, joining,
    /// leaving, type 30 delivery and the 113 resend loop.
    /// </summary>
    private object L_State = new object();
    private object L_ServiceingList = new object();

    /// <summary>
    /// Start time of the current wait or of the last heartbeat. Each waiting state compares its
    /// timeout against it, and the UDP handlers and 112 handler reset it.
    /// </summary>
    private DateTime recordTime;
    /// <summary>
    /// The 4 bytes at offsets 1–4 of the 112 reply, read as an int. It filters out the local player
    /// in group updates and drops UDP player packets not addressed to this client.
    /// </summary>
    private int m_SerialNumber;
    /// <summary>
    /// Copied byte for byte from the 112 reply. It is resent in the 113 request and in every 101
    /// hole-punch packet.
    /// </summary>
    private byte[] SerialNumber_bt;
    /// <summary>
    /// Bytes 5–8 of the 112 reply, echoed back only in the 113 resume request.
    /// </summary>
    private byte[] serverRandom_bt;

    /// <summary>
    /// Six bytes taken from offset 1 of a type 8 or 9 UDP reply. They are appended unchanged to
    /// both the 112 and the 113 requests.
    /// </summary>
    private byte[] UDP_IP = new byte[6];
    
    /// <summary>
    /// When true, the 112 handler also asks the server for a fresh dispatcher list by sending a
    /// single byte 8 over TCP.
    /// </summary>
    private bool NEED_UPDATE_SERVER = false;        //若需要重抓Server , 設為true
    
    /// <summary>
    /// Set when ONLINE detects a loss. RECONNECT_START gives up once `lifeCycle` milliseconds have
    /// passed since this moment.
    /// </summary>
    private DateTime reconnectTime;                 // socket斷線的時間
    /// <summary>
    /// 60000 ms. It is sent to the server in seconds, as the 2-byte value 60, in the 112 and 31
    /// messages. It also serves as the idle limit before giving up and as the age limit of reliable
    /// group send records.
    /// </summary>
    int lifeCycle = 60 * 1000;

    /// <summary>
    /// The attempt counter is shared by the UDP probe and the TCP connect phase. Trace: `connect`
    /// sets it to 0, CONNECT_FIRST_UDP makes it 1, and CONNECT_START then allows 2 through 5. That
    /// gives four TCP tries before the sixth increment disconnects. It is reset to 0 by the 112 and
    /// 34 replies.
    /// </summary>
    private const int MAX_CONNECT_ERROR_TIMES = 5;
    private int connectError = 0;

    /// <summary>
    /// When not null, sent to the main service through `mainSend` right after the 112 handshake
    /// completes.
    /// </summary>
    public ByteArray m_ConnectFirstData = null;        //切換服務時要自動送出的緩存資料
    /// <summary>
    /// Set once any type 8 or 9 UDP reply arrives, and no code in this class sets it back. It
    /// chooses between the UDP hole-punching path and the per-player TCP path in `connectFarPlayer`
    /// and `Send_遠方玩家`.
    /// </summary>
    private bool m_bUDPGate = false;
    private System.Threading.Thread m_runThread;//update執行緒
    /// <summary>
    /// Counts the 31 messages sent after a 113 reply and the 34 replies received. When the second
    /// count reaches the first, the state becomes ONLINE.
    /// </summary>
    private int m_i總重連服務數 = 0;
    private int m_i重連接收數 = 0;
    public CConnectManager()
    {
        // The worker thread runs `onRun`'s endless loop from construction until `release` aborts
        // it.
        m_runThread = new System.Threading.Thread(onRun);
        m_runThread.Start();

        // Starting in OFFLINE keeps the worker idle until `connect` selects CONNECT_FIRST_UDP.
        setState(State.OFFLINE);

        SerialNumber_bt = new byte[4];
        serverRandom_bt = new byte[4];

        m_tcpSocket = new CSocket();

        serviceList = new Hashtable();
        dispatcherManager = new CDispatcherManager();

        m_udpSocket = new CSocket_udp();
    }


    /// <summary>
    /// 銷毀
    /// </summary>
    public override void release()
    {
        // 關閉所有socket
        m_tcpSocket.release();
        // Both sockets are released before the thread is aborted. The worker could still touch
        // them in the meantime.
        m_udpSocket.release();
        //結束執行緒
        m_runThread.Abort();
    }

    /// <summary>
    /// 連線
    /// </summary>
    /// <param name="iMainServiceNo">要進入的主服務編號</param>
    public override void connect(int iMainServiceNo)
    {
        // Only prepares state. The probing and connecting happen on the worker thread's next
        // loops.
        m_iMainServiceNo = iMainServiceNo;
        lock (L_ServiceingList)
        {
            // Clearing the services makes the `joinService` call in the 112 handler add the main
            // service again and send a fresh 31 join.
            serviceList.Clear();
        }

        // Restarts the attempt budget traced at `MAX_CONNECT_ERROR_TIMES` for this new connection.
        connectError = 0;
        setState(State.CONNECT_FIRST_UDP);
    }

    public IntPtr GetMainServiceInterface()
    {
        // Always returns IntPtr.Zero.
        return IntPtr.Zero;
    }

    /// <summary>
    /// 斷線
    /// </summary>
    /// <param name="msg"></param>
    public override void disConnect(string msg)
    {
        // Drops every joined service first, so a later reconnect cannot resume any of them.
        lock (L_ServiceingList)
        {
            serviceList.Clear();
        }

        // A single byte 33 is written on the TCP socket before it is closed. OFFLINE is set before
        // the close so the worker stops stepping the connect states.
        ByteArray ret = new ByteArray();
        ret.writeByte(33);
        m_tcpSocket.send(ret);

        setState(State.OFFLINE);
        m_tcpSocket.closeSocket();
        // Emptying both receive queues keeps `onFixedUpdate` from handling packets that arrived on
        // the closed connection.
        m_tcpSocket.clearQueue();
        m_udpSocket.clearQueue();
    }

    private void setState(State s)
    {
        // Every state change goes through this lock, because the worker thread and
        // `onFixedUpdate`'s caller both switch states.
        lock (L_State)
        {
            currentState = s;
        }
    }

    private State getState()
    {
        lock (L_State)
        {
            return currentState;
        }
    }

    public override bool isConnected()
    {
        // Returns true only in ONLINE, so the whole resume sequence and the handshake report not
        // connected.
        return currentState == State.ONLINE ? true : false;
    }

    /// <summary>
    /// Adaptive worker sleep in milliseconds. It starts at 30, grows by 10 per loop up to 1000, and
    /// any UDP packet or non-heartbeat TCP packet resets it to 30. Example: about 97 quiet loops
    /// bring it from 30 to 1000, after which every timeout below is checked at most once per
    /// second.
    /// </summary>
    private int m_iRunSleep = 30;
    private object L_RunSleep = new object();
    /// <summary>
    /// Locked because the worker thread grows the value while the packet handlers reset it.
    /// </summary>
    private int _iRunSleep
    {
        get { lock (L_RunSleep) { return m_iRunSleep; } }
        set { lock (L_RunSleep) { m_iRunSleep = value; } }
    }

    /// <summary>
    /// 主執行緒
    /// </summary>
    public void onRun()
    {
        while (true)
        {
            // The growth stops exactly at 1000: 990 + 10 gives 1000, and 1000 fails the `< 1000`
            // test.
            System.Threading.Thread.Sleep(_iRunSleep);
            if (_iRunSleep < 1000)
                _iRunSleep += 10;

            // Each loop runs one step for the current state, then pumps both sockets and the
            // far-player traffic.
            switch (getState())
            {
                //================== 第一次連線 ==================//
                case State.CONNECT_FIRST_UDP:
                    //--判斷Try次數
                    connectError++;
                    // Fires when the counter reaches 6. Only the first probe of a `connect`
                    // normally counts here.
                    if (connectError > MAX_CONNECT_ERROR_TIMES)
                    {
                        RaiseErrorMsgEvent("UDP連線失敗");
                        disConnect("FirstUDP連線失敗");
                    }
                    else
                    {
                        // Starts the 1 s window that CONNECT_WAIT_UDP waits for a dispatcher
                        // reply.
                        recordTime = DateTime.Now;
                        //--取多個流量IP詢問哪個最快
                        List<CDispatcherAddr> shortIP = dispatcherManager.getRanDispatchers();
                        // The probe payload is the two bytes 8 and 0, sent unchanged to every
                        // candidate.
                        ByteArray buffer = new ByteArray();
                        buffer.Add((byte)8);
                        buffer.Add((byte)0);
                        // Probes go to each dispatcher's port + 1. The reply handler reverses this
                        // by connecting TCP to the sender's port − 1.
                        for (int i = 0; i < shortIP.Count; i++)
                        {
                            //--向分流查詢最快的一組導流
                            m_udpSocket.send(buffer, shortIP[i]._sIP, shortIP[i]._iPort + 1);
                        }
                        // The first dispatcher to answer wins, because `doRecv_udp` acts on type 8
                        // only while the state is still CONNECT_WAIT_UDP.
                        setState(State.CONNECT_WAIT_UDP);
                    }
                    break;
                // Only a timeout is handled here. A reply is processed by `doRecv_udp` on the
                // `onFixedUpdate` thread, which moves the state straight to CONNECT_WAIT_CONNECT.
                case State.CONNECT_WAIT_UDP:
                    //--是否有回應
                    if ((DateTime.Now - recordTime).TotalMilliseconds > 1000)   //超過1秒
                    {
                        UnityEngine.Debug.Log("沒有最快分流回應");
                        RaiseLogMsgEvent("沒有分流UDP回應");
                        // Falls back to TCP on a random dispatcher without resetting the attempt
                        // counter.
                        setState(State.CONNECT_START);
                    }
                    //--(重要)剛好碰到"類型為8 或 201"時, 這裡是否能檢測到 => 在OnFixUpdate(doRecv_udp) 有處理

                    break;

                //================== 第二次連線 ==================//
                case State.CONNECT_START:
                    //--判斷Try次數
                    connectError++;
                    // With the counter at 1 after the UDP probe, this allows four connect
                    // attempts, then disconnects on the sixth increment.
                    if (connectError > MAX_CONNECT_ERROR_TIMES)
                    {
                        RaiseErrorMsgEvent("TCP連線失敗");
                        disConnect("SecondTCP連線失敗");
                    }
                    else
                    {
                        // Any half-open socket from a previous attempt is closed before a new
                        // connect.
                        m_tcpSocket.closeSocket();

                        // A null result means no dispatcher is known, which ends the session
                        // rather than retrying.
                        CDispatcherAddr ip = dispatcherManager.getDispatcher_Ran();
                        if (ip == null)
                        {
                            RaiseErrorMsgEvent("找不到沒有分流資訊");
                            disConnect("找不到沒有分流資訊");
                        }
                        else
                        {
                            UnityEngine.Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@Connect Tcp--" + ip._sIP + " Port--" + ip._iPort);
                            // The socket is not waited on here. CONNECT_WAIT_CONNECT polls
                            // `isConnected` on later loops against `recordTime`.
                            m_tcpSocket.connect(ip);
                            recordTime = DateTime.Now;
                            setState(State.CONNECT_WAIT_CONNECT);
                        }
                    }
                    break;
                case State.CONNECT_WAIT_CONNECT:
                    // The state changes on the first loop that sees the socket connected, with no
                    // extra delay.
                    if (m_tcpSocket.isConnected())
                    {
                        setState(State.CONNECT_CONNECT_SUCCESS);
                        break;
                    }
                    else if ((DateTime.Now - recordTime).TotalMilliseconds > 5000)
                    {
                        RaiseLogMsgEvent("等待socket連線超時");
                        setState(State.CONNECT_START);
                        break;
                    }
                    break;
                // Request layout: byte 112, a 2-byte lifetime in seconds (60), then the 6 `UDP_IP`
                // bytes, 9 bytes in all.
                case State.CONNECT_CONNECT_SUCCESS:
                    ByteArray resend1 = new ByteArray();
                    resend1.writeByte(112);
                    resend1.writeBytes(ByteArray.writeInt(lifeCycle / 1000, 2));
                    resend1.writeBytes(UDP_IP);
                    m_tcpSocket.send(resend1);

                    recordTime = DateTime.Now;
                    setState(State.CONNECT_WAIT_SUCCESS);
                    RaiseLogMsgEvent("建立socket連線後送出112");
                    break;
                case State.CONNECT_WAIT_SUCCESS:
                    // Timing out returns to CONNECT_START, which consumes another attempt from the
                    // shared counter.
                    if ((DateTime.Now - recordTime).TotalMilliseconds > 12000)
                    {
                        RaiseLogMsgEvent("等待112超時");
                        setState(State.CONNECT_START);
                        break;
                    }
                    break;

                //================== 中斷後重連 ==================//
                case State.RECONNECT_START:
                    // Retries are bounded only by time. Example: a loss at T allows repeated 5 s
                    // connect waits and 12 s 113 waits until T + 60 s, then disconnects.
                    if ((DateTime.Now - reconnectTime).TotalMilliseconds > lifeCycle)
                    {
                        RaiseErrorMsgEvent("等待socket重連超過存活時間");
                        disConnect("等待socket重連超過存活時間");
                    }
                    else
                    {
                        // The dead socket is closed before connecting to a freshly chosen random
                        // dispatcher.
                        m_tcpSocket.closeSocket();

                        CDispatcherAddr ip = dispatcherManager.getDispatcher_Ran();
                        if (ip == null)
                        {
                            RaiseErrorMsgEvent("找不到沒有分流資訊");
                            disConnect("找不到沒有分流資訊");
                        }
                        else
                        {
                            RaiseLogMsgEvent("socket重新連線");

                            // As in the first-connect path, RECONNECT_WAIT_CONNECT polls for the
                            // connection afterwards.
                            m_tcpSocket.connect(ip);
                            recordTime = DateTime.Now;
                            setState(State.RECONNECT_WAIT_CONNECT);
                        }
                    }
                    break;
                case State.RECONNECT_WAIT_CONNECT:
                    // A timeout here returns to RECONNECT_START, which checks the 60 s limit
                    // again.
                    if (m_tcpSocket.isConnected())
                    {
                        setState(State.RECONNECT_CONNECT_SUCCESS);
                        break;
                    }
                    else if ((DateTime.Now - recordTime).TotalMilliseconds > 5000)
                    {
                        RaiseLogMsgEvent("等待socket重連超時");
                        setState(State.RECONNECT_START);
                        break;
                    }
                    break;
                case State.RECONNECT_CONNECT_SUCCESS:
                    // Request layout: byte 113, the main service's ID bytes, the 4 serial bytes,
                    // the 4 random bytes from the 112 reply, then the 6 `UDP_IP` bytes.
                    ByteArray resend2Me = new ByteArray();
                    resend2Me.writeByte(113);
                    // The main service is looked up by its int key. It is the one `connect` joined
                    // through the 112 handler.
                    CService mainService = (CService)serviceList[m_iMainServiceNo];                    
                    resend2Me.writeBytes(mainService.serviceIDBytes);
                    resend2Me.writeBytes(SerialNumber_bt);
                    resend2Me.writeBytes(serverRandom_bt);
                    resend2Me.writeBytes(UDP_IP);
                    m_tcpSocket.send(resend2Me);

                    recordTime = DateTime.Now;
                    setState(State.RECONNECT_WAIT_SUCCESS);
                    RaiseLogMsgEvent("建立socket重連後送出113");
                    break;
                case State.RECONNECT_WAIT_SUCCESS:
                    // On timeout the whole resume starts over from RECONNECT_START.
                    if ((DateTime.Now - recordTime).TotalMilliseconds > 12000)
                    {
                        RaiseLogMsgEvent("等待113超時");
                        setState(State.RECONNECT_START);
                        break;
                    }
                    break;

                //================== 斷線處理 ==================//
                case State.ONLINE:
                    // Milliseconds since the TCP socket last received data. Heartbeat replies keep
                    // this small while the link is healthy.
                    double tmp = (DateTime.Now - m_tcpSocket.lastRecvTime).TotalMilliseconds;
                    // A loss is a closed socket or more than 15 s without incoming data.
                    if (!m_tcpSocket.isConnected() || tmp > 15000)
                    {
                        //當有加入服務時
                        if (serviceList.Count > 0)
                        {
                            //閒置太久,服務可能已關閉  => 涉及遊戲面
                            if (tmp > lifeCycle)
                            {
                                // Only reachable when the silence itself exceeds `lifeCycle` (60
                                // s), because resuming is then treated as too late.
                                RaiseErrorMsgEvent("閒置太久,超過存活時間");
                                disConnect("閒置太久,超過存活時間");
                            }
                            else
                            {
                                // Only the log text differs between a closed socket and a silent
                                // one. Both start the same resume.
                                if (!m_tcpSocket.isConnected())
                                    RaiseLogMsgEvent("<<開始建立重連,Socket斷連>>");
                                else
                                    RaiseLogMsgEvent("<<開始建立重連," + tmp + "ms沒有存活>>");

                                // Starts the 60 s window that RECONNECT_START enforces.
                                reconnectTime = DateTime.Now;
                                setState(State.RECONNECT_START);
                            }
                        }
                        //當尚未加入服務時
                        else
                        {
                            // Without joined services there is nothing for the 113 and 31 exchange
                            // to resume, so the session ends.
                            RaiseErrorMsgEvent("沒有服務,無法重連");
                            disConnect("沒有服務,無法重連");
                        }
                    }
                    else if ((DateTime.Now - recordTime).TotalMilliseconds > 5000)   // 5秒發一次心跳
                    {
                        // The heartbeat is a single byte 0xff sent 5 s after `recordTime`.
                        // `recordTime` is then reset, so the next beat follows 5 s later.
                        ByteArray buffer = new ByteArray();
                        buffer.writeByte(0xff);
                        m_tcpSocket.send(buffer);
                        recordTime = DateTime.Now;
                    }
                    break;
            }

            // Only pumps incoming data into the socket queues. Parsing waits until `onFixedUpdate`
            // drains them.
            if (m_tcpSocket != null)
                m_tcpSocket.onSocketRev();

            if (m_udpSocket != null)
                m_udpSocket.onSocketRev();

            // Runs on every loop regardless of state, so peer traffic continues during reconnects.
            connectFarPlayer();
        }
    }

    /// <summary>
    /// Walks every service, group and far player. When `m_bUDPGate` is set it maintains UDP hole
    /// punching. Otherwise it sets up a per-player TCP link.
    /// </summary>
    private void connectFarPlayer()
    {
        if (serviceList == null)
            return;
        if (serviceList.Count <= 0)
            return;

        DateTime now = DateTime.Now;

        foreach (DictionaryEntry service in serviceList)
        {
            CService srv = (CService)service.Value;

            foreach (DictionaryEntry g in srv.c群組_編號)
            {
                CGroup group = (CGroup)g.Value;

                foreach (DictionaryEntry p in group.c玩家)
                {
                    CFarPlayer p2P = (CFarPlayer)p.Value;

                    if (m_bUDPGate)
                    {
                        // Players with no known UDP port are skipped.
                        if (p2P.IP.Port > 0)
                        {
                            TimeSpan diffTime = now - p2P.建立時間;
                            // During the first 5 s after the player entry's `建立時間`, an unpunched
                            // peer gets a 101 about every 500 ms, roughly ten tries. After 5 s
                            // only punched peers get a 101, once every 15 s, to keep the path
                            // open.
                            if (diffTime.TotalSeconds < 5)
                            {
                                if (!p2P.打洞完成)
                                {
                                    TimeSpan sendTime = now - p2P.SendTime;
                                    if (sendTime.TotalMilliseconds > 500)
                                    {
                                        p2P.SendTime = now;

                                        // The 101 layout is: byte 101, the service ID bytes, the
                                        // group `編號bt`, then the local 4-byte serial. `doRecv_udp`
                                        // reads the same field order when a 101 comes back and
                                        // marks the peer punched.
                                        ByteArray connect = new ByteArray();
                                        connect.writeByte(101);
                                        connect.writeBytes(srv.serviceIDBytes);
                                        connect.writeBytes(group.編號bt);
                                        connect.writeBytes(SerialNumber_bt);
                                        UDP_Send(connect, p2P.IP);
                                    }
                                }
                            }
                            else
                            {
                                if (p2P.打洞完成)
                                {
                                    TimeSpan sendTime = now - p2P.SendTime;
                                    if (sendTime.TotalSeconds > 15)
                                    {
                                        p2P.SendTime = now;

                                        ByteArray connect = new ByteArray();
                                        connect.writeByte(101);
                                        connect.writeBytes(srv.serviceIDBytes);
                                        connect.writeBytes(group.編號bt);
                                        connect.writeBytes(SerialNumber_bt);
                                        UDP_Send(connect, p2P.IP);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (p2P.Tcp == null)
                        {
                            // `getIPEndPoint` failing is treated the same as no matching endpoint.
                            IPEndPoint ip = null;
                            try
                            {
                                ip = m_tcpSocket.getIPEndPoint();
                            }
                            catch { }
                            // The TCP port is the player's dispatcher UDP port − 1, the same
                            // pairing the UDP probe uses. When that matches the main socket, the
                            // main socket is reused and flagged so the player entry does not
                            // release it.
                            if (ip != null && ip.Address.ToString() == p2P.分流udpIP.Address.ToString()
                                && ip.Port == (p2P.分流udpIP.Port - 1))
                            {
                                p2P.Tcp = m_tcpSocket;
                                p2P.Tcp不準釋放 = true;
                            }
                            if (p2P.Tcp == null)
                            {
                                // Otherwise a separate socket is opened to that player's
                                // dispatcher, and later loops wait for it to connect.
                                p2P.Tcp = new CSocket();
                                CDispatcherAddr disPatch = new CDispatcherAddr(p2P.分流udpIP.Address.ToString(),
                                    p2P.分流udpIP.Port - 1);
                                p2P.Tcp.connect(disPatch);
                            }
                        }
                        else if (!p2P.Tcp已進多緒 && p2P.Tcp.isConnected())
                        {
                            // Once the socket is connected, a single byte 49 is sent. `Tcp已進多緒`
                            // keeps it from being sent twice.
                            ByteArray bt = new ByteArray();
                            bt.writeByte(49);
                            TCP_Send(bt, p2P.Tcp);
                            p2P.Tcp已進多緒 = true;
                        }
                    }
                }//foreach p2p
            }//foreach group
        }//foreach service
    }//function connectFarPlayer

    /// <summary>
    /// 是否允許MainThead解析Packet
    /// </summary>
    /// <param name="bEnable"></param>
    public override void EnableResolvePacket(bool bEnable)
    {
        // While false, `onFixedUpdate` leaves both receive queues untouched.
        m_bEnableResolvePacket = bEnable;
    }
    private bool m_bEnableResolvePacket = true;
    /// <summary>
    /// Must be called regularly by the owner. All packet handling and every Raise*Event happen on
    /// that caller's thread.
    /// </summary>
    public override void onFixedUpdate()
    {
        if (m_bEnableResolvePacket)
        {
            doRecv_udp();
            doRecv_Tcp();
        }
    }

    /// <summary>
    /// 處裡UDP回來的訊息
    /// </summary>
    private void doRecv_udp()
    {
        // Handles at most one datagram per call. The queue entry holds the payload at index 0 and
        // the sender IPEndPoint at index 1.
        ArrayList queue = m_udpSocket.getQueue();
        if (queue == null)
            return;

        ByteArray bt = (ByteArray)queue[0];
        if (bt == null)
            return;

        //收到訊息, 多睡眠時間 , 讓CPU負載降低
        _iRunSleep = 30;

        // The first byte is the message type. Types not listed are ignored.
        switch (bt[0])
        {
            case 8:
                #region IDK
                // Accepted only while waiting for the probe reply. Once the state changes, later
                // replies from slower dispatchers are dropped.
                if (getState() == State.CONNECT_WAIT_UDP)
                {
                    // Bytes 1–6 of the reply become `UDP_IP`, which the 112 and 113 requests later
                    // carry.
                    ByteArray tempIP = new ByteArray(bt, 1, 6);     //比原本的TCP多出6個bytes, 為了使用UDP時做緩衝作用用
                    UDP_IP = tempIP.ToArray();

                    IPEndPoint ip = (IPEndPoint)queue[1];
                    UnityEngine.Debug.Log("問回最快分流");
                    RaiseLogMsgEvent("問回最快分流:" + ip.Address + " " + (DateTime.Now - recordTime).TotalMilliseconds + "ms");

                    m_tcpSocket.closeSocket();

                    // The responder's UDP port − 1 is its TCP port, matching the + 1 used when
                    // probing.
                    CDispatcherAddr newip = new CDispatcherAddr(ip.Address.ToString(), ip.Port - 1);
                    m_tcpSocket.connect(newip);

                    // `recordTime` restarts so CONNECT_WAIT_CONNECT measures its 5 s from this new
                    // connect.
                    recordTime = DateTime.Now;
                    m_bUDPGate = true;

                    //--自動判斷TCP或UDP連線
                    if (getState() == State.CONNECT_WAIT_UDP)
                        setState(State.CONNECT_WAIT_CONNECT);
                    else
                        setState(State.RECONNECT_WAIT_CONNECT);

                    // A reply longer than 7 bytes carries a full list of 6-byte entries from index
                    // 1, and the list replaces the dispatcher list. Example: a 13-byte reply
                    // yields entries at offsets 1 and 7, the first being the `UDP_IP` bytes.
                    if (bt.Count > (6 + 1))
                    {
                        dispatcherManager.clear();
                        bt.position = 1;
                        for (int i = 1; i < bt.Count; i += 6)
                        {
                            ByteArray btIP = new ByteArray(bt, i, 6);
                            dispatcherManager.addDispatcher(btIP);
                        }
                    }
                }
                break;
                #endregion
            // Type 9 is handled in any state. It moves the TCP socket to the sender, and it enters
            // RECONNECT_WAIT_CONNECT unless the state is CONNECT_WAIT_UDP, even from ONLINE.
            case 9:
                #region IDK
                ByteArray ipBt = new ByteArray(bt, 1, 6);
                UDP_IP = ipBt.ToArray();

                IPEndPoint sender = (IPEndPoint)queue[1];
                UnityEngine.Debug.Log("UDP斷線重連:" + sender);

                m_tcpSocket.closeSocket();

                CDispatcherAddr sndIP = new CDispatcherAddr(sender.Address.ToString(), sender.Port - 1);
                m_tcpSocket.connect(sndIP);

                recordTime = DateTime.Now;
                m_bUDPGate = true;

                if (getState() == State.CONNECT_WAIT_UDP)
                    setState(State.CONNECT_WAIT_CONNECT);
                else
                    setState(State.RECONNECT_WAIT_CONNECT);
                break;
                #endregion
            // Type 40 carries data from another player, routed through `recv玩家送來_udp`.
            case 40:
                recv玩家送來_udp(bt);
                break;
            case 101:
                // Expected layout: type 101, a 2-byte service, a 4-byte group, then the 4-byte
                // serial of the peer that answered the punch.
                bt.position = 1;
                int serviceId = ByteArray.readInt(bt, 2);
                int groupId = ByteArray.readInt(bt, 4);
                int snum = ByteArray.readInt(bt, 4);

                // Services, groups and players are looked up here by their string forms. Any miss
                // ends handling silently.
                CService srv = (CService)serviceList[serviceId.ToString()];
                if (srv == null)
                    return;

                CGroup group = (CGroup)srv.c群組_編號[groupId.ToString()];
                if (group == null)
                    return;

                CFarPlayer p = (CFarPlayer)group.c玩家[snum.ToString()];
                if (p == null)
                    return;

                // From now on, `Send_遠方玩家` sends straight to the peer's own endpoint instead of
                // via its dispatcher.
                p.打洞完成 = true;
                break;
        }
    }

    /// <summary>
    /// UDP收到玩家傳來的資料
    /// </summary>
    /// <param name="bt"></param>
    private void recv玩家送來_udp(ByteArray bt)
    {
        // Expected layout: bytes 1–4 target serial, 5–6 service, 7–10 group, 11–14 sender serial,
        // 15 subtype, 16–17 packet number, payload from 18.
        bt.position = 1;
        int snum = ByteArray.readInt(bt, 4);
        int serviceId = ByteArray.readInt(bt, 2);
        int groupId = ByteArray.readInt(bt, 4);
        int 來者SerialNumber = ByteArray.readInt(bt, 4);

        // Packets addressed to another serial are dropped before any lookup.
        if (snum != m_SerialNumber)
            return;

        CService srv = (CService)serviceList[serviceId.ToString()];
        if (srv == null)
            return;

        CGroup group = (CGroup)srv.c群組_編號[groupId.ToString()];
        if (group == null)
            return;

        CFarPlayer p = (CFarPlayer)group.c玩家[來者SerialNumber.ToString()];
        if (p == null)
            return;

        switch (bt[15])
        {
            // Packet number 0 is delivered at once. Any other number is delivered only if it
            // equals `接收旗標`, which then advances and wraps from 60000 to 1.
            case 30://收到包給自己
                bt.position = 16;
                int packetNo = ByteArray.readInt(bt, 2);
                if (packetNo == 0)//不須保留紀錄,直接送給自己
                {
                    RaiseRecvHumanPackageEvent(serviceId, 來者SerialNumber, new ByteArray(bt, 18, bt.Count - 18));
                }
                else //收封包序號,若是服務器序號則繼續,否則退回錯誤
                {
                    // Delivery is decided under the lock, but the event is raised after the lock
                    // is released.
                    bool b = false;
                    lock (p.L_發送紀錄)
                    {
                        // Example: expecting 5 and receiving 5 delivers it and now expects 6.
                        // Receiving 7 instead is dropped, and at most once per 3 s a subtype 34
                        // carrying 5 is sent back to ask for a resend from 5.
                        if (p.接收旗標 == packetNo)
                        {
                            b = true;
                            p.接收旗標++;
                            if (p.接收旗標 > 60000)
                                p.接收旗標 = 1;
                        }
                        else if ((DateTime.Now - p.告知時間).TotalSeconds > 3)
                        {
                            p.告知時間 = DateTime.Now;
                            ByteArray byt = new ByteArray();
                            byt.writeByte(40);
                            byt.writeBytes(p.總編號bt);
                            byt.writeBytes(srv.serviceIDBytes);
                            byt.writeBytes(group.編號bt);
                            byt.writeBytes(SerialNumber_bt);
                            byt.writeByte(34);
                            byt.writeBytes(ByteArray.writeInt(p.接收旗標, 2));
                            Send_遠方玩家(byt, p);
                        }
                    }
                    if (b)
                        RaiseRecvHumanPackageEvent(serviceId, 來者SerialNumber, new ByteArray(bt, 18, bt.Count - 18));
                }
                break;
            // A resend request. It scans the send record from the newest entry for the requested
            // number, then resends that packet and every later one in order.
            case 34:
                bt.position = 16;
                int num = ByteArray.readInt(bt, 2);
                lock (p.L_發送紀錄)
                {
                    for (int i = p.c發送紀錄.Count - 1; i >= 0; i--)
                    {
                        CPacket pack = p.c發送紀錄[i] as CPacket;
                        if (pack.packetNo == num)
                        {
                            for (int j = i; j < p.c發送紀錄.Count; j++)
                            {
                                pack = p.c發送紀錄[j] as CPacket;
                                Send_遠方玩家(pack.buffer, p);
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// TCP處理Server傳來的封包
    /// </summary>
    private void doRecv_Tcp()
    {
        // Unlike UDP, this drains every queued TCP packet on each call.
        while (true)
        {
            ByteArray bt = m_tcpSocket.getQueue();
            if (bt == null)
                break;

            handPacket(bt);
        }
    }

    /// <summary>
    /// 處理封包
    /// </summary>
    /// <param name="bt"></param>
    void handPacket(ByteArray bt)
    {
        if (bt == null)
            return;

        // Heartbeat replies (0xff) leave the worker sleep growing. Every other packet resets it to
        // 30 ms.
        if (bt[0] != 0xff)
            _iRunSleep = 30;

        switch (bt[0])
        {
            // Replaces the dispatcher list with the 6-byte entries starting at index 1.
            case 8: //服务器传回的最快IP
                dispatcherManager.clear();
                bt.position = 1;
                for (int i = 1; i < bt.Count; i += 6)
                {
                    ByteArray btIP = new ByteArray(bt, i, 6);
                    dispatcherManager.addDispatcher(btIP);
                }
                break;
            // `check` 0 bypasses sequencing. Otherwise it must equal `recvNum`, which then
            // advances as (recvNum % 60000) + 1. Example: 5 becomes 6 and 60000 wraps to 1. A
            // mismatch is only logged and the data is dropped.
            case 30: //TCP完整封包 = 服務編號2+序號2+數值結果n
                bt.position = 1;
                int serviceId = ByteArray.readInt(bt, 2);
                int check = ByteArray.readInt(bt, 2);

                ByteArray data = new ByteArray(bt, 5, bt.Count - 5);

                lock (L_ServiceingList)
                {
                    if (serviceList.Contains(serviceId))
                    {
                        CService service = (CService)serviceList[serviceId];

                        if (check == 0)     //無進行流水號處理
                        {
                            RaiseRecvEvent(serviceId, data);
                        }
                        else if (service.recvNum == check)   // 處理流水號 接收號碼與驗證碼相同
                        {
                            service.recvNum = (service.recvNum % 60000) + 1;

                            //底層命令
                            if (data[0] == 0xff)
                            {
                                recvTcp_底層命令(service, new ByteArray(data, 1, data.Count - 1));
                            }
                            else
                            {
                                RaiseRecvEvent(serviceId, data);
                            }
                        }
                        else
                        {
                            RaiseLogMsgEvent("封包編號錯誤!");
                        }
                    }
                }
                break;
            // Layout: a 2-byte service number followed by an error string. The service is removed
            // and the failure is reported only if it was still joined.
            case 31:    //加入服務失敗
                bt.position = 1;
                int fServiceId = ByteArray.readInt(bt, 2);
                string fErrMsg = ByteArray.readString(bt);
                RaiseLogMsgEvent("加入服務失敗" + fServiceId);
                if (serviceList.Contains(fServiceId))
                {
                    serviceList.Remove(fServiceId);
                    RaiseDisconnectServiceEvent(fServiceId, fErrMsg);
                }
                break;

            // The service number is at bytes 1–2. It is removed and reported only if present.
            case 33:    //踢出服務
                bt.position = 1;
                int tServiceId = ByteArray.readInt(bt, 2);
                RaiseLogMsgEvent("被踢出服務" + tServiceId);
                if (serviceList.Contains(tServiceId))
                {
                    serviceList.Remove(tServiceId);
                    RaiseDisconnectServiceEvent(tServiceId, "被服務踢出" + tServiceId);
                }
                break;

            // Accepted only during the resume wait. Everything the service sent after
            // `lastPacketId` is resent. Example: three joined services mean three 31 messages
            // after 113, and ONLINE is reached on the third 34.
            case 34:    //重連後,重新遞補每一個服務 41遞補到一半 收到34再繼續
                if (getState() == State.RECONNECT_WAIT_SUCCESS)
                {
                    bt.position = 1;
                    int cServiceId = ByteArray.readInt(bt, 2);   //服务编号
                    int lastPacketId = ByteArray.readInt(bt, 2); //最后封包序号


                    //找到對應的服務
                    CService reconService = (CService)serviceList[cServiceId];
                    if (reconService != null)
                    {
                        //Resending
                        ArrayList histories = reconService.getSendHistory(lastPacketId);
                        foreach (CPacket history in histories)
                        {
                            m_tcpSocket.send(history.buffer);
                        }
                    }
                    // `RaiseFinishReconnectEvent` fires for each 34 reply, not only when the last
                    // service completes.
                    RaiseFinishReconnectEvent();

                    connectError = 0;       //重連34, 調整為0

                    RaiseLogMsgEvent("收到34,服務" + cServiceId);
                    ++m_i重連接收數;
                    if (m_i重連接收數 == m_i總重連服務數)
                    {
                        m_i重連接收數 = 0;
                        m_i總重連服務數 = 0;
                        RaiseLogMsgEvent("完成全部重連");
                        setState(State.ONLINE);
                    }
                }
                break;

            case 35://遺棄請求
                RaiseExitGameEvent(0, "Server中斷服務");
                break;

            // Reads bytes 1–4 as the serial bytes and 5–8 as the random bytes. The position is
            // then reset to 1 so the same 4 serial bytes are also read as the int
            // `m_SerialNumber`.
            case 112:   //dns推播
                if (getState() == State.CONNECT_WAIT_SUCCESS)
                {
                    //取得SerialNumber   和WebServer相同的亂碼
                    bt.position = 1;
                    for (int i = 0; i < 4; i++)
                        SerialNumber_bt[i] = bt.readUnsignedByte();
                    for (int i = 0; i < 4; i++)
                        serverRandom_bt[i] = bt.readUnsignedByte();

                    bt.position = 1;
                    m_SerialNumber = ByteArray.readInt(bt, 4);

                    if (NEED_UPDATE_SERVER)
                    {
                        ByteArray bte = new ByteArray();
                        bte.writeByte(8);   //UDP最快分流
                        m_tcpSocket.send(bte);
                    }

                    // `connect` cleared `serviceList`, so this always adds the main service and
                    // sends a fresh 31 join.
                    joinService(m_iMainServiceNo);

                    // `m_ConnectFirstData` goes out through `mainSend` right after the join, while
                    // the state is still CONNECT_WAIT_SUCCESS, which `send` allows.
                    handConnectSuccess();       //welcome

                    recordTime = DateTime.Now;
                    connectError = 0;
                    RaiseLogMsgEvent("收到112,發送加入主服");

                    setState(State.ONLINE);
                }
                break;

            case 113:   //收到8+6 , dns推播
                // Only the reply to our own 113 is honoured. Both counters restart so stale 34
                // counts cannot finish this resume early.
                if (getState() == State.RECONNECT_WAIT_SUCCESS)
                {
                    lock (L_ServiceingList)
                    {
                        m_i重連接收數 = 0;
                        m_i總重連服務數 = 0;

                        foreach (DictionaryEntry s in serviceList)
                        {
                            CService service = (CService)s.Value;

                            // Resume message: byte 31, the service ID bytes, the current `recvNum`
                            // as 2 bytes and the lifetime in seconds. The server answers with a 34
                            // per service.
                            ByteArray bte = new ByteArray();
                            bte.writeByte(31);
                            bte.writeBytes(service.serviceIDBytes);
                            bte.writeBytes(ByteArray.writeInt(service.recvNum, 2));
                            bte.writeBytes(ByteArray.writeInt(lifeCycle / 1000, 2));
                            m_tcpSocket.send(bte);

                            ++m_i總重連服務數;
                        }
                        RaiseLogMsgEvent("收到113,發送31,重連服務數:" + m_i總重連服務數);
                    }
                }
                break;

            case 202:       //流量站關閉熱備增加
                // Types 202 and 203 each carry one 6-byte dispatcher entry at offset 1, added or
                // removed.
                bt = new ByteArray(bt, 1, 6);
                dispatcherManager.addDispatcher(bt);
                break;
            case 203:       //流量站開啟熱備刪除
                bt = new ByteArray(bt, 1, 6);
                dispatcherManager.removeDispatcher(bt);
                break;
            case 255:
                break;
        }
    }

    /// <summary>
    /// Tcp 處理底層命令
    /// </summary>
    /// <param name="bt"></param>
    void recvTcp_底層命令(CService service, ByteArray bt)
    {
        // Called only for sequenced type 30 data whose first byte is 0xff, with that byte already
        // removed. Each case changes the groups and players of the given service.
        UnityEngine.Debug.Log("收到底層命令" + bt[0]);
        RaiseLogMsgEvent("收到底層命令" + bt[0]);
        switch (bt[0])
        {
            case 51:    //途中更新(更新群組所有玩家)
                // Layout: player count at 2–3, 16-byte player records from offset 4, group id at
                // `playerCount`*16, name from `playerCount`*16 + 8. Example: a count of 3 reads
                // the group id at 48 and the name from 56. Records are read for i below
                // `playerCount` − 1.
                bt.position = 2;
                int playerCount = ByteArray.readInt(bt, 2);
                bt.position = playerCount * 16;
                int groupId = ByteArray.readInt(bt, 4);
                CGroup newGroup = (CGroup)service.c群組_編號[groupId.ToString()];
                if (newGroup == null)
                {
                    // An unknown group is built from the message. A known one keeps its stored
                    // name and gets only its players refreshed.
                    newGroup = new CGroup();
                    ByteArray byt = ByteArray.writeInt(groupId, 4);
                    newGroup.編號bt = byt.ToArray();
                    newGroup.編號 = groupId;
                    bt.position = playerCount * 16 + 8;
                    newGroup.名稱 = ByteArray.readString(bt, bt.Count - (playerCount * 16 + 8));
                }
                lock (newGroup.L_Sync)
                {
                    for (int i = 0; i < playerCount - 1; i++)
                    {
                        CFarPlayer player = null;
                        ByteArray data = new ByteArray(bt, i * 16 + 4, 16);
                        int snum = ByteArray.readInt(data, 4);
                        // The local player is never added to its own group.
                        if (snum != m_SerialNumber)
                        {
                            if (newGroup.c玩家.Contains(snum.ToString()))    //當玩家存在列表裏
                            {
                                player = (CFarPlayer)newGroup.c玩家[snum.ToString()];
                                data.position = 0;
                                player.重連完成(data);
                            }
                            else
                            {
                                data.position = 0;
                                player = new CFarPlayer(data);
                                newGroup.c玩家.Add(player.總編號.ToString(), player);
                            }
                        }
                    }
                }
                // Removing before adding replaces any entry with the same id or name, so a
                // repeated 51 does not collide.
                lock (service.L_群組Sync)
                {
                    service.c群組_編號.Remove(newGroup.編號.ToString());
                    service.c群組_編號.Add(newGroup.編號.ToString(), newGroup);
                    service.c群組_名稱.Remove(newGroup.名稱);
                    service.c群組_名稱.Add(newGroup.名稱, newGroup);
                }
                break;
            case 52:    //新的玩家加入
                // Layout: group at 1–4, player id at 5–8. The 16-byte player record starts at 5,
                // so it begins with that id.
                bt.position = 1;
                int gpId = ByteArray.readInt(bt, 4);
                int id = ByteArray.readInt(bt, 4);
                // Own joins are ignored, as is any message for an unknown group.
                if (id == m_SerialNumber)//本地玩家
                    return;
                CGroup group = (CGroup)service.c群組_編號[gpId.ToString()];
                if (group == null)
                    return;
                CFarPlayer player2 = null;
                lock (group.L_Sync)
                {
                    if (group.c玩家.Contains(id.ToString()))    //當玩家存在列表裏
                    {
                        player2 = (CFarPlayer)group.c玩家[id.ToString()];
                        player2.重連完成(new ByteArray(bt, 5, 16));
                    }
                    else
                    {
                        player2 = new CFarPlayer(new ByteArray(bt, 5, 16));
                        group.c玩家.Add(player2.總編號.ToString(), player2);
                    }
                }
                break;
            case 53:    //玩家離開群組
                bt.position = 1;
                int groupId1 = ByteArray.readInt(bt, 4);
                CGroup leaveGroup = (CGroup)service.c群組_編號[groupId1.ToString()];
                if (leaveGroup == null)
                    return;
                // The member id follows the group id at bytes 5–8. Unknown groups or members are
                // ignored.
                int memberId = ByteArray.readInt(bt, 4);
                lock (leaveGroup.L_Sync)
                {
                    if (leaveGroup.c玩家.Contains(memberId.ToString()))
                    {
                        leaveGroup.c玩家.Remove(memberId.ToString());
                    }
                }
                break;
            case 54:    //群組關閉
                bt.position = 1;
                int groupId2 = ByteArray.readInt(bt, 4);
                CGroup delGroup = (CGroup)service.c群組_編號[groupId2.ToString()];
                if (delGroup == null)
                    return;
                // The group is removed from both the id and the name maps. Its players go with it,
                // so `connectFarPlayer` stops contacting them.
                lock (delGroup.L_Sync)
                {
                    service.c群組_編號.Remove(delGroup.編號.ToString());
                    service.c群組_名稱.Remove(delGroup.名稱);
                }
                break;
        }
    }

    /// <summary>
    /// 加入服務
    /// </summary>
    /// <param name="serviceId">服務編號</param>
    public override void joinService(int serviceId)
    {
        // Joining twice is a no-op. Only the first join sends the 31 request with flow number 0
        // and the lifetime in seconds.
        lock (L_ServiceingList)
        {
            if (!serviceList.Contains(serviceId))
            {
                CService service = new CService(serviceId);
                serviceList.Add(serviceId, service);

                ByteArray bt = new ByteArray();
                bt.writeByte(31);   //csJoinService
                bt.writeBytes(service.serviceIDBytes);
                bt.writeBytes(ByteArray.writeInt(0, 2));               //flow number 0	 流水號 1-60000
                bt.writeBytes(ByteArray.writeInt(lifeCycle / 1000, 2));
                m_tcpSocket.send(bt);
                RaiseLogMsgEvent("送加入服務[" + service.serviceID + "]");
            }
        }
    }

    /// <summary>
    /// 退出服務
    /// </summary>
    /// <param name="serviceId">服務編號</param>
    public override void exitService(int serviceId)
    {
        // The service is removed locally before the 32 request is sent, so its TCP data is ignored
        // from then on.
        lock (L_ServiceingList)
        {
            if (serviceList.Contains(serviceId))
            {
                CService service = (CService)serviceList[serviceId];

                serviceList.Remove(serviceId);
                ByteArray bt = new ByteArray();

                bt.writeByte(32);   //csExitService
                bt.writeBytes(service.serviceIDBytes);
                m_tcpSocket.send(bt);
                RaiseLogMsgEvent("送離開服務[" + service.serviceID + "]");
            }
        }
    }

    /// <summary>
    /// 送出封包給服務
    /// </summary>
    /// <param name="serviceId">服務編號</param>
    /// <param name="data">封包內容</param>
    public override void send(int serviceId, ByteArray data)
    {
        // Data for a service that is not joined is dropped with only a debug log.
        if (!serviceList.Contains(serviceId))
        {
            UnityEngine.Debug.Log("serviceList沒有此Service");
            return;
        }

        CService service = (CService)serviceList[serviceId];
        UnityEngine.Debug.Log("----addPacket");
        // The data is wrapped by `addPacket` for every call, even in states where nothing is
        // written below.
        ByteArray newBt = service.addPacket(data);
        // In the RECONNECT_*, OFFLINE and UDP probe states, the wrapped packet is not written to
        // the socket here.
        switch (getState())
        {
            case State.CONNECT_START:
            case State.CONNECT_WAIT_CONNECT:
            case State.CONNECT_CONNECT_SUCCESS:
            case State.CONNECT_WAIT_SUCCESS:
            case State.ONLINE:
                m_tcpSocket.send(newBt);
                break;
        }
    }

    /// <summary>
    /// 發送封包給大廳服務
    /// </summary>
    /// <param name="data"></param>
    public override void mainSend(ByteArray data)
    {
        send(m_iMainServiceNo, data);
    }

    public void Send_群組(int serviceId, string 群組名稱, ByteArray data, bool 是否保證送達)
    {
        // Unknown services or group names are ignored. Every player in the group gets its own
        // copy.
        if (!serviceList.Contains(serviceId))
            return;

        CService service = (CService)serviceList[serviceId];
        if (!service.c群組_名稱.Contains(群組名稱))
            return;

        CGroup group = (CGroup)service.c群組_名稱[群組名稱];

        CFarPlayer farPlayer = null;
        foreach (DictionaryEntry d in group.c玩家)
        {
            farPlayer = (CFarPlayer)d.Value;
            CPacket p = new CPacket();
            // Reliable sends take the player's `發送旗標` (wrapping from 60000 to 1) and are recorded
            // so a subtype 34 request can resend them. Unreliable sends use number 0, which the
            // receiver delivers without ordering.
            if (是否保證送達)
            {
                lock (farPlayer.L_發送紀錄)
                {
                    p.packetNo = farPlayer.發送旗標;
                    ByteArray byt = new ByteArray();
                    byt.writeByte(40);
                    byt.writeBytes(farPlayer.總編號bt);
                    byt.writeBytes(service.serviceIDBytes);
                    byt.writeBytes(group.編號bt);
                    byt.writeByte(30);
                    byt.writeBytes(ByteArray.writeInt(p.packetNo, 2));
                    byt.writeBytes(data);

                    p.buffer = byt;

                    farPlayer.c發送紀錄.Add(p);
                    farPlayer.發送旗標++;
                    if (farPlayer.發送旗標 > 60000)
                        farPlayer.發送旗標 = 1;

                    DateTime cur = DateTime.Now;
                    // Prunes from the oldest end any record older than `lifeCycle` + 20 ms,
                    // stopping at the first younger one.
                    while (farPlayer.c發送紀錄.Count > 0)
                    {
                        TimeSpan diff = cur - ((CPacket)farPlayer.c發送紀錄[0]).sendTime;
                        if (diff.TotalMilliseconds > lifeCycle + 20)
                        {
                            farPlayer.c發送紀錄.RemoveAt(0);
                        }
                        else
                            break;
                    }
                }
            }
            else    //不須保證送達
            {
                ByteArray d2 = new ByteArray();
                d2.writeByte(40);
                d2.writeBytes(farPlayer.總編號bt);
                d2.writeBytes(service.serviceIDBytes);
                d2.writeBytes(group.編號bt);
                d2.writeByte(30);
                d2.writeBytes(ByteArray.writeInt(0, 2));
                d2.writeBytes(data);

                p.buffer = d2;
            }
            Send_遠方玩家(p.buffer, farPlayer);
        }
    }

    private void Send_遠方玩家(ByteArray Buffer, CFarPlayer 遠方)
    {
        // On the UDP path, a punched peer is sent to directly, and an unpunched one through its
        // dispatcher's UDP endpoint.
        if (m_bUDPGate)
        {
            if (遠方.打洞完成)
            {
                UDP_Send(Buffer, 遠方.IP);
                UnityEngine.Debug.Log("Send_遠方玩家" + 遠方.IP);
            }
            else
            {
                UDP_Send(Buffer, 遠方.分流udpIP);
                UnityEngine.Debug.Log("Send_遠方玩家" + 遠方.分流udpIP);
            }
        }
        else
        {
            // On the TCP path, a player without a socket yet is skipped silently.
            if (遠方.Tcp != null)
                遠方.Tcp.send(Buffer);
        }
    }


    public void UDP_Send(ByteArray bt, String ip, int port)
    {
        // `IPAddress.Parse` throws FormatException for a string that is not an IP address.
        IPEndPoint ipPoint = new IPEndPoint(IPAddress.Parse(ip), port);
        UDP_Send(bt, ipPoint);
    }

    public void UDP_Send(ByteArray bt, IPEndPoint ip)
    {
        m_udpSocket.send(bt, ip);
    }

    private void TCP_Send(ByteArray bt, CSocket socket)
    {
        if (bt == null)
            return;
        // A null socket falls back to the main TCP connection.
        if (socket == null)
            socket = m_tcpSocket;
        socket.send(bt);
    }

    /// <summary>
    /// 連線成功後送出第一包
    /// </summary>
    void handConnectSuccess()
    {
        // With no first data set, nothing is sent and the case is only logged.
        if (m_ConnectFirstData != null)
            mainSend(m_ConnectFirstData);
        else
        {
            UnityEngine.Debug.Log("空的第一包");
            RaiseLogMsgEvent("空的第一包");
        }
    }

    /// <summary>
    /// 玩家帳號密碼編碼
    /// </summary>
    /// <param name="strValue">字串</param>
    /// <returns></returns>
    public ByteArray encrypt(string strValue)
    {
        // Produces 25 random header bytes, then three bytes per UTF-16 byte. The first of the
        // three is the byte plus an offset (header byte 7, 12 or 20, each mod 100, chosen by index
        // % 3), mod 256. The other two are random. Example: "A" gives 2 data bytes and 31 bytes in
        // all.
        byte[] arrDate = Encoding.Unicode.GetBytes(strValue);
        ByteArray buffer = new ByteArray();
        byte[] enstr = new byte[arrDate.Length * 3];

        for (int r = 0; r <= 24; r++)
        {
            uint num = (uint)(Math.Floor(new System.Random().NextDouble() * 10000000 * 10) % 256);
            buffer.Add((byte)num);
        }

        // The offsets are 0–99. Example: with a1 = 30, the byte 0x41 (65) is stored as 95.
        uint a1 = (uint)(buffer[7] % 100);
        uint a2 = (uint)(buffer[12] % 100);
        uint a3 = (uint)(buffer[20] % 100);
        uint arr = 0;
        for (int index = 0; index < arrDate.Length; index++)
        {
            switch (index % 3)
            {
                case 0:
                    arr = (uint)(arrDate[index] + a1);
                    break;
                case 1:
                    arr = (uint)(arrDate[index] + a2);
                    break;
                case 2:
                    arr = (uint)(arrDate[index] + a3);
                    break;
            }
            enstr[index * 3] = (byte)(arr % 256);
            enstr[index * 3 + 1] = (byte)(Math.Floor(new System.Random().NextDouble() * 10000000 * 10) % 256);
            enstr[index * 3 + 2] = (byte)(Math.Floor(new System.Random().NextDouble() * 10000000 * 10) % 256);
        }
        buffer.writeBytes(enstr);
        return buffer;
    }

    /// <summary>
    /// 玩家帳號密碼解碼
    /// </summary>
    /// <param name="bt"></param>
    /// <returns></returns>
    public string decrypt(ByteArray bt)
    {
        bt.position = 0;
        // 28 bytes is the 25-byte header plus one triple. Anything shorter decodes to an empty
        // string.
        if (bt.Count < 28)
        {
            return string.Empty;
        }
        int a1 = bt[7] % 100;
        int a2 = bt[12] % 100;
        int a3 = bt[20] % 100;
        // Each triple contributes one byte, so 31 bytes give (31 − 25) / 3 = 2 bytes.
        int arrLength = (bt.Count - 25) / 3;
        byte[] arr = new byte[arrLength];

        for (int r = 0; r < arrLength; r++)
        {
            // Adding 256 before subtracting keeps w positive. Example: 95 + 256 − 30 = 321, and
            // 321 % 256 = 65.
            int w = bt[25 + r * 3] + 256;
            switch (r % 3)
            {
                case 0:
                    w -= a1;
                    break;
                case 1:
                    w -= a2;
                    break;
                case 2:
                    w -= a3;
                    break;
            }
            arr[r] = (byte)(w % 256);
        }
        string result = Encoding.Unicode.GetString(arr);
        return result;
    }
}
