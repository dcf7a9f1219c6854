/*
 * Drives a Java networking object from Unity through raw JNI calls. The constructor resolves the
 * Java class and method IDs once. connect builds the Java object for a main service number, keeps
 * it as a global reference in m_pNetworkAPI and starts the connection. onFixedUpdate is then
 * called repeatedly; each call polls one event string and at most one packet and turns them into
 * the base class's events. The send, join and exit calls forward to Java, and each returns early
 * while m_pNetworkAPI is zero, which is the state before connect and after disConnect or release.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class ConnectManagerAndroid : IConnectManager
{
    const String EVENT_ADD_SERVICE_ERROR = "101";
    const String EVENT_RECONNECT_SUCCEED = "102";
    const String EVENT_CENTRAL_SERVER_KICK = "103";

    int zz, iCnt;
    System.IntPtr m_pClassID = System.IntPtr.Zero;
    System.IntPtr m_pFuncConstructor = System.IntPtr.Zero;
    System.IntPtr m_pFuncSetServerIP = System.IntPtr.Zero;
    System.IntPtr m_pFuncConnect = System.IntPtr.Zero;
    System.IntPtr m_pFuncDisconnect = System.IntPtr.Zero;
    System.IntPtr m_pFuncIsConnect = System.IntPtr.Zero;
    System.IntPtr m_pFuncGetEvent = System.IntPtr.Zero;
    System.IntPtr m_pFuncGetLastPacketServiceNo = System.IntPtr.Zero;
    System.IntPtr m_pFuncReceivePacket = System.IntPtr.Zero;
    System.IntPtr m_pFuncJoinService = System.IntPtr.Zero;
    System.IntPtr m_pFuncExitService = System.IntPtr.Zero;
    System.IntPtr m_pFuncSend = System.IntPtr.Zero;
    /// <summary>
    /// A method ID for MainSend, despite the m_p prefix that the object-reference fields use.
    /// </summary>
    System.IntPtr m_pMainSend = System.IntPtr.Zero;
    System.IntPtr m_pFuncGetMainServiceInterface = System.IntPtr.Zero;
    System.IntPtr m_pFuncGetMainServiceState = System.IntPtr.Zero;
    /// <summary>
    /// Global reference cached by GetMainServiceInterface and deleted together with the network
    /// object.
    /// </summary>
    System.IntPtr m_pMainServiceInterface = System.IntPtr.Zero;

    System.IntPtr m_pFuncGetNetwork = System.IntPtr.Zero;
    /// <summary>
    /// Global reference to the Java network object. Zero means no connection object, and each
    /// public call checks it first.
    /// </summary>
    System.IntPtr m_pNetworkAPI = System.IntPtr.Zero;
    int m_iMainServiceNo = -1;
    /// <summary>
    /// Argument arrays shared by all calls. Each call fills the slots it needs just before invoking
    /// Java, so the fill and the call must stay together.
    /// </summary>
    jvalue[] m_arkOneArg = new jvalue[1];
    jvalue[] m_arkTwoArg = new jvalue[2];
    jvalue[] m_arkEmptyArg = new jvalue[]{};

    string m_sDevelopServerIP = String.Empty;
    bool m_bUseDevelopmentIP = false;
    int m_iDevelopPort = 0;
    /// <summary>
    /// When false, onFixedUpdate still handles events but stops fetching packets.
    /// </summary>
    bool m_bEnableResolvePacket = true;


	// ---
	public ConnectManagerAndroid()
	{
        Debug.Log( "Init ConnectManager------------------" );
        // The current thread must be attached to the Java VM before FindClass and GetMethodID can
        // be used from it.
        AndroidJNI.AttachCurrentThread();
        m_pClassID = AndroidJNI.FindClass( "molonetwork/unity/NetworkAPI" );
        // Signatures use JNI notation: (I)V takes an int and returns void, ()Z returns a boolean
        // and [B is a byte array. Each must match the Java method exactly or the lookup fails.
        m_pFuncConstructor = AndroidJNI.GetMethodID(m_pClassID, "<init>", "(I)V");
        m_pFuncSetServerIP = AndroidJNI.GetMethodID(m_pClassID, "SetServerIP_DevelopVersion", "(Ljava/lang/String;I)V");
        m_pFuncConnect = AndroidJNI.GetMethodID(m_pClassID, "Connect", "()V");
        m_pFuncDisconnect = AndroidJNI.GetMethodID(m_pClassID, "Disconnect", "()V");
        m_pFuncIsConnect = AndroidJNI.GetMethodID(m_pClassID, "IsConnected", "()Z");
        m_pFuncGetEvent = AndroidJNI.GetMethodID(m_pClassID, "GetEvent", "()Ljava/lang/String;");
        m_pFuncGetLastPacketServiceNo = AndroidJNI.GetMethodID(m_pClassID, "GetLastPacketServiceNo", "()I");
        m_pFuncReceivePacket = AndroidJNI.GetMethodID(m_pClassID, "ReceivePacket", "()[B");
        m_pFuncJoinService = AndroidJNI.GetMethodID(m_pClassID, "JoinService", "(I)V");
        m_pFuncExitService = AndroidJNI.GetMethodID(m_pClassID, "ExitService", "(I)V");
        m_pFuncSend = AndroidJNI.GetMethodID(m_pClassID, "Send", "(I[B)V");
        m_pFuncGetMainServiceState = AndroidJNI.GetMethodID(m_pClassID, "GetMainServiceState", "()I");
        m_pFuncGetMainServiceInterface = AndroidJNI.GetMethodID(m_pClassID, "GetMainServiceInterface", "()Lmolonetwork/api/INetService;");
        m_pFuncGetNetwork = AndroidJNI.GetMethodID(m_pClassID, "GetNetwork", "()Lmolonetwork/api/INetwork;");
        m_pMainSend = AndroidJNI.GetMethodID(m_pClassID, "MainSend", "([B)V");
    }

    /// <summary>
    /// Takes effect only if called before connect, which reads these fields when it builds the Java
    /// object.
    /// </summary>
    public void SetDevelopmentIP( String szIP, int iPort )
    {
        m_sDevelopServerIP = szIP;
        m_iDevelopPort = iPort;
        m_bUseDevelopmentIP = true;
    }

	// ---
	public override void connect( int iMainServiceNo )
    {
        m_iMainServiceNo = iMainServiceNo;

        // The Java constructor takes the main service number as its single int argument.
        m_arkOneArg[0].i = m_iMainServiceNo;

		IntPtr NetworkId = AndroidJNI.NewObject( m_pClassID, m_pFuncConstructor, m_arkOneArg );
        // Promoted to a global reference so that it stays valid for the later per-frame calls.
        m_pNetworkAPI = AndroidJNI.NewGlobalRef( NetworkId );

        if( m_bUseDevelopmentIP )
        {
            Debug.Log( "Force Server IP: " + m_sDevelopServerIP + " Prot:" + m_iDevelopPort );
            // The argument order matches (Ljava/lang/String;I)V: address first, then port. The
            // Java string is a local reference and is deleted right after the call.
            IntPtr ptrMethodValue = AndroidJNI.NewStringUTF( m_sDevelopServerIP );
            m_arkTwoArg[0].l = ptrMethodValue;
            m_arkTwoArg[1].i = m_iDevelopPort;

            AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncSetServerIP, m_arkTwoArg );
            AndroidJNI.DeleteLocalRef( ptrMethodValue );
        }

        Debug.Log( "Call Connect!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!1" );
        // Runs the Java Connect on the calling thread; the log lines around it show whether the
        // call returned.
        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncConnect, m_arkEmptyArg );
        Debug.Log( "Call Connect Finished !!!!!!!!!!!!!!!!!!!!!!!!!1" );
    }

    public override void EnableResolvePacket( bool bEnable )
    {
        m_bEnableResolvePacket = bEnable;
    }


	// ---
	public override void onFixedUpdate()
    {
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return;
        }

		// An empty string means no event is pending.
		String szEvent = AndroidJNI.CallStringMethod( m_pNetworkAPI, m_pFuncGetEvent, m_arkEmptyArg );
        if( szEvent.Length > 0 )
        {
            // The checks run in this order, and the first constant found anywhere in the string
            // wins. A service error is split on '_', with the service number expected in the
            // second field and the message in the third; Convert.ToInt32 throws if that field is
            // not numeric.
            if( szEvent.Contains( EVENT_ADD_SERVICE_ERROR ) )
            {
                Debug.Log( "收到服務斷線訊息:" + szEvent );
                String[] arkEvent = szEvent.Split( '_' );
                RaiseDisconnectServiceEvent( Convert.ToInt32( arkEvent[1] ), arkEvent[2] );
            }
            else if( szEvent.Contains( EVENT_RECONNECT_SUCCEED ) )
            {
                Debug.Log( "收到斷線重連訊息: " + szEvent );
                RaiseFinishReconnectEvent();
            }
            else if( szEvent.Contains( EVENT_CENTRAL_SERVER_KICK ) )
            {
                Debug.Log( "收到Serveer中斷服務訊息: " + szEvent );
                // A server kick is reported as exit kind 0 with a fixed message.
                RaiseExitGameEvent( 0, "Server中斷服務" );
            }
        }

        // The events above are handled even when packet resolving is off.
        if (m_bEnableResolvePacket == false)
        {
            return;
        }
        // Fetches at most one packet per call; a zero reference means none was returned.
        IntPtr ptrRecvBytes = AndroidJNI.CallObjectMethod( m_pNetworkAPI, m_pFuncReceivePacket, m_arkEmptyArg );
        if( !ptrRecvBytes.Equals( IntPtr.Zero ) )
        {
            Byte[] recvBytes = AndroidJNI.FromByteArray( ptrRecvBytes );
            if( recvBytes != null )
            {
                // The service number is queried after the fetch and passed along with the bytes to
                // the receive event.
                Int32 joinServiceNo = AndroidJNI.CallIntMethod( m_pNetworkAPI, m_pFuncGetLastPacketServiceNo, m_arkEmptyArg );
                RaiseRecvEvent( joinServiceNo, new ByteArray( recvBytes ) );
            }
            // The Java byte array is a local reference. Deleting it on each call stops references
            // from piling up across repeated polling on this attached thread.
            AndroidJNI.DeleteLocalRef( ptrRecvBytes );
        }
    }

    public override void release()
    {
        // disConnect deletes and zeroes the network object and the cached interface, so the checks
        // below guard against deleting them twice.
        disConnect( "called by release" );

        // 釋放變數
        if( !m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            AndroidJNI.DeleteGlobalRef( m_pNetworkAPI );
            m_pNetworkAPI = IntPtr.Zero;
        }
        if( !m_pMainServiceInterface.Equals( IntPtr.Zero ) )
        {
            AndroidJNI.DeleteGlobalRef( m_pMainServiceInterface );
            m_pMainServiceInterface = IntPtr.Zero;
        }

        Debug.Log("RELESE@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
        if (!m_pClassID.Equals(IntPtr.Zero))
        {
            AndroidJNI.DeleteLocalRef(m_pClassID);
            m_pClassID = IntPtr.Zero;
        }
        // Method IDs are not JNI references and need no delete; they are only cleared.
        if (!m_pFuncConstructor.Equals(IntPtr.Zero))
        {
            m_pFuncConstructor = IntPtr.Zero;
        }
        if (!m_pFuncSetServerIP.Equals(IntPtr.Zero))
        {
            m_pFuncSetServerIP = IntPtr.Zero;
        }
        if (!m_pFuncConnect.Equals(IntPtr.Zero))
        {
            m_pFuncConnect = IntPtr.Zero;
        }
        if (!m_pFuncDisconnect.Equals(IntPtr.Zero))
        {
            m_pFuncDisconnect = IntPtr.Zero;
        }
        if (!m_pFuncIsConnect.Equals(IntPtr.Zero))
        {
            m_pFuncIsConnect = IntPtr.Zero;
        }
        if (!m_pFuncGetEvent.Equals(IntPtr.Zero))
        {
            m_pFuncGetEvent = IntPtr.Zero;
        }
        if (!m_pFuncGetLastPacketServiceNo.Equals(IntPtr.Zero))
        {
            m_pFuncGetLastPacketServiceNo = IntPtr.Zero;
        }
        if (!m_pFuncReceivePacket.Equals(IntPtr.Zero))
        {
            m_pFuncReceivePacket = IntPtr.Zero;
        }
        if (!m_pFuncJoinService.Equals(IntPtr.Zero))
        {
            m_pFuncJoinService = IntPtr.Zero;
        }
        if (!m_pFuncExitService.Equals(IntPtr.Zero))
        {
            m_pFuncExitService = IntPtr.Zero;
        }
        if (!m_pFuncSend.Equals(IntPtr.Zero))
        {
            m_pFuncSend = IntPtr.Zero;
        }
        if (!m_pFuncGetMainServiceState.Equals(IntPtr.Zero))
        {
            m_pFuncGetMainServiceState = IntPtr.Zero;
        }
        if (!m_pFuncGetNetwork.Equals(IntPtr.Zero))
        {
            m_pFuncGetNetwork = IntPtr.Zero;
        }
        if (!m_pMainSend.Equals(IntPtr.Zero))
        {
            m_pMainSend = IntPtr.Zero;
        }
    }

    public override void disConnect( string msg )
    {
        Debug.Log( "DICONNECT@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@" );
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            // 已發送 disconnect ，則不需在重複一次
            return;
        }

        // The Java Disconnect runs before the global reference is deleted, because the call needs
        // a live object.
        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncDisconnect, m_arkEmptyArg );
        
        AndroidJNI.DeleteGlobalRef( m_pNetworkAPI );
        m_pNetworkAPI = IntPtr.Zero;
        // The cached interface belongs to this connection, so it is dropped as well, and the next
        // GetMainServiceInterface fetches a fresh one.
        if( !m_pMainServiceInterface.Equals( IntPtr.Zero ) )
        {
            AndroidJNI.DeleteGlobalRef( m_pMainServiceInterface );
            m_pMainServiceInterface = IntPtr.Zero;
        }
    }

    public override bool isConnected()
    {
        // Returns false without asking Java when no object exists.
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return false;
        }

        bool bConnect = AndroidJNI.CallBooleanMethod( m_pNetworkAPI, m_pFuncIsConnect, m_arkEmptyArg );

        return bConnect;
    }

    public override void joinService( int serviceId )
    {
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return;
        }

        Debug.Log( "ConnectManagerAndroid::joinService() prepare calling" );

        m_arkOneArg[0].i = serviceId;

        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncJoinService, m_arkOneArg );

        Debug.Log( "ConnectManagerAndroid::joinService() called" );
    }

    public override void exitService( int serviceId )
    {
        Debug.Log( "ExitSSS@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@" );
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return;
        }

        m_arkOneArg[0].i = serviceId;
        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncExitService, m_arkOneArg );
    }

    public override void send( int serviceId, ByteArray data)
    {
        Debug.LogError("SENDDDS@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return;
        }

        Debug.LogError("Start sENDDDS@@@@@@@@@@@@@@@@@@@@@@");
        // ToByteArray copies the whole buffer into a new Java array, so the bytes go from index 0
        // whatever data.position is. The argument order matches (I[B)V: service first, then bytes.
        IntPtr ptrSendBytes = AndroidJNI.ToByteArray( data.ToArray() );
        m_arkTwoArg[0].i = serviceId;
        m_arkTwoArg[1].l = ptrSendBytes;

        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pFuncSend, m_arkTwoArg );
        AndroidJNI.DeleteLocalRef( ptrSendBytes );
        Debug.LogError("End sENDDDS@@@@@@@@@@@@@@@@@@@@@@");
    }

    public override void mainSend( ByteArray data )
    {
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return;
        }

        // Sends the whole buffer through the single-argument ([B)V method, with the Java array
        // created inline for this call.
        m_arkOneArg[0].l = AndroidJNI.ToByteArray( data.ToArray() );
        AndroidJNI.CallVoidMethod( m_pNetworkAPI, m_pMainSend, m_arkOneArg );
    }

    public int GetMainServiceState()
    {
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            // Without a Java object, the state is reported as ErrorCode.ADAPTER_UNINITIALIZE.
            return (int)ErrorCode.ADAPTER_UNINITIALIZE;
        }

        return AndroidJNI.CallIntMethod( m_pNetworkAPI, m_pFuncGetMainServiceState, m_arkEmptyArg );
    }

    // ---
    public IntPtr GetNetwork()
    {
        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return IntPtr.Zero;
        }

        // Returns the reference straight from the call; it is not promoted to a global reference
        // as in GetMainServiceInterface.
        return AndroidJNI.CallObjectMethod( m_pNetworkAPI, m_pFuncGetNetwork, m_arkEmptyArg );
    }

    public IntPtr GetMainServiceInterface()
    {
        Debug.Log( "GetMainServiceInterface() a" );

        if( m_pNetworkAPI.Equals( IntPtr.Zero ) )
        {
            return IntPtr.Zero;
        }
        Debug.Log( "GetMainServiceInterface() b" );

        // The interface is fetched once per connection and cached as a global reference;
        // disConnect() and release() delete it.
        if( !m_pMainServiceInterface.Equals( IntPtr.Zero ) )
        {
            return m_pMainServiceInterface;
        }


        Debug.Log( "GetMainServiceInterface() c" );
        IntPtr pServiceInterface = AndroidJNI.CallObjectMethod(
            m_pNetworkAPI,
            m_pFuncGetMainServiceInterface,
            m_arkEmptyArg
            );
        Debug.Log( "GetMainServiceInterface() d" );

        // A zero result is not cached, so a later call asks Java again; this call returns the zero
        // field.
        if( !pServiceInterface.Equals( IntPtr.Zero ) )
        {
            m_pMainServiceInterface = AndroidJNI.NewGlobalRef( pServiceInterface );
        }
        else
        {
            Debug.Log( "GetMainServiceInterface() d2" );
        }

        Debug.Log( "GetMainServiceInterface() e" );
        return m_pMainServiceInterface;
    }
}
