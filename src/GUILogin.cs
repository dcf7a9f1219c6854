/*
 * Runs the login screen, which has a name field, login and controls buttons, and a background
 * overlay that fades in and out. When no attempt is pending, login (reached by click or the middle
 * button) starts the loading overlay and, after one second, sends kC2S_Login through the game
 * service. Each Update, checkMsg fetches a network message and answers each handshake reply with
 * the next request, opening the MAIN GUI on G2C_Login. While m_bIsConnecting is set, three seconds
 * with no message trigger one resend and then an error alert. changeState resets the flags, the
 * loading overlay and the button text.
 */
using UnityEngine;
using System.Collections;

public class GUILogin : GUIBase
{
	private enum eGUIName
	{
		NAME = 0,
		BG,
		BG_APHAR,
		PORT,
		SHOW_UI,
		CONTROL,
		CTRL_ICON,
		LOGIN_ICON,
		CTRL_LAB,
		LOGIN_LAB,
		NUM,
	}
	
	/// <summary>
	/// changeState special-cases only the four connecting and in-session states; INITIAL, GET_CHAR
	/// and ALERT_ERROR all take its reset branch.
	/// </summary>
	private enum eState
	{
		INITIAL,
		CONNECTING_LOGIN,
		IN_LOGIN,
		CONNECTING_SLAVE,
		IN_SLAVE,
		GET_CHAR,
		ALERT_ERROR,
	}
	
	private const int m_ciMaxName = 25;
	private const int m_ciMaxPwd = 25;
	private const float m_fReconnectInterval = 3f;
	private const float m_cChgAlphaSec = 0.2f;
	private GUITextField m_textFieldName;
	private GUIButton m_buttonLogin;
	private GUIButton m_buttonCtrl;
	private GUILabel m_lblLoginIcon;
	private GUILabel m_lblCtrlIcon;
	private GUIPartBg m_lBg;
	private GUILabel m_lBgAlpha;
	private GUILogin.eState m_eCurrentState;
	private string oriText;
	/// <summary>
	/// Deadline for the next server message; each received message and each connect event pushes it
	/// three seconds ahead.
	/// </summary>
	private float m_fNextReconnectTime;
	private bool m_bIsConnecting;
	private bool m_bIsLoading;
	
	private float m_fNextAlphaTime;
	/// <summary>
	/// Overlay alpha in 0..1, stepped by m_fDecRate (plus or minus 0.1) every 0.2 seconds and
	/// bounced at each end, so a fade out and back takes about four seconds.
	/// </summary>
	private float m_fBgAlphaRate;
	private float m_fDecRate = 0.1f;
	Color m_cBgAlpha = new Color(1, 1, 1, 0);

	//2012.8.24 網路不穩多給一次1次機會
	private int m_iExtraLoginChance = 1;
	
	public GUILogin() : base()
	{
	}

	public override void PreLoad()
	{
		m_eType = eGUIType.LOGIN;
		base.Awake();
		
		GUIData[] kGUIsData = GUIManager.getGUIData(m_eType);
        if (kGUIsData != null && kGUIsData.Length >= (int)GUILogin.eGUIName.NUM)
        {
			// Widgets exist only when the layout data is long enough, so drawing and clean-up
			// null-check each one; the state reset below runs either way.
			m_textFieldName = new GUITextField(kGUIsData[(int)GUILogin.eGUIName.NAME].rect, string.Empty, m_ciMaxName);
			m_buttonLogin = new GUIButton(kGUIsData[(int)GUILogin.eGUIName.LOGIN_LAB], m_eType);
			m_buttonLogin.setOnClick(login, eSoundID.NONE);
			m_lblLoginIcon = new GUILabel(kGUIsData[(int)GUILogin.eGUIName.LOGIN_ICON], m_eType);
			m_buttonCtrl = new GUIButton(kGUIsData[(int)GUILogin.eGUIName.CTRL_LAB], m_eType);
			m_buttonCtrl.setOnClick(inputCorrection, eSoundID.NONE);
			m_lblCtrlIcon = new GUILabel(kGUIsData[(int)GUILogin.eGUIName.CTRL_ICON], m_eType);
			// Kept so the reset can restore the caption after login replaces it with
			// "Processing...".
			oriText = m_buttonLogin.Text;
			m_lBg = new GUIPartBg(kGUIsData[(int)GUILogin.eGUIName.BG], m_eType);
			m_lBgAlpha = new GUILabel(kGUIsData[(int)GUILogin.eGUIName.BG_APHAR], m_eType);
        }
        changeState(eState.INITIAL);
        m_fBgAlphaRate = 0f;
        m_fNextAlphaTime = Time.time + m_cChgAlphaSec;
	}
	
	public void OnEnable() 
	{
		Main.g_bikeInput.enabledButtonInfo(false);
		// Each enable restores the single retry and goes to INITIAL, whose reset calls
		// loadPersistData on the bike input.
		m_iExtraLoginChance = 1;
		changeState(eState.INITIAL);
	}
	
	public void onAlertClose()
	{
    	GUIManager.getInstance.enableGUI(eGUIType.DORLATRO_LOGIN);
	}

	private void OnGUI()
	{
		//load時吃View
		if (m_bIsLoading)
			return;
		if (m_lBg != null)
			m_lBg.draw();
		if (m_lBgAlpha != null)
			m_lBgAlpha.draw();
		if(m_textFieldName != null)
            m_textFieldName.draw();
		if(m_buttonLogin != null)
			m_buttonLogin.draw();
		if(m_buttonCtrl != null)
			m_buttonCtrl.draw();
		if(m_lblLoginIcon != null)
			m_lblLoginIcon.draw();
		if(m_lblCtrlIcon != null)
			m_lblCtrlIcon.draw();
		
		setGUIFocus(true);
    }

	private void inputCorrection(int iFeedBack)
	{
    	GUIManager.getInstance.enableGUI(eGUIType.BIKE_CALIBRATE);
	}

    protected override void OnMiddlePushed()
    {
		// With an error showing, the middle button only hides the alert and resets to INITIAL
		// instead of logging in.
		if(m_eCurrentState == eState.ALERT_ERROR)//存在才收
    	{
    		GUIMessageAlert kGUIMessageAlert = GUIManager.getInstance.getGUI(eGUIType.MESSAGE_ALERT) as GUIMessageAlert;
    		if(kGUIMessageAlert.enabled)
            {
            	kGUIMessageAlert.enabled = false;
        	}
            changeState(eState.INITIAL);
        	return;
		}
    	login(0);
	}
    protected override void OnRLeftPushed()
    {
    	GUIManager.getInstance.enableGUI(eGUIType.SYS_OPTION);
	}
    protected override void OnRUpPushed()
    {
    	inputCorrection(0);
	}
    protected override void OnCancelPushed()
    {
		// Cancel takes two presses here: the first hides a visible alert and returns, the next
		// resets to INITIAL.
		if(m_eCurrentState == eState.ALERT_ERROR)//存在才收
    	{
    		GUIMessageAlert kGUIMessageAlert = GUIManager.getInstance.getGUI(eGUIType.MESSAGE_ALERT) as GUIMessageAlert;
    		if(kGUIMessageAlert.enabled)
            {
            	kGUIMessageAlert.enabled = false;
            	return;
        	}
            changeState(eState.INITIAL);
		}
	}

	private void Update()
	{
		checkMsg();
		if (!m_bIsLoading && m_fNextAlphaTime < Time.time)
		{
			//刷背景(慢慢暗下去)
			m_fBgAlphaRate += m_fDecRate;
			if (0f >= m_fBgAlphaRate)
			{
				m_fDecRate *= -1;
				m_fBgAlphaRate = 0f;
			}
	    	else if (1f < m_fBgAlphaRate)
	    	{
				m_fDecRate *= -1;
	    		m_fBgAlphaRate = 1f;
	    	}
	        m_fNextAlphaTime = Time.time + m_cChgAlphaSec;
		    m_cBgAlpha.a = m_fBgAlphaRate;
		    if (m_lBgAlpha != null)
		    	m_lBgAlpha.Color = m_cBgAlpha;
		}
		// Trace: login at t = 10 sets the deadline to 13. With no message by then, the extra
		// chance resends kC2S_Login and moves the deadline to 16. Nothing after 16 shows the alert
		// and enters ALERT_ERROR, whose reset clears m_bIsConnecting and ends the checks.
		if (m_bIsConnecting && m_fNextReconnectTime < Time.time)
		{
			//2012.8.24網路差要有2次機會
			if(m_iExtraLoginChance>0)
			{
				Debug.LogWarning(" LOGIN TimeOver, but ExtraLoginChance >0 , so relogin again!");
				m_iExtraLoginChance--;
				m_fNextReconnectTime = Time.time + m_fReconnectInterval;
				
				Main.m_kNetBase.SendGameMessage(NetProtocol.kC2S_Login);
			}
			else
			{
				Debug.LogWarning(" LOGIN TimeOver "+m_bIsLoading+" "+m_bIsConnecting+" "+m_fNextReconnectTime+" "+ Time.time+"!!");
				GUIManager.showAlertMessage(Language.getString(499), new GUIMessageAlert.OnAnswer(onAlertClose), 2);
	    		changeState(eState.ALERT_ERROR);
			}
		}
		checkBikeInput();
		if (m_textFieldName != null)
			m_textFieldName.releaseFocus();		
	}
	
	private void checkMsg()
	{
		Main.Log = m_eCurrentState.ToString();
		MsgBase kMsg = Main.getNetMsg();
		
		if (kMsg != null)
		{
			m_fNextReconnectTime = Time.time + m_fReconnectInterval;
			eNetProtocolType eType = (eNetProtocolType)kMsg.m_sType;
			Debug.LogWarning(" LOGIN checkMsg "+eType +"!!"+ m_bIsLoading+" "+m_bIsConnecting+" "+m_fNextReconnectTime+" "+ Time.time+"!!");
			if (eType == eNetProtocolType.Res_ErrCode)
			{
				// ALERT_ERROR runs changeState's reset branch, which already stops the loading
				// overlay and clears m_bIsConnecting, so the deadline set below does not start the
				// timeout path.
				changeState(eState.ALERT_ERROR);
				GUIManager.stopLoading();
				m_fNextReconnectTime = Time.time;
        	}
			else if (eType == eNetProtocolType.L2C_SecKey)
			{
				NetProtocol.kL2C_SecKey = kMsg as NetProtocol.L2C_SecKey;
				// Fills the account request using game id 2, the typed name as MAC ID, and a
				// session made of the key's usNum plus a fixed digit string; that session is later
				// copied into kC2S_Login.
				NetProtocol.kC2L_ReqAcc.sGameId = (short)2;
				NetProtocol.kC2L_ReqAcc.szMacID = m_textFieldName.Text;
				NetProtocol.kC2L_ReqAcc.szSession = NetProtocol.kL2C_SecKey.usNum+"0987654321";
				Main.m_kNetBase.SendGameMessage(NetProtocol.kC2L_ReqAcc);
			}
			else if (eType == eNetProtocolType.ResAccState)
			{
				NetProtocol.kResAccState = kMsg as NetProtocol.ResAccState;
				eLoginState iState = (eLoginState)NetProtocol.kResAccState.btState;
				// eNoAcc requests authorisation with the typed name as both app and SIM ID,
				// eAuthOK sends the login request, and eNoChar resets and opens the avatar-name
				// GUI; other states send nothing.
				switch(iState)
				{
					case eLoginState.eNoAcc://New User
						//Create User
						NetProtocol.kC2L_ReqAuth.zAppID = m_textFieldName.Text;
						NetProtocol.kC2L_ReqAuth.zSimID = m_textFieldName.Text; 
						Main.m_kNetBase.SendGameMessage(NetProtocol.kC2L_ReqAuth); 
						break; 
					case eLoginState.eAuthOK: 
						NetProtocol.kC2L_Login.szBikeId = m_textFieldName.Text;
						Main.m_kNetBase.SendGameMessage(NetProtocol.kC2L_Login); 
						break;
					case eLoginState.eNoChar://2012.08.25 先讓gate進入第一次創角色的讓後讓其進入
						changeState(eState.INITIAL);
    					GUIManager.getInstance.enableGUI(eGUIType.CREATE_AVATAR_NAME);
						break;
					default:
						break;
				}
			}
			else if (eType == eNetProtocolType.L2C_ResAcc)
			{
				NetProtocol.kL2C_ResAcc = kMsg as NetProtocol.L2C_ResAcc;
				NetProtocol.kC2L_Login.szBikeId = m_textFieldName.Text;
				Main.m_kNetBase.SendGameMessage(NetProtocol.kC2L_Login); 
			}
			else if (eType == eNetProtocolType.L2C_Login)
			{
				Main.Log = "Receiving CLogin";
				NetProtocol.kL2C_Login = kMsg as NetProtocol.L2C_Login;
				if (NetProtocol.kL2C_Login != null)
				{
					// Passes through CONNECTING_SLAVE and ends in IN_SLAVE within this call, so
					// the connect-event polls below do not run for it.
					changeState(eState.CONNECTING_SLAVE);
					Main.m_kNetBase.AddService(Main.SB_GAME_SERVICE);
		            Debug.LogWarning("connect to slave ip "+NetProtocol.kL2C_Login.zSlaveIp + " port" + NetProtocol.kL2C_Login.iSlavePort);
		            NetProtocol.kC2S_Login.zSession = NetProtocol.kC2L_ReqAcc.szSession;
					NetProtocol.kC2S_Login.Log();
		            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2S_Login);
		            changeState(eState.IN_SLAVE);
				}
				else
					Debug.Log("NULL NetProtocol.kL2C_Login!!!!!");
			}
			else if (eType == eNetProtocolType.G2C_Login)
			{
				changeState(eState.INITIAL);
                GUIManager.getInstance.enableGUI(eGUIType.MAIN);
			}
		}
        // Connect events are read only in the two CONNECTING states. On eNE_Connected the deadline
        // is pushed and the state advances; in the slave case kC2S_Login is also sent.
        if (m_eCurrentState == eState.CONNECTING_LOGIN)
        {
            ENetEventID ne = Main.getEventU();
            if (ne == ENetEventID.eNE_Connected)
            {
                m_fNextReconnectTime = Time.time + m_fReconnectInterval;
                Debug.Log("----- connect login, release time: " + m_fNextReconnectTime);
			    changeState(eState.IN_LOGIN);
            }
        }
		else if (m_eCurrentState == eState.CONNECTING_SLAVE)
        {
            ENetEventID ne = Main.getEventU();
            if (ne == ENetEventID.eNE_Connected)
            {
                m_fNextReconnectTime = Time.time + m_fReconnectInterval;
                Debug.Log("----- connect slave, release time: " + m_fNextReconnectTime);
	            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2S_Login);
			    changeState(eState.IN_SLAVE);
            } 
        }
	}
	
	private void changeState(eState eStateNow)
	{
		GUIManager.showMessage("changeState "+eStateNow);
		m_eCurrentState = eStateNow;
		switch(m_eCurrentState)
		{
			case eState.CONNECTING_LOGIN:
				break;
			case eState.IN_LOGIN:
				break;
			case eState.CONNECTING_SLAVE:
				break;
			case eState.IN_SLAVE:
				break;
			// Turns button info off and stops the overlay if this screen started it. It also
			// clears both flags, re-enables the ping button and restores the login caption.
			case eState.INITIAL:
			default:
				Main.g_bikeInput.loadPersistData();
				Main.g_bikeInput.enabledButtonInfo(false);
				if (m_bIsLoading)
					GUIManager.stopLoading();
				m_bIsConnecting = false;
				m_bIsLoading = false;
				SetIsPingButton(true);
		    	if (m_buttonLogin != null)
		    	{
		        	m_buttonLogin.Text = oriText;
		        }
				break;
		}
	}
	
	private void login(int iUtilityFeedBack)
	{
		// The overlay and ping change happen once per attempt; a press while a request is pending
		// returns at the next check without resending.
		if(!m_bIsLoading)
		{
			GUIManager.startLoading();
			//PING要He住不然會off掉
			SetIsPingButton(false);
			m_bIsLoading = true;
		}
		if(m_bIsConnecting)
		{
			return;
		}
		
		m_bIsConnecting = true;
		m_fNextReconnectTime = Time.time + m_fReconnectInterval;
		Main.clearAvatarCharList();
		Debug.LogWarning("login!!! ");
		
		m_buttonLogin.Text = "Processing...";
		StartCoroutine(disconnectAndLink());
	}
	
	/// <summary>
	/// 2012.08.07要重LINK不使用DISCONNECT
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator disconnectAndLink()
	{
		// wait 1 seconds
		yield return new WaitForSeconds(1);
		
		// Uses the network layer's auth key as the session and sets IN_SLAVE directly, so
		// checkMsg's connect polls are not used on this path.
		Main.m_kNetBase.AddService(Main.SB_GAME_SERVICE);
		NetProtocol.kC2S_Login.zSession = Main.m_kNetBase.GetAuthKey();
		
		Main.m_kNetBase.SendGameMessage(NetProtocol.kC2S_Login);
		changeState(eState.IN_SLAVE);
	}
		
	private void OnCtrl(int iIndex)
	{
		GUIManager.getInstance.enableGUI(eGUIType.SYS_MANUAL);
	}
	
	/// <summary>
	/// Sets the state field directly rather than through changeState, so the flags, loading overlay
	/// and ping button are left as they are before base.clear.
	/// </summary>
	public override void disableClear()
	{
		if(m_buttonLogin != null)
		{
			m_buttonLogin.Destroy();
		}
		if(m_buttonCtrl != null)
		{
			m_buttonCtrl.Destroy();
		}
		if(m_lblLoginIcon != null)
		{
			m_lblLoginIcon.Destroy();
		}
		if(m_lblCtrlIcon != null)
		{
			m_lblCtrlIcon.Destroy();
		}
		destroyGUIPartBg(ref m_lBg);
		destroyGUILabel(ref m_lBgAlpha);
		m_eCurrentState = eState.INITIAL;
		if(m_textFieldName != null)
		{
			m_textFieldName.Destroy();
		}
		base.clear();
	}
}
