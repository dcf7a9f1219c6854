/*
 * A Unity component that creates a connection manager, hooks its callbacks and queues incoming
 * messages for game code to poll with GetNCMessage. Packets from the main service run a login
 * handshake in mainPacket. On the key reply it derives a device ID and sends a login packet. On
 * the login reply it sets the shared auth flag. Packets from other services are matched by their
 * first byte against a static registry of prototype messages. A fresh instance of the matching
 * type is filled and queued. Both send methods drop messages until auth is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class NetBase : MonoBehaviour
{
	/// <summary>
	/// Compared with each incoming service ID to route packets and disconnects; stays 0 until
	/// Connect runs.
	/// </summary>
	private int m_iMainService = 0;
	/// <summary>
	/// Target of SendGameMessage, and written into the login packet.
	/// </summary>
	private int m_iGameService = 0;
	private IConnectManager m_connectManager;
	public float m_fNextSendTime = 0.0f;

	/// <summary>
	/// FIFO filled by onRecv, mainPacket and m_msg, drained by GetNCMessage, emptied by Disconnect.
	/// </summary>
	public Queue<MsgBase> m_msgIn = new Queue<MsgBase>();

	public MsgBase m_msg
	{
		// Write-only: assigning enqueues the message, and null is ignored.
		set
		{
			if (value != null)
			{
				m_msgIn.Enqueue(value);
			}
		}
	}

	private static string m_szSessionKey = string.Empty;
	private static string m_szMacID = string.Empty;

	/// <summary>
	/// Static, so every instance shares it; it becomes true on the login reply or through
	/// SetMainServiceAuth.
	/// </summary>
	private static bool m_bAuth = false;

	/// <summary>
	/// Prototypes keyed by message type; onRecv uses only their runtime type to build new
	/// instances.
	/// </summary>
	static private Dictionary<System.Int16, MsgBase> m_pdictClientMsg = new Dictionary<System.Int16, MsgBase>();

	// Use this for initialization
	void Awake()
	{
		// Created here so that every later method can reach the manager; Disconnect, IsConnected
		// and FixedUpdate do not check it for null.
		m_connectManager = ConnectManagerFactory.Create();
		m_connectManager.m_funLog += showDebugMsg;
		m_connectManager.m_funErrorMsg += addConnectError;
		m_connectManager.m_funDisService += onServiceDisconnect;
		m_connectManager.m_funRev += onRecv;
		m_connectManager.m_funRevHumPg += recvPacketPlayer;
		m_connectManager.m_funFinishRecnt += onReconnectFinish;
		m_connectManager.m_funExitGame += exitGameHome;
	}
	 
	public void EnableResolvePacket (bool bEnable)
	{
		if (m_connectManager != null)
		{
			m_connectManager.EnableResolvePacket (bEnable);
		}
	}

	public IConnectManager GetConnectManager()
	{
		return m_connectManager;
	}

	public string GetAuthKey()
	{
		string szKey = string.Empty;
		return szKey;
	}

	public void Connect(int iMainServiceNo, int iGameServiceNo )
	{
		// Only the main service is connected now; the game service number is kept for later sends
		// and the login packet.
		if (m_connectManager != null && !m_connectManager.isConnected())
		{
			m_iMainService = iMainServiceNo;
			m_iGameService = iGameServiceNo;
			m_connectManager.connect(iMainServiceNo);
		}
	}

	public void SetMainServiceAuth(bool bAuth)
	{
		m_bAuth = bAuth;
	}

	public void AddService(int iServiceNo)
	{
		if (m_connectManager != null)
		{
			m_connectManager.joinService(iServiceNo);
		}
	}

	public void LeaveService(int iServiceNo)
	{
		if (m_connectManager != null)
		{
			m_connectManager.exitService(iServiceNo);
		}
	}

	public void Disconnect()
	{
		Debug.Log ("----------- DisconnectU -----------");
		m_connectManager.disConnect("DisconnectU");

		m_msgIn.Clear ();
	}

	public bool IsConnected()
	{
		return m_connectManager.isConnected();
	}


	static public void RegisterClientMessage(MsgBase pkMsg)
	{
		// Init runs before m_sType is read as the key; registering the same type twice throws from
		// Dictionary.Add.
		pkMsg.Init();

		m_pdictClientMsg.Add(pkMsg.m_sType, pkMsg);
	}

	// 发包
	public void SendGameMessage(MsgBase pkMsgBase)
	{
		if (null == pkMsgBase)
		{
			return;
		}

		if(!m_bAuth)
		{
			return;
		}

		ByteArray pkByteArray = pkMsgBase.WriteToBuffer();
		
		if (0 < pkByteArray.Count)
		{
			//msg.ReadUnsignedShort()是2个字节长度，msg.ReadUnsignedShort()的值不包括自己
			//pkByteArray.Count是数据byte的个数，最开始会占2个字节
			if (pkByteArray.Count + 1 >= 30000)
			{
				//超长了，这个包应该被分割成多个小包发送。
				return;
			}

			m_connectManager.send(m_iGameService, pkByteArray);
		}

		// Also reached when the buffer is empty, so the timer moves even though nothing was sent.
		ResetNextSendTime();
	}

	/// <summary>
	/// Same checks and limits as SendGameMessage, but sends to the given service.
	/// </summary>
	public void SendMessage(int iServiceID, MsgBase pkMsgBase)
	{
		if (null == pkMsgBase)
		{
			return;
		}

		if(!m_bAuth)
		{
			return;
		}

		ByteArray pkByteArray = pkMsgBase.WriteToBuffer();
		
		if (0 < pkByteArray.Count)
		{
			//msg.ReadUnsignedShort()是2个字节长度，msg.ReadUnsignedShort()的值不包括自己
			//pkByteArray.Count是数据byte的个数，最开始会占2个字节
			if (pkByteArray.Count + 1 >= 30000)
			{
				//超长了，这个包应该被分割成多个小包发送。
				return;
			}

			m_connectManager.send(iServiceID, pkByteArray);
		}

		ResetNextSendTime();
	}
	
	public MsgBase GetNCMessage()
	{
		// Null means the queue is empty.
		MsgBase pkMsg = null;
		if (m_msgIn.Count > 0)
		{
			pkMsg = m_msgIn.Dequeue();
		}

		return pkMsg;
	}

	//消息事件响应
	private void showDebugMsg(string msg)
	{
		Debug.Log ("-showDebugMsg-" + msg);
	}

	private void addConnectError(string msg)
	{
		Debug.Log ("-addConnectError-" + msg);
	}
	
	private void onServiceDisconnect(int SeviceID, string msg)
	{
		//收到网络断开包，如果是MainService，则回到登录界面
		if (SeviceID == m_iMainService)
		{
			m_connectManager.exitService (m_iMainService);
			exitGameHome(0, "ServerMaintain");
		}
		else
		{
			m_connectManager.exitService (SeviceID);
		}
	}
	
	private void onRecv(int SeviceID, ByteArray bt)
	{
		// The packet ID is consumed first, so handlers read only the body.
		byte sid = bt.readUnsignedByte();

		if (m_iMainService == SeviceID)
		{
			Debug.Log ("-onRecv  LOGIN-");
			mainPacket(sid, bt);
		}
		else
		{
			Debug.Log ("--Game Service --" + sid);
			short sType = sid;
			// Unknown IDs are dropped without a log.
			if (m_pdictClientMsg.ContainsKey(sType))
			{
				// A new instance per packet keeps queued messages from sharing state with the
				// prototype or each other.
				MsgBase pkmsg = (MsgBase)Activator.CreateInstance(m_pdictClientMsg[sType].GetType());
				pkmsg.Init();
				pkmsg.ReadFromBuffer(bt);
				m_msgIn.Enqueue(pkmsg);

				//输出收到的包用于调试
				pkmsg.Log();
			}
		}
	}

	private void mainPacket(byte pid, ByteArray bt)
	{
		switch (pid)
		{
		case 29:
			{
				// Reads a length-prefixed string; whether it is empty chooses which request frame
				// goes back.
				string name = ByteArray.readUtf8_len(bt);
				if(string.Empty == name)
				{//第一次注册账号
					ByteArray btSend = new ByteArray();
					btSend.writeByte(26);//GC2Q_REQUEST_SEND
					btSend.writeByte(0);
					writeUTF8String(btSend, m_szMacID);
					btSend.writeByte(0);
					btSend.writeByte(0);
					
					m_connectManager.send(m_iMainService, btSend);
				}
				else
				{
					ByteArray btSend = new ByteArray();
					btSend.writeByte(26);//GC2Q_REQUEST_SEND
					btSend.writeByte(2);
					writeUTF8String(btSend, "AAA");
					writeUTF8String(btSend, "BBB");
					btSend.writeByte(1);
					
					m_connectManager.send(m_iMainService, btSend);
				}
			}
			break;
			
		case 30:
			break;
			
		default:
			{
				// IDs other than 29 and 30 are read as protocol types; unmatched types are only
				// logged.
				eNetProtocolType eType = (eNetProtocolType)pid;
				Debug.Log("--Main Service--" + eType);
				switch(eType)
				{
				case eNetProtocolType.Res_ErrCode:
					{
						Debug.LogError("ERROR!!" + bt.readInt (2));
					}
					break;
					
				case eNetProtocolType.L2C_SecKey:
					{
						int len = bt.readInt (2);
						// The two-byte value's decimal text is the public key input to
						// SendLoginPacket.
						string PublicKey = len.ToString();
						
						string strMacIDKey = FixNull(SystemInfo.deviceModel.ToString())
							+ FixNull(SystemInfo.deviceName.ToString())
							+ FixNull(SystemInfo.deviceType.ToString())
							+ FixNull(SystemInfo.deviceUniqueIdentifier.ToString());
						
						string szStr = "MAC_ID_SALT_PLACEHOLDER" + strMacIDKey;
						// The salted device string is hashed to 32 uppercase hex characters and
						// kept static for the request built in case 29.
						m_szMacID = Md5Sum(szStr);
						
						SendLoginPacket(PublicKey);
					}
					break;
					
				case eNetProtocolType.L2C_Login:
					{
						m_bAuth = true;
						
						int packetLen = bt.Count;
						byte[] btemp = new byte[packetLen];
						// kL2C_Login is one shared object, so each login reply overwrites and
						// re-enqueues the same instance.
						bt.CopyTo(btemp);
						
						NetProtocol.kL2C_Login.ReadFromBuffer(btemp, bt.Count);
						m_msgIn.Enqueue(NetProtocol.kL2C_Login);
					}
					break;
				}
			}
			break;
		}
	}
	
	private void SendLoginPacket(string szPublicKey)
	{
		// Example: main service 1 and key "1234" give the MD5 of "11234", which is kept as the
		// session key.
		string PrivateKey = Md5Sum (m_iMainService.ToString () + szPublicKey);
		m_szSessionKey = PrivateKey;
		
		ByteArray btSend = new ByteArray ();
		
		// Frame: ID byte, game service as two big-endian bytes, then two length-prefixed UTF-8
		// strings.
		btSend.writeByte ((byte)22);
		btSend.writeBytes (ushortToByte (m_iGameService));
		
		string szAppid = "12345678";
		writeUTF8String (btSend, szAppid);
		writeUTF8String (btSend, PrivateKey);
		
		m_connectManager.send (m_iMainService, btSend);
	}
	
	private void writeUTF8String(ByteArray btSend, string msg)
	{
		// The prefix counts UTF-8 bytes rather than characters, so "é" gets length 2.
		byte[] buf = System.Text.Encoding.UTF8.GetBytes (msg);
		
		btSend.writeI(buf.Length, 2);
		btSend.writeBytes(buf);
	}

	/// <summary>
	/// Little-endian low 16 bits: 0x1234 becomes {0x34, 0x12}.
	/// </summary>
	private byte[] shortToByte(int ivalue)
	{
		byte[] p = new byte[2];
		
		p[1] = (byte)(ivalue >> 8);
		p[0] = (byte)ivalue;
		
		return p;
	}
	
	/// <summary>
	/// Big-endian low 16 bits: 0x1234 becomes {0x12, 0x34}.
	/// </summary>
	private byte[] ushortToByte(int ivalue)
	{
		byte[] p = new byte[2];
		
		p[0] = (byte)(ivalue >> 8);
		p[1] = (byte)ivalue;
		
		return p;
	}
	
	private int ByteToValue(byte btData0, byte btData1)
	{
		// Reverses ushortToByte: bytes 0x12 and 0x34 give 0x1234.
		int usValue = ((btData0 & 0xff) << 8) + (btData1 & 0xff);
		
		return usValue;
	}
	
	private string FixNull(string szStr)
	{
		if (szStr == null)
		{
			return string.Empty;
		}
		
		return szStr; 
	}
	
	private string Md5Sum(string strToEncrypt)
	{ 
		UTF8Encoding ue = new UTF8Encoding(); 
		byte[] bytes = ue.GetBytes(strToEncrypt); 
		
		// encrypt bytes 
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider(); 
		byte[] hashBytes = md5.ComputeHash(bytes); 
		
		// Convert the encrypted bytes back to a string (base 16) 
		string hashString = string.Empty;
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			int iValue = hashBytes[i] & 0xff;
			
			// Pads values 0 to 15, so 0x0A becomes "0a" and every byte gives two digits.
			if( iValue <= 15)
			{
				hashString += "0";
			}
			
			hashString += iValue.ToString("x");
		} 
		
		hashString = hashString.ToUpper();
		return hashString;
	}

	private void recvPacketPlayer(int serviceId, int playerId, ByteArray bt)
	{
		Debug.Log ("-recvPacketPlayer-" + serviceId);
	}
	
	private void onReconnectFinish()
	{
		Debug.Log ("-onReconnectFinish-");
	}
	
	
	private void exitGameHome(byte kind, string msg)
	{
		// kind is not used; msg is passed on as the disconnect reason.
		m_connectManager.disConnect(msg);
	}
	
	void FixedUpdate()
	{
		// Drives the manager once per physics step.
		m_connectManager.onFixedUpdate();
	}

	private void ResetNextSendTime()
	{
		// Time.time plus 30 seconds from the last send attempt.
		m_fNextSendTime = Time.time + 30;
	}
}
