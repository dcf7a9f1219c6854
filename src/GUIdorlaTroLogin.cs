/*
 * Login screen that hands the frame over to a dorlaTroLoginAPI. On enable it turns off main packet
 * handling, then creates and starts the API once the connection manager reports a connection;
 * Update polls the API's state and OnGUI lets it draw. Success restores packet handling, marks the
 * main service authorised and moves to the LOGIN screen; failure discards the API so a new one is
 * built.
 */
using UnityEngine;
//! 登入選擇畫面
public class GUIdorlaTroLogin : GUIBase
{
    bool    m_bAPICreated;
    int     m_iState;
    /// <summary>
    /// OnEnable runs the login setup only while this is true; PreLoad sets it and OnDisable clears
    /// it.
    /// </summary>
    bool    m_bCanStart;
    //**Modify!! 表演賽程式碼**
    dorlaTroLoginAPI   m_kdorlaTroLoginAPI;
    int     m_iGameServiceNo;           //! 儲存遊戲編號       
    //**Modify!! 表演賽程式碼**
    public void SetGameServiceNo(int iGameServiceNo)
    {
        m_iGameServiceNo = iGameServiceNo;
    }

    //! 讀取圖像檔 preload[in GUIManager]
    public override void PreLoad()
    {
        m_bCanStart = true;
    }

    public void OnDisable()
    {
        m_bCanStart = false;
    }

    //! 激活時執行
    public void OnEnable()
    {
        if (!m_bCanStart)
            return;

        Debug.LogError("GUIdorlaTroLogin onenable....");

        //目前GUI ID 
        m_eType = eGUIType.DORLATRO_LOGIN;
        m_bAPICreated = false;
        Awake();

        // Any API left from an earlier run is disposed before a new one can be created.
        DeleteLoginAPI();
        //關掉info
        Main.g_bikeInput.enabledButtonInfo(false);
        //Disable main resolve packet
        IConnectManager pkConnectManager = Main.m_kNetBase.GetConnectManager();
        // Main packet resolving stays off until login succeeds, when Update turns it back on.
        pkConnectManager.EnableResolvePacket(false);

        bool test = pkConnectManager.isConnected();
        Debug.Log("is connect test:" + test.ToString());
        if (test)
        {
            CreateLoginAPI();
            m_bAPICreated = true;
            if (m_kdorlaTroLoginAPI == null)
            {
                Debug.Log("call dorlaTro StartLogin from GUIdorlaTroLogin::OnEnable().....");
            }
            if (m_kdorlaTroLoginAPI != null)
                m_kdorlaTroLoginAPI.StartLogin();            
        } 
     }

    /// <summary>
    /// A login API is created only when the connection manager is the Android one. On other
    /// platforms m_kdorlaTroLoginAPI stays null and the screen stays blank.
    /// </summary>
    private void CreateLoginAPI()
    {
        IConnectManager pkConnectManager = Main.m_kNetBase.GetConnectManager();
        ConnectManagerAndroid pkConnectManagerAndroid = pkConnectManager as ConnectManagerAndroid;
        if (pkConnectManagerAndroid != null)
        {
            System.IntPtr network = pkConnectManagerAndroid.GetNetwork();
            System.IntPtr mainServiceInterface = pkConnectManagerAndroid.GetMainServiceInterface();
            System.IntPtr pDialog = System.IntPtr.Zero;
            m_kdorlaTroLoginAPI = new dorlaTroLoginAPI(network, mainServiceInterface, pDialog, Main.SB_MAIN_SERVICE);
        }
    }

    //! 實行GUI功能callback
    private void Update()
    {
        // Until an API has been created, each frame polls the connection and does nothing else;
        // the flag is set after the attempt even when no API was built, which stops the polling.
        if (!m_bAPICreated)
        {
            IConnectManager pkConnectManager = Main.m_kNetBase.GetConnectManager();
            //檢查目前是否已經連結上伺服器
            bool bIsConnect = pkConnectManager.isConnected();
            if (bIsConnect)
            {
                CreateLoginAPI();
                m_bAPICreated = true;
                if (m_kdorlaTroLoginAPI == null)
                {
                    Debug.Log("call dorlaTro StartLogin from GUIdorlaTroLogin::Update().....");
                }
                if (m_kdorlaTroLoginAPI != null)
                    m_kdorlaTroLoginAPI.StartLogin();
            }
            return;
        }

        //Process dorlaTro login state
        if(m_kdorlaTroLoginAPI == null)
            return;

        // The connecting and logging-in states need no action; only the two final states are
        // handled.
        int iLoginState = m_kdorlaTroLoginAPI.GetStateInt();
        switch(iLoginState)
        {
            case (int)moLoginAPI.eState.CONNECTING:
                break;
            case (int)moLoginAPI.eState.LOGINING:
                break;
            case (int)moLoginAPI.eState.LOGIN_SUCEED:
                Debug.LogError("Receive dorlaTroLoginAPI login succeed state");
                // Authorisation and packet resolving are restored before the screen changes, and
                // the API is disposed last.
                Main.m_kNetBase.SetMainServiceAuth(true);
                //enable Main service resolve packet
                Debug.LogError("Enable NetMain resolve packet");
                Main.m_kNetBase.EnableResolvePacket(true);
                GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
                DeleteLoginAPI();
                break;
            case (int)moLoginAPI.eState.LOGIN_FAILED:
                Debug.LogError("Login Failed");
                // On failure the API is disposed and marked for creation again, so Update starts
                // a new login once the connection is up.
                DeleteLoginAPI();
                m_bAPICreated = false;
                GUIManager.getInstance.enableGUI(eGUIType.DORLATRO_LOGIN);
                break;
        }
    }

    //! gui 畫面呈現
    public void OnGUI()
    {
        if (m_kdorlaTroLoginAPI == null)
            return;

        // Drawing is left entirely to the API, so nothing shows before it exists.
        m_kdorlaTroLoginAPI.UpdateGUI();
    }

    //關掉gui需要做的資源回收
    public virtual void clear()
    {
        // The API is disposed before the base cleanup runs.
        DeleteLoginAPI();
        base.clear();
    }

    //**Modify!! 表演賽程式碼**
    protected void DeleteLoginAPI()
    {
        if (m_kdorlaTroLoginAPI != null)
        {
            m_kdorlaTroLoginAPI.Dispose();
            m_kdorlaTroLoginAPI = null;
        }
    }
    //**Modify!! 表演賽程式碼**
}
