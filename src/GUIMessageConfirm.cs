/*
 * Yes/no dialog that reports the choice through a bool callback, built from the same MESSAGE_ALERT
 * layout data as the alert. showMsg sets the text, callback and a deadline in seconds, and Update
 * answers false and disables the component once that passes. Clicking OK answers true; clicking
 * No, pressing cancel or timing out answers false, and the middle button chooses by focus.
 */
using UnityEngine;

public class GUIMessageConfirm : GUIBase
{
	public delegate void OnAnswer(bool bAns);

    private GUILabel m_lTitle;

    private GUILabel m_lBg;
    private GUILabel m_lConfirm_text;
    private GUILabel m_lOk_pic;

    private GUILabel m_lNo_pic;
	private GUILabel m_lAllBg;	
	
    private GUIButton m_btnOk;
    private GUIButton m_btnNo;
    private GUIMessageConfirm.OnAnswer m_onAnswer;
    private float m_fStartTime = -1f;
    private float m_fDestroyTime = -1f;
    
	
	private enum eGUIName
	{
		BG = 0,
        TITLE,
        ITEM_ICON,
        ITEM_TEXT,
        CONFIRM_TEXT,  

        OK_PIC,
        OK_BTN,
        NO_PIC,
        NO_BTN,
		BTNBG,
        NUM , 
    }

	public GUIMessageConfirm()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}

	public override void Awake ()
    {
        m_eType = eGUIType.MESSAGE_ALERT;
        base.Awake();
		
		GUIData[] aData = GUIManager.getGUIData(m_eType);
        if (aData != null && aData.Length >= (int)eGUIName.NUM)
        {
			
			m_lAllBg = new GUILabel(aData[(int)eGUIName.BTNBG],eGUIType.NUM);
			
            m_lBg = new GUILabel(aData[(int)eGUIName.BG], eGUIType.NUM);
            
            m_lTitle = new GUILabel(aData[(int)eGUIName.TITLE], eGUIType.NUM);

            m_lTitle.Text = Language.getString(76,"確認視窗");
            m_lConfirm_text = new GUILabel(aData[(int)eGUIName.CONFIRM_TEXT], eGUIType.NUM);

            m_lOk_pic = new GUILabel(aData[(int)eGUIName.OK_PIC], eGUIType.NUM);
            m_lNo_pic = new GUILabel(aData[(int)eGUIName.NO_PIC], eGUIType.NUM);

            m_btnOk = new GUIButton(aData[(int)eGUIName.OK_BTN], eGUIType.NUM);
            m_btnNo = new GUIButton(aData[(int)eGUIName.NO_BTN], eGUIType.NUM);
            
            // OK plays the confirm sound on click; No is silent.
            registerGUIUtility(m_btnOk, new GUIUtilityBase.OnClick(onOKClick), eSoundID.UI_CONFIRM);
            registerGUIUtility(m_btnNo, new GUIUtilityBase.OnClick(onCancelClick), eSoundID.NONE);
        }
    }
	
	/// <summary>
	/// Example: iTime 10 at Time.time 50 gives a deadline of 60, after which Update answers false.
	/// </summary>
	public void showMsg(string szMsg,GUIMessageConfirm.OnAnswer onAnswer,int iTime)
    {
        m_fStartTime    = Time.time;
		m_fDestroyTime  = m_fStartTime+iTime;
        m_lConfirm_text.Text = szMsg;
        m_onAnswer = onAnswer;

        enabled = true;
    }

	// Update is called once per frame
	void Update ()
	{
		// The initial -1 deadline disables the component straight away if it was enabled without
		// showMsg.
		if(m_fDestroyTime <= 0f)
            enabled = false;
		else if(m_fDestroyTime < Time.time)
		{
			// A timeout counts as a No answer.
			if(m_onAnswer != null)
				m_onAnswer(false);
			enabled = false;
		}
		else
			checkBikeInput();
	}

	void OnGUI()
	{
        if (m_lConfirm_text != null)
        {

            UnityEngine.GUI.depth = 0;

			// The button background layer is drawn as a plain label here, beneath the box, title
			// and both buttons.
			m_lAllBg.draw();
            m_lBg.draw();
            m_lTitle.draw();
            m_lConfirm_text.draw();

            m_btnOk.draw();
            m_btnNo.draw();

            if (m_lOk_pic != null)
            {
                m_lOk_pic.draw();
            }
            if (m_lNo_pic != null)
            {
                m_lNo_pic.draw();
            }

            m_lConfirm_text.draw();

            setGUIFocus(true);
        }
		
	}
	
	public void OnDisable()
	{
	}
	public override void OnDestroy()
	{
        if (m_lBg != null)
        {
            m_lBg.Destroy();
            m_lBg = null;
        }
		if(m_lAllBg != null)
		{
			m_lAllBg.Destroy();
			m_lAllBg = null;
		}
        if (m_lTitle != null)
        {
            m_lTitle.Destroy();
            m_lTitle = null;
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

    public void onOKClick(int iUtilityFeedback)
    {
        m_onAnswer(true);
        enabled = false;
    }

    /// <summary>
    /// Both handlers call the callback and then disable the dialog, so Update stops and the timeout
    /// cannot answer again.
    /// </summary>
    public void onCancelClick(int iUtilityFeedback)
    {
        m_onAnswer(false);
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
		// The confirm sound plays for either choice made with the middle button, before
		// dispatching by focus.
		PlayConfirmSound();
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
