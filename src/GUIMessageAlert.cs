/*
 * Timed alert dialog with one visible dismiss button. showMsg sets the text, callback and a
 * deadline in whole seconds. Update runs the callback and disables the component when the deadline
 * passes; before that, the bike's right or down button presses the dismiss button. While enabled,
 * the bike input's button info is switched off and SetIsPingButton false goes to other components
 * on the GameObject. OnDisable restores both.
 */
using UnityEngine;

// GUIMessageAlert UI用法
// 只有確定的時候才回呼
// 若時間到時自動離開系統訊息
public class GUIMessageAlert : GUIBase
{

	public delegate void OnAnswer();
	
	/// <summary>
	/// Set on the first Update that finds bike input and never cleared, so Update switches button
	/// info off only once per component lifetime.
	/// </summary>
	private bool m_bDisableButtonInfo;
	
    private GUILabel m_lBg;							// 白色背景
	private GUIButton m_lBtnBg;						// 白色背景+按鍵
	private GUILabel m_lTitle;						// 標題

    private GUILabel m_lConfirm_text;				// 訊息

	
	// --
    private GUILabel m_lOk_pic;						// 可以的圖
    private GUILabel m_lNo_pic;						// 不的圖
    private GUIButton m_btnOk;						// 可
    private GUIButton m_btnNo;						// 不


    /// <summary>
    /// Called on timeout and on every dismiss path; it takes no answer.
    /// </summary>
    private GUIMessageAlert.OnAnswer m_onAnswer;				// 答案
    private float m_fFadeTime = 2.0f;
    private float m_fStartTime = -1f;
    private float m_fDestroyTime = -1f;
	private enum eGUIName
	{
		BG = 0,							// 背景
        TITLE,							// 標題
        ITEM_ICON,						// 商品
        ITEM_TEXT,						// 商品
        CONFIRM_TEXT,					// 訊息
        OK_PIC,							// 可
        OK_BTN,							// 可
        NO_PIC,							// 不
        NO_BTN,							// 不
		BTNBG,							// 背景＋按鍵
		NUM ,
    }

	public GUIMessageAlert()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}

	public override void Awake ()
    {
        base.Awake();
		
        m_eType = eGUIType.MESSAGE_ALERT;
        GUIData[] aData = GUIManager.getGUIData(m_eType);
        if (aData != null && aData.Length >= (int)eGUIName.NUM)
        {
            m_lBg = new GUILabel(aData[(int)eGUIName.BG], eGUIType.NUM);
            m_lBtnBg = new GUIButton(aData[(int)eGUIName.BTNBG], eGUIType.NUM);
            m_lBtnBg.setOnClick(new GUIUtilityBase.OnClick(onCancelClick),eSoundID.NONE);
            
            m_lTitle = new GUILabel(aData[(int)eGUIName.TITLE], eGUIType.NUM);
            m_lTitle.Text = Language.getString(75);
            
            m_lConfirm_text = new GUILabel(aData[(int)eGUIName.CONFIRM_TEXT], eGUIType.NUM);

            m_lOk_pic = new GUILabel(aData[(int)eGUIName.OK_PIC], eGUIType.NUM);
            m_lNo_pic = new GUILabel(aData[(int)eGUIName.NO_PIC], eGUIType.NUM);
            // The No picture and button borrow the OK picture's texture and the OK button's text,
            // so the one drawn button looks like an OK button.
            m_lNo_pic.Texture = m_lOk_pic.Texture;
            m_btnOk = new GUIButton(aData[(int)eGUIName.OK_BTN], eGUIType.NUM);
            m_btnNo = new GUIButton(aData[(int)eGUIName.NO_BTN], eGUIType.NUM);
            m_btnNo.Text = m_btnOk.Text;
            // Only the No button is registered here; the full-screen background button also routes
            // to onCancelClick.
            registerGUIUtility(m_btnNo, new GUIUtilityBase.OnClick(onCancelClick), eSoundID.NONE);
        }
    }
	
	// 備份資料 
	private bool m_bIsButtonInfoEnabled;
	public void OnEnable()
	{
		if( null != Main.g_bikeInput)
		{
			m_bIsButtonInfoEnabled = Main.g_bikeInput.IsButtonInfoEnabled();
			Main.g_bikeInput.enabledButtonInfo(false);
		}
		gameObject.SendMessage("SetIsPingButton",false, SendMessageOptions.DontRequireReceiver);
	}
	
	public void showMsg(string szMsg,GUIMessageAlert.OnAnswer onAnswer,int iTime)
    {
        m_fStartTime    = Time.time;
		// Example: iTime 5 at Time.time 100 gives a deadline of 105; iTime 0 makes the callback
		// fire on the next Update.
		m_fDestroyTime  = m_fStartTime+iTime;
        m_lConfirm_text.Text = szMsg;
        m_onAnswer = onAnswer;

        enabled = true;
    }

	// Update is called once per frame
	void Update ()
	{
		if( null != Main.g_bikeInput && false == m_bDisableButtonInfo)
		{
			m_bDisableButtonInfo = true;
			Main.g_bikeInput.enabledButtonInfo(false);
		}
        // The initial -1 deadline disables the component at once if it is enabled without showMsg.
        if (m_fDestroyTime <= 0f)
            enabled = false;
		else if(m_fDestroyTime < Time.time)
		{
			if(m_onAnswer != null)
				m_onAnswer();
			enabled = false;
		}
		else if( null != Main.g_bikeInput)
			checkBikeInput();
	}
	
	protected override void checkBikeInput()
	{
		if( Main.g_bikeInput.GetButton( eBikeButton.R_RIGHT ) )
        {
			m_btnNo.click();
		}
		else if( Main.g_bikeInput.GetButton( eBikeButton.R_DOWN ) )
		{
			m_btnNo.click();
		}
	}

	void OnGUI()
	{
        if (m_lConfirm_text != null)
        {
            UnityEngine.GUI.depth = 0;
			UnityEngine.Color kOldGUIcolor = UnityEngine.GUI.color;
			float fAlpha = (m_fDestroyTime-Time.time)/m_fFadeTime;
			fAlpha = 1f;// 暫時
			UnityEngine.GUI.color = new UnityEngine.Color (  1, 1, 1,fAlpha);
			
			// The full-screen button background is drawn first, so the box, title and text lie
			// over it.
			m_lBtnBg.draw();
            m_lBg.draw();
            m_lTitle.draw();

            if (m_lConfirm_text != null)
            {
                m_lConfirm_text.draw();
            }

            if (m_btnNo != null)
            {
                m_btnNo.draw();

            }

            if (m_lNo_pic != null)
            {
                m_lNo_pic.draw(); 
            }

			// Restores the saved color so later OnGUI drawing is not tinted.
			UnityEngine.GUI.color = kOldGUIcolor;
			setGUIFocus(false);
        }
	}
	
	public void OnDisable()
	{
		// 還原
		if( null != Main.g_bikeInput)
			Main.g_bikeInput.enabledButtonInfo(m_bIsButtonInfoEnabled);
		// 通知隱藏的卡筐可以按下？
		gameObject.SendMessage("SetIsPingButton",true, SendMessageOptions.DontRequireReceiver);
	}
	public override void OnDestroy()
	{
        if (m_lBg != null)
        {
            m_lBg.Destroy();
            m_lBg = null;
        }
        if (m_lTitle!= null)
        {
			
            m_lTitle.Destroy();
            m_lTitle = null;
        }
		if (m_lBtnBg!= null)
		{
			
			m_lBtnBg.Destroy();
			m_lBtnBg= null;
		}
        if (m_lConfirm_text != null)
        {
            m_lConfirm_text.Destroy();
            m_lConfirm_text = null;
        }

        if (m_lOk_pic != null)
        {
            m_lOk_pic.Destroy();
            m_lOk_pic = null;
        }

        if (m_lNo_pic != null)
        {
            m_lNo_pic.Destroy();
            m_lNo_pic = null;
        }

        if (m_btnOk != null)
        {
            m_btnOk.Destroy();
            m_btnOk = null;
        }

        if (m_btnNo != null)
        {
            m_btnNo.Destroy();
            m_btnNo = null;
        }
	}

    protected void onOKClick(int iUtilityFeedback)
    {
        m_onAnswer();
        enabled = false;
    }

    protected void onCancelClick(int iUtilityFeedback)
    {
		if(m_onAnswer != null)
			m_onAnswer();
		enabled = false;
    }
	
	protected override void OnRightPushed ()
	{
		OnUpPushed();	// 上下同按鍵
	}
	
	protected override void OnLeftPushed ()
	{
		OnDownPushed(); // 上下同按鍵
	}
	
	protected override void OnMiddlePushed ()
	{
		// Confirm chooses OK only when focus is on the OK button's control index; any other focus
		// dismisses.
		if(m_iCurrentGUI == m_btnOk.ControlIndex)
			onOKClick(m_iCurrentGUI);
		else
			onCancelClick(m_iCurrentGUI);
	}
	
	protected override void OnCancelPushed ()
	{
		onCancelClick( m_iCurrentGUI);
	}
}
