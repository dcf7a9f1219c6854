/*
 * Abstract base for platform connection managers. It declares the connect, service and send calls
 * that a subclass implements, and the events that subclasses raise from their polling. Each
 * protected Raise method invokes its event only when a handler is attached, so a subclass can
 * raise events whether or not anyone has subscribed.
 */
using System;


public abstract class IConnectManager
{
    
    public delegate void FUNDEF_OutputMsg(string msg);
    public event FUNDEF_OutputMsg m_funLog = null;
    public event FUNDEF_OutputMsg m_funErrorMsg = null;

    public delegate void FUNDEF_DisconnectService(Int32 SeviceID, string msg);
    public event FUNDEF_DisconnectService m_funDisService = null;

    public delegate void FUNDEF_Recv(Int32 SeviceID, ByteArray bt);
    public event FUNDEF_Recv m_funRev = null;
    public delegate void FUNDEF_RecvHumanPackage( Int32 服務代碼, Int32 玩家總編號, ByteArray bt );
    public event FUNDEF_RecvHumanPackage m_funRevHumPg = null;

    public delegate void FUNDEF_FinishReconnect();
    public event FUNDEF_FinishReconnect m_funFinishRecnt = null;

    public delegate void FUNDEF_ExitGame( byte kind, string msg );
    public event FUNDEF_ExitGame m_funExitGame = null;

    // 事件觸發功能
    protected void RaiseLogMsgEvent(String msg)
    {
        // Invoking an event with no handlers would throw NullReferenceException, which is why
        // every Raise method checks first.
        if (m_funLog != null)
            m_funLog(msg);
    }

    protected void RaiseErrorMsgEvent(String msg)
    {
        if (m_funErrorMsg != null)
            m_funErrorMsg(msg);
    }

    protected void RaiseDisconnectServiceEvent(Int32 ServiceID, string msg)
    {
        if (m_funDisService != null)
            m_funDisService(ServiceID, msg);
    }

    protected void RaiseRecvEvent(Int32 ServiceID, ByteArray bt)
    {
        if (m_funRev != null)
            m_funRev(ServiceID, bt);
    }

    protected void RaiseRecvHumanPackageEvent( Int32 服務代碼, Int32 玩家總編號, ByteArray bt )
    {
        if( m_funRevHumPg != null )
            m_funRevHumPg( 服務代碼, 玩家總編號, bt );
    }

    protected void RaiseFinishReconnectEvent()
    {
        if( m_funFinishRecnt != null )
            m_funFinishRecnt();
    }

    protected void RaiseExitGameEvent( byte kind, string msg )
    {
        if( m_funExitGame != null )
            m_funExitGame( kind, msg );
    }

    // ----------------------------------------------
    // 網路連線相關
    public abstract void connect( int iMainServiceNo );     // 連線到中央Server
    /// <summary>
    /// Polling hook. The Android subclass reads events and packets here, so it has to be called
    /// regularly after connect.
    /// </summary>
    public abstract void onFixedUpdate();
    /// <summary>
    /// The Android subclass disconnects here and then drops its JNI references.
    /// </summary>
    public abstract void release();

    public abstract void disConnect( String msg );          // 關閉網路
    public abstract bool isConnected();                     // 目前是否連線中
    public abstract void joinService( int serviceId );      // 加入網路服務，通常是加入到特定的Room
    public abstract void exitService( int serviceId );      // 結束特定服務
    public abstract void send( int serviceId, ByteArray data);    // 傳送資料到Server
    public abstract void mainSend( ByteArray data );
    /// <summary>
    /// When false, the Android subclass stops fetching packets in onFixedUpdate but keeps handling
    /// events.
    /// </summary>
    public abstract void EnableResolvePacket( bool bEnable );
    // ----------------------------------------------
}
