using UnityEngine;

//! WIN 1920 * 1080
//! 系統選項畫面(操作說明頁)
public class GUISysManual : GUIBase
{
    private GUILabel m_lCtr; //儲存ctr資訊
    private GUILabel m_lCtrGame; //儲存游戲內ctr資訊
    /// <summary>
    /// false shows only the lobby controls page; true also shows the in-game controls page.
    /// </summary>
    private bool m_bCtrPage = false; //false 在大廳

    private enum eGUIName
    {
        BG_CTR,
        BG_CTRGAME,
        NUM,
    }

    // Use this for initialization
    private void Start()
    {
    }

    //! 讀取圖像檔 preload[in GUIManager]
    public override void PreLoad()
    {
        m_eType = eGUIType.SYS_MANUAL;
        Awake();
        GUIData[] data = GUIManager.getGUIData(m_eType);

        if (null != data && data.Length >= (int)eGUIName.NUM)
        {
            m_lCtr = new GUILabel(data[(int)eGUIName.BG_CTR], m_eType);
            m_lCtrGame = new GUILabel(data[(int)eGUIName.BG_CTRGAME], m_eType);
        }
    }


    private void OnEnable()
    {
        // Every time this screen is opened it starts on the lobby page.
        m_bCtrPage = false; //預設先顯示比較基礎的在大廳操作
    }
    

    private void Update()
    {
        //將機車輸入導向GUI的按鈕輸入
        checkBikeInput();
    }

    //! gui 畫面呈現
    private void OnGUI()
    {
        // Drawn with no null check, so PreLoad must have built the labels before OnGUI runs.
        m_lCtr.draw(); //先書大廳操作

        if (m_bCtrPage && m_lCtrGame != null) //如果PAGE 轉true 才顯示此GUI
            m_lCtrGame.draw();
    }

    //back    
    private void setPage() //double back 
    {
        m_bCtrPage = !m_bCtrPage; //旗標相反
    }

    protected override void OnUpPushed() //和倒數一樣 down
    {
        OnDownPushed();
    }

    protected override void OnRLeftPushed() //和倒數一樣 down
    {
        OnDownPushed();
    }

    protected override void OnRUpPushed() //和倒數一樣 down
    {
        OnDownPushed();
    }

    /// <summary>
    /// The first press turns to the in-game page and the second leaves to login. Most other buttons
    /// route here, so they share this two-step behaviour.
    /// </summary>
    protected override void OnDownPushed()
    {
        if (!m_bCtrPage) //如果PAGE 沒轉true 就轉到遊戲內操作頁
            m_bCtrPage = true;
        else //page == true 
            GUIManager.getInstance.enableGUI(eGUIType.LOGIN); //跳前一頁
    }

    //取消
    protected override void OnCancelPushed()
    {
       OnDownPushed();
    }

    //enter
    protected override void OnMiddlePushed()
    {
        PlayConfirmSound();
        OnDownPushed();
    }

    //! 關掉gui需要做的資源回收
    public override void disableClear()
    {
        destroyGUILabel(ref m_lCtr);
        destroyGUILabel(ref m_lCtrGame);
        clear();
    }
}
