/*
 * Character naming screen. PreLoad builds the widgets and pre-fills the name field with the device
 * name filtered through onChanged, or "MyBike" if nothing survives the filter. Confirm sends a
 * create-character request and switches to a waiting state, in which Update polls network messages
 * and moves to the main or login screen. The text field and confirm button are registered in that
 * order, so bike input moves the selection between indexes 0 and 1.
 */
using UnityEngine;
using System.Text;

public class GUICreateAvatar_Name : GUIBase
{
	private enum eGUIName
	{
		BG,
		TITLE,
		TEXT_FIELD,
		COMFIRM,	// 	COMFIRM
		COMMENTBG,
		COMMENT,
		NUM,
	}

	private enum eState
	{
		IDLE,
		WAIT_CHAR_SHOW,
	}

	/// <summary>
	/// The limit is in UTF-8 bytes, enforced by onChanged, not in characters.
	/// </summary>
	private const int m_ciMaxName = 24;
	private eState m_eState = eState.IDLE;

	private GUIPartTitle		m_title = null;
	private GUITextField		m_tfName = null;
	private GUIButton		m_bConfirm = null;
	//	NEW UI
	private GUIPartBg		m_lBg = null;
	private GUILabel		m_lCommentBG = null;
	private GUILabel		m_lComment = null;

	/// <summary>
	/// Space is among the removed characters, so names cannot contain spaces.
	/// </summary>
	string[] arcInvalidChars =  { "~", "`", "!", "@", "#", "$", "%", " ", "^", "&", "*", "-", "_", "=", "+", "\\", "|", ";", ":", "\"", ",", ".", "/", "\'" };


	public GUICreateAvatar_Name()
	{
	}

	public override void PreLoad()
	{
		m_eType = eGUIType.CREATE_AVATAR_NAME;    
		base.Awake();

		GUIData[] datas = GUIManager.getGUIData(m_eType);
		if(datas != null && datas.Length >= (int)eGUIName.NUM)
		{
			m_title = new GUIPartTitle(datas[(int)eGUIName.TITLE].iTextIndex);

			string szName  = SystemInfo.deviceName;

			//	Check name
			szName	= onChanged(szName);
			if(szName == null || szName.Length == 0)
			{
				szName = "MyBike";
			}
			m_tfName = new GUITextField(datas[(int)eGUIName.TEXT_FIELD].rect, szName, m_ciMaxName,
			                            datas[(int)eGUIName.TEXT_FIELD].szStyleName, null,
                                        onChanged,
                                        TouchScreenKeyboardType.Default
                                        );

			m_bConfirm = new GUIButton(datas[(int)eGUIName.COMFIRM], m_eType);
				//	new UI
			m_lBg = new GUIPartBg(datas[(int)eGUIName.BG], m_eType);
			m_lCommentBG	= new GUILabel(datas[(int)eGUIName.COMMENTBG], m_eType);
			m_lComment		= new GUILabel(datas[(int)eGUIName.COMMENT], m_eType);


			// Only these two widgets are selectable; the confirm button plays the confirm sound
			// when clicked.
			registerGUIUtility(m_tfName );
			registerGUIUtility(m_bConfirm, confirm,	eSoundID.UI_CONFIRM);
		}
	}

	void OnEnable()
    {
		m_eState = eState.IDLE;

		// Selects the text field on each enable.
		setControlIndex(0);
	}


	void OnGUI()
    {
		m_lBg.draw();
		m_title.draw();	

		m_lCommentBG.draw();
		m_lComment.draw();

		m_tfName.draw();


		m_bConfirm.draw();

		// Passing false focuses the selected widget without drawing the selection box.
		setGUIFocus(false);
	}

	protected override void	OnCancelPushed()
    {
		GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
	}

	private void cancel(int iUtilityFeedBack)
	{
		OnCancelPushed();
	}

	private void confirm(int iUtilityFeedBack)
	{
		NetProtocol.kC2S_CreateChar.zCharName = m_tfName.Text;
		// Unity's integer Random.Range excludes its upper bound, so btCamp is always 1 and usModel
		// is 1 or 2.
		NetProtocol.kC2S_CreateChar.btCamp = (byte)Random.Range(1, 2);
		NetProtocol.kC2S_CreateChar.usModel = (ushort)Random.Range(1, 3);
		NetProtocol.kC2S_CreateChar.Log();
		Debug.Log(NetProtocol.kC2S_CreateChar.ToString());
		Main.m_kNetBase.SendGameMessage(NetProtocol.kC2S_CreateChar);

		// Update now polls for the server's reply.
		m_eState = eState.WAIT_CHAR_SHOW;
	}

    
	private string onChanged(string szText)
    {
		//	remove invalid chars
		if(szText != null)
		{
            // Runs both on the device name and as the field's change callback.
            foreach (string szInvaildChar in arcInvalidChars)
            {
                szText = szText.Replace(szInvaildChar, string.Empty);
            }
        }

        //  檢查長度
        while (System.Text.Encoding.UTF8.GetBytes(szText).Length > m_ciMaxName)
        {
            // Trims one character at a time until the UTF-8 size fits: ten 3-byte CJK characters
            // (30 bytes) drop to eight (24 bytes).
            szText = szText.Substring(0, szText.Length - 1);
        }
	

		return szText;
	}

	void Update()
    {
		if(m_eState == eState.WAIT_CHAR_SHOW)
		{
			MsgBase	kMsg = Main.getNetMsg();
			if(kMsg != null)
            {
				Debug.LogWarning("NAME Update + " + kMsg.m_sType + " " + GUIManager.getInstance.ECurrentGUIType);

				// Type 201 switches to the main screen and type 1 back to login; any other type
				// leaves the screen waiting.
				if(kMsg.m_sType == 201)
				{
					GUIManager.getInstance.enableGUI(eGUIType.MAIN);
					m_eState = eState.IDLE;
				}
				else if(kMsg.m_sType == 1)
				{
					GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
					m_eState = eState.IDLE;
				}
			}
		}
		// Bike buttons are handled in every state.
		checkBikeInput();
	}

	public override void disableClear ()
	{
		m_tfName.Destroy();

		destroyGUIPartTitle(ref m_title);
		destroyGUIPartBg(ref m_lBg);

		destroyGUILabel(ref m_lComment);
		destroyGUILabel(ref m_lCommentBG);

		destroyGUIButton(ref m_bConfirm);

		base.clear();
	}
}
