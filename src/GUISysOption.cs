/*
 * System options screen. PreLoad builds the title, background, arrow buttons and two option
 * buttons from layout data, and OnGUI draws them every frame. Each input or click switches to
 * another screen, and cancel returns to login.
 */
using UnityEngine;

//! WIN 1920 * 1080
//! 系統選項畫面
public class GUISysOption : GUIBase
{
    private enum eGUIName
    {
        TITLE,
        BG,
        ARROW_UP,
        ARROW_DOWN,
        ICON_CTR,
        ICON_CORRECT,
        BTN_BG,
        NUM,
    }

    private GUILabel m_title; // 字 SYSTEM OPTION
    private GUIButton m_btnArrowUp; //有關選單相關
    private GUIButton m_btnArrowDown;
    private GUIButton m_OptControl;
    private GUIButton m_OptCurrect;
    private GUIPartBg m_lBg;
    private GUILabel m_lBtnBg; // 底下的橘色框
   
    private enum eCtrlPage //開頭畫面要選哪一項  
    {
        NONE,
        LOBBY,          // 大廳
        GAME,           // 遊戲內
        NUM,             // 數量
    };
    
    // Use this for initialization
    private void Start()
    {
    }

    //! 讀取圖像檔 preload[in GUIManager]
    public override void PreLoad()
    {
        m_eType = eGUIType.SYS_OPTION;
        Awake();
        GUIData[] data = GUIManager.getGUIData(m_eType);

        // With layout data shorter than NUM, no element is built and every draw is skipped, since
        // OnGUI checks each one for null.
        if (null != data && data.Length >= (int)eGUIName.NUM)
        {
            m_title = new GUILabel(data[(int)eGUIName.TITLE], m_eType);
            m_lBg = new GUIPartBg(data[(int)eGUIName.BG], m_eType);
            m_lBtnBg = new GUILabel(data[(int)eGUIName.BTN_BG], m_eType);
            m_btnArrowUp = new GUIButton(data[(int)eGUIName.ARROW_UP], m_eType);
            m_btnArrowDown = new GUIButton(data[(int)eGUIName.ARROW_DOWN], m_eType);

            // The arrows play no sound of their own and forward to the base up and down handlers.
            m_btnArrowUp.setOnClick(onUp, eSoundID.NONE);
            m_btnArrowDown.setOnClick(onDown, eSoundID.NONE);

            m_OptControl = new GUIButton(data[(int)eGUIName.ICON_CTR], m_eType); //透過按下ENTER 機械式去進入畫面
            m_OptCurrect = new GUIButton(data[(int)eGUIName.ICON_CORRECT], m_eType);

            // The two options are registered through the base class with the confirm sound, with
            // onCtrl and onCurrect as their click handlers.
            registerGUIUtility(m_OptControl, onCtrl, eSoundID.UI_CONFIRM);
            registerGUIUtility(m_OptCurrect, onCurrect, eSoundID.UI_CONFIRM);

        }
    }

    void OnEnable()
    {
    }

    private void Update()
    {
        //將機車輸入導向GUI的按鈕輸入
        checkBikeInput();
    }

    //! gui 畫面呈現
    private void OnGUI()
    {
        if (null != m_lBg)
            m_lBg.draw();

        if (null != m_lBtnBg)
            m_lBtnBg.draw();

        if (null != m_btnArrowUp)
            m_btnArrowUp.draw();

        if (null != m_btnArrowDown)
            m_btnArrowDown.draw();

        if (null != m_title)
          m_title.draw();

        if (null != m_OptControl)
            m_OptControl.draw();

        if (null != m_OptCurrect)
            m_OptCurrect.draw();

        // Focus is requested on every OnGUI pass, after all elements are drawn.
        setGUIFocus(true);
    }

    private void onUp(int iUtilityFeedBack)
    {
        OnUpPushed();
    }
    private void onDown(int iUtilityFeedBack)
    {
        OnDownPushed();
    }

    public void onCtrl(int iUtilityFeedBack) {
         GUIManager.getInstance.enableGUI(eGUIType.SYS_MANUAL);// 轉跳的畫面 manual
    }

    private void onCurrect(int iUtilityFeedBack)
    {
        // Clicking the correction option opens the keyboard input correction screen.
        GUIManager.getInstance.enableGUI(eGUIType.INPUT_CORRECTION_KEYBOARD);
    }


    //取消
    protected override void OnCancelPushed()
    {
        GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
    }

    //enter
    protected override void OnMiddlePushed()
    {
        PlayConfirmSound();

        // On enter, m_iCurrentGUI picks the target: the correction option opens bike calibration,
        // and any other focus, including the control option, opens the manual.
        if (m_iCurrentGUI == m_OptCurrect.ControlIndex)
            GUIManager.getInstance.enableGUI(eGUIType.BIKE_CALIBRATE);
        else
            GUIManager.getInstance.enableGUI(eGUIType.SYS_MANUAL);
    }

    //! 關掉gui需要做的資源回收
    public override void disableClear()
    {
        destroyGUIButton(ref m_btnArrowUp);
        destroyGUIButton(ref m_btnArrowDown);
        destroyGUIButton(ref m_OptControl);
        destroyGUIButton(ref m_OptCurrect);

        destroyGUIPartBg(ref m_lBg); //清除 lBg
        destroyGUILabel(ref m_lBtnBg);
        destroyGUILabel(ref m_title);

        // clear runs after each element is destroyed and its field nulled.
        clear();
    }
}
