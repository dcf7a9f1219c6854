/*
 * Main menu with three destination buttons (pre-start lobby, hangar, achievements) that appear one
 * at a time and then feed random tips into a message channel. OnEnable resets the timers. Update
 * reveals one more button every 0.3 s; once all three are shown, it enlarges the selected button
 * and adds a tip every 10 s. Up/down input goes through setCurrentData to move the enlarged
 * highlight. A click or confirm goes through enterRoom to switch GUI and request the matching
 * server room.
 */
using UnityEngine;

// 選擇房間大廳進入
// 故事模式
// 成就
public class GUIMain : GUIBase
{
	private const float m_cfTipTime = 10f;
	private const int m_cBtnSize = 3;
	/// <summary>
	/// Delay between button reveals, also used as the duration of each grow or shrink move.
	/// </summary>
	private const float m_cfNextTime = 0.3f; // 秒數出現
	/// <summary>
	/// Order matters: each BTN_*_MAX entry sits exactly m_cBtnSize slots after its small
	/// counterpart, and PreLoad relies on that offset.
	/// </summary>
	private enum eGUIName
	{
		TITLE = 0,
		BG ,
		BTN_START,
		BTN_HANGER,
		BTN_ACHIEVE,
		BTN_START_MAX,
		BTN_HANGER_MAX,
		BTN_ACHIEVE_MAX,
		LAB_FLAG,
		LAB_LEFT,
		LAB_RIGHT,
		NUM,
	}
	/// <summary>
	/// Values equal the button array indices, so enterRoom can cast a button index straight to a
	/// room.
	/// </summary>
	private enum eRoomIndex
	{
		RoomPreStart = 0,
		RoomHanger ,
		RoomAchieve ,
		NUM ,
	}
	private GUIPartTitle m_title;
	private GUIPartBg m_lBg;
	private GUILabelMover[] m_btnPartItem;
	
	private GUITextureTurn m_labTipL;
	private GUITextureTurn m_labTipR;
	
	private UnityEngine.Rect[] m_rBtnMax;
	private UnityEngine.Rect[] m_rBtnMin;
	private GUILabelPrinter m_lChannel;
	private float m_fTipNextTime = 0f;
	/// <summary>
	/// Buttons revealed so far, from 0 to m_cBtnSize; OnGUI draws only this many, and navigation is
	/// ignored until all are out.
	/// </summary>
	private int m_iShowFinish = 0;
	
	private float m_fNextShowTime = 0f;
	public GUIMain()
	{
	}
	
	public override void PreLoad()
	{
		m_eType = eGUIType.MAIN;
		base.Awake ();
		GUIData[] aGuiData = GUIManager.getGUIData(m_eType);
		// Needs every eGUIName slot; with less data the parts stay null and only the error is
		// logged.
		if(aGuiData != null && aGuiData.Length >= (int)eGUIName.NUM)
		{
			m_lBg = new GUIPartBg(aGuiData[(int)eGUIName.BG],m_eType);
			
			// 訊息綫
			// 2012/04/19 把訊息往上訊息綫，讓玩家擧直覺得訊息
			m_lChannel = new GUILabelPrinter(aGuiData[(int)eGUIName.LAB_FLAG],m_eType);
			m_lChannel.Color = UnityEngine.Color.white;
			m_lChannel.LineSize = 7;
			m_lChannel.addText(Language.getString(27,"歡迎艦長回來！！"),0.2f);
			
			m_title = new GUIPartTitle( aGuiData[(int)eGUIName.TITLE].iTextIndex );
			
			int iSrcIdx = (int)eGUIName.BTN_START;
			m_btnPartItem = new GUILabelMover[m_cBtnSize];
			m_rBtnMax = new Rect[m_cBtnSize];
			m_rBtnMin = new Rect[m_cBtnSize];
			for(int i = 0 ; i < m_cBtnSize ; i++)
			{
				m_btnPartItem[i] = new GUILabelMover(aGuiData[iSrcIdx],eGUIType.MAIN);
				// 為放大移動準備
				m_rBtnMin[i] = aGuiData[iSrcIdx].rect;
				// Example: i = 0 reads index 2 for the small rect and index 5 for the enlarged
				// one.
				m_rBtnMax[i] = aGuiData[iSrcIdx+m_cBtnSize].rect;
				
				// Registered with the generic handler first; each button's click is then set below
				// to a handler that ignores the feedback value and passes its own room index.
				registerGUIUtility(m_btnPartItem[i],new GUIUtilityBase.OnClick(enterRoom),eSoundID.UI_CONFIRM);
				m_btnPartItem[i].setMoveShow(0, m_btnPartItem[i].getToY(), m_cfNextTime);
				++iSrcIdx;
			}
			// 前往
			m_btnPartItem[(int)eRoomIndex.RoomPreStart].setOnClick(new GUIUtilityBase.OnClick(enterRoom0),eSoundID.UI_CONFIRM);
			// 機庫
			m_btnPartItem[(int)eRoomIndex.RoomHanger].setOnClick(new GUIUtilityBase.OnClick(enterRoom1),eSoundID.UI_CONFIRM);
			// 成就
			m_btnPartItem[(int)eRoomIndex.RoomAchieve].setOnClick(new GUIUtilityBase.OnClick(enterRoom2),eSoundID.UI_CONFIRM);
			
			m_labTipL = new GUITextureTurn(aGuiData[(int)eGUIName.LAB_LEFT],m_eType);
			m_labTipL.setShowType(eGuiTurnType.MainL, true);
			m_labTipR = new GUITextureTurn(aGuiData[(int)eGUIName.LAB_RIGHT],m_eType);
			m_labTipR.setShowType(eGuiTurnType.MainR, true);
		}
		else
		{
			Debug.LogError(" GUIMain . datas Error!");
		}
	}
	
	private void OnEnable()
	{
		if (null != Main.g_pkMyBikeSystem)
			Main.g_pkMyBikeSystem.SetMagnetResist(0);
		
		
		m_iCurrentGUI = 0;
		m_iShowFinish = 0;
		// The first button appears 0.3 s after enabling; the tip timer shares that time, so the
		// first tip is added as soon as all buttons are out.
		m_fNextShowTime = Time.time + m_cfNextTime;
		m_fTipNextTime = m_fNextShowTime;
	}

	// Update is called once per frame
	void Update ()
	{
		checkBikeInput();
		// Example: enabled at t, the counter reaches 1, 2 and 3 at about t+0.3, t+0.6 and t+0.9,
		// and at 3 the selected button grows to its enlarged rect.
		if(m_iShowFinish < m_cBtnSize)
		{
			if(Time.time > m_fNextShowTime)
			{
				m_iShowFinish++;
				m_fNextShowTime = Time.time+m_cfNextTime;
				
				if(m_iShowFinish == m_cBtnSize && m_btnPartItem[m_iCurrentGUI] != null)
				{
					m_btnPartItem[m_iCurrentGUI].goMoveShow(m_rBtnMin[m_iCurrentGUI],m_rBtnMax[m_iCurrentGUI],m_cfNextTime);
				}
			}
		}
		else if(Time.time > m_fTipNextTime)
		{
			m_fTipNextTime = Time.time+m_cfTipTime;
			if(m_lChannel != null)
				m_lChannel.addLineText(DataManager.getRandTip(),0.2f);
		}
		
		MsgBase pMsg = Main.getNetMsg();
		if(pMsg != null)
		{
			// 更換房間
		}
	}
	
	void OnGUI()
	{
		if( m_lBg != null)
			m_lBg.draw();
		if( m_title != null)
			m_title.draw();
		for(int i = 0 ; i < m_iShowFinish ; i++)
		{
			if(m_iCurrentGUI == i)
				continue;
			if( m_btnPartItem[i] != null)
				m_btnPartItem[i].draw();
		}
		
		// The selected button is skipped in the loop and drawn last so its enlarged rect lies over
		// the others.
		if( m_btnPartItem[m_iCurrentGUI] != null)
			m_btnPartItem[m_iCurrentGUI].draw();
		if( m_lChannel != null)
			m_lChannel.draw();
		if(m_labTipL != null)
			m_labTipL.draw();
		if(m_labTipR != null)
			m_labTipR.draw();

		setGUIFocus(false);
	}
	
	//	按鈕 ：
	//	到　遊戲等待 
	//	到　機　庫 
	//	到　成　就 
	private void enterRoom0(int iUtilityFeedBack)
	{
		enterRoom(0);
	}
	private void enterRoom1(int iUtilityFeedBack)
	{
		enterRoom(1);
	}
	private void enterRoom2(int iUtilityFeedBack)
	{
		enterRoom(2);
	}
	private void enterRoom(int iUtilityFeedBack)
	{
		setControlIndex(iUtilityFeedBack);
		switch((eRoomIndex)iUtilityFeedBack)
		{
		case eRoomIndex.RoomPreStart:
			GUIManager.getInstance.enableGUI(eGUIType.ROOM_PRESTART);
			// 通知 Server 進入房間
			Main.requestEnterRoom(eRoomType.LOBBY);
			break;
		case eRoomIndex.RoomAchieve:
			GUIManager.getInstance.enableGUI(eGUIType.ROOM_ACHIEVE);
			// 通知 Server 進入房間
			Main.requestEnterRoom(eRoomType.ACHIEVE);
			break;
		case eRoomIndex.RoomHanger:
			GUIManager.getInstance.EnterHanger(false);

			// 通知 Server 進入房間
			Main.requestEnterRoom(eRoomType.HANGER);
			break;
		}
	}
	
	/// <summary>
	/// Wrap example: from 0 with iAct -1 the result -1 becomes 2; from 2 with +1 the result 3
	/// becomes 0. Only single steps are wrapped.
	/// </summary>
	private void setCurrentData(int oldIdx, int iAct)
	{
		if(m_iShowFinish < m_cBtnSize)
			return;
		if(m_btnPartItem == null)
			return;
		
		m_btnPartItem[oldIdx].goMoveShow(m_rBtnMax[oldIdx],m_rBtnMin[oldIdx],m_cfNextTime);
		
		m_iCurrentGUI = oldIdx + iAct;
		if(0 > m_iCurrentGUI)
			m_iCurrentGUI = (m_cBtnSize - 1);
		else if(m_iCurrentGUI == m_cBtnSize)
			m_iCurrentGUI = 0;
		m_btnPartItem[m_iCurrentGUI].goMoveShow(m_rBtnMin[m_iCurrentGUI],m_rBtnMax[m_iCurrentGUI],m_cfNextTime);
	}
	protected override void OnUpPushed ()
	{
		setCurrentData(m_iCurrentGUI,-1);
	}
	
	protected override void OnDownPushed ()
	{
		setCurrentData(m_iCurrentGUI,1);
	}
	
	/// <summary>
	/// Backing out sends the quit request with state 0, leaves the network service and returns to
	/// the login screen.
	/// </summary>
	protected override void OnCancelPushed ()
	{
		NetProtocol.kReq_Quit.btState = 0;
		Main.m_kNetBase.SendGameMessage(NetProtocol.kReq_Quit);
		Main.m_kNetBase.LeaveService(6003);
		Debug.LogWarning("OnCancelPushed!!! LeaveService(6002");
		GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
	}
	
	/// <summary>
	/// Destroys every part and drops the rect arrays before base.clear; only PreLoad builds them
	/// again.
	/// </summary>
	public override void disableClear()
	{
		
		
		destroyGUIPartTitle(ref m_title);
		destroyGUIPartBg(ref m_lBg);
		
		if(m_labTipL != null)
			m_labTipL.Destroy();
		
		if(m_labTipR != null)
			m_labTipR.Destroy();
		if(m_lChannel != null)
			m_lChannel.Destroy();
		
		if(m_btnPartItem != null)
		{
			for(int i = 0 ; i < m_btnPartItem.Length ; i++)
			{
				if(m_btnPartItem[i] != null)
					m_btnPartItem[i].Destroy();
			}
			m_btnPartItem = null;
		}
		m_rBtnMax = null;
		m_rBtnMin = null;
		
		base.clear();		
	}
}
