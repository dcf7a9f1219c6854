/*
 * Bootstraps the client and pumps network messages into shared static state. Awake creates NetBase
 * and connects it to the main and game services. The Start coroutine then waits for resource
 * updates, sets up music, GUI data, language, the bike sensor, input, player, sound and game
 * components in order while raising the loading rate, and opens the login GUI. Each frame, Update
 * pulls received messages, stores them in NetProtocol's static slots and in PlayerData, and parks
 * at most one in m_msg until other code collects it through getNetMsg; it also sends a heartbeat.
 * Most members are static and reach the live object through m_instance, so they need Start to have
 * run.
 */
using System.Collections;
using System;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Lives for the whole session, because Start marks its GameObject DontDestroyOnLoad and the scene
/// loads it triggers do not remove it.
/// </summary>
public class Main : MonoBehaviour
{
    public const int g_iCamLayer1 = 12;
    public const int g_iAllVisibleLayer = 1;

    private const int m_ciStringIDLeaveTooLong = 411;

    static public NetBase m_kNetBase;

    static private BikeSensorSystem2 m_pkMyBikeSystem;
    static private MusicPlayer m_pkMusicPlayer;
    static public SpeechManager m_pkSpeechManager;
    static private BikeInput    m_bikeInput;
    static private SoundManager m_soundManager;

    private DateTime m_fTimeSincePause;
    private bool mm_bShowMenu = false;
    private Language m_language;
    static private eLanguageType m_eLanguageType;
    static private Main m_instance;

    /// <summary>
    /// Both ports are handed to NetBase.Connect in Awake.
    /// </summary>
    public static readonly int SB_MAIN_SERVICE = 15816;
    public static readonly int SB_GAME_SERVICE = 15838;

    private bool m_bStartFinished = false; // Start执行完毕
    /// <summary>
    /// Set together by setTime and used by getGameTime to map server time onto whole Time.time
    /// seconds.
    /// </summary>
    public static uint m_uiServerTimeOffset;
    public static uint m_uiGameTimeOffset;

    /// <summary>
    /// One-message mailbox, filled by Update and emptied by getNetMsg. While it holds a message,
    /// Update reads nothing further from the network.
    /// </summary>
    static MsgBase m_msg;
    static ENetEventID m_eNetEvent;

    /// <summary>
    /// Three character slots created in Start. setAvatarCharList fills slot 0, and
    /// clearAvatarCharList empties them all.
    /// </summary>
    private NetProtocol.S2C_CharList[] g_playerCharLists;

    public static PlayerData g_mainPlayerData;
    public static DataManager m_dataManager;

    private AndroidJavaClass m_dorlaTrosJavaClass;

    static string m_szMsg = string.Empty;

    /// <summary>
    /// Awake runs before the Start coroutine, so the network connection opens before resources are
    /// updated or any GUI exists.
    /// </summary>
    private void Awake()
    {
        m_kNetBase = gameObject.AddComponent<NetBase>();
        m_kNetBase.Connect(SB_MAIN_SERVICE, SB_GAME_SERVICE);
        m_kNetBase.EnableResolvePacket(false); // 不从msg中解析封包
    }

    static public BikeSensorSystem2 g_pkMyBikeSystem
    {
        get { return m_pkMyBikeSystem; }
    }

    static public MusicPlayer g_pkMusicPlayer
    {
        get { return m_pkMusicPlayer; }
    }

    static public BikeInput g_bikeInput
    {
        get { return m_bikeInput; }
    }

    /// <summary>
    /// Forwards to BikeInput, which exists only after Start has added it; calls made earlier are
    /// only logged.
    /// </summary>
    static public void setBikeStyle(eBikeButton eSeat, BikeInput.eBtnStyle eStyle)
    {
        if (null != m_bikeInput)
            m_bikeInput.setButtonStyle(eSeat, eStyle);
        else
            Debug.LogError(" m_bikeInput is null!! " + eSeat + " " + eStyle);
    }

    static public SoundManager g_soundManager
    {
        get { return m_soundManager; }
    }

    static public eLanguageType g_eLanguageType
    {
        get { return m_eLanguageType; }
    }

    static public Main getInstance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Unity calls this on pause and on resume. Textures are flagged for update when the app pauses
    /// and rebuilt when it resumes.
    /// </summary>
    IEnumerator OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
        }
        if (paused == true)
        {
            Debug.Log("OnApplicationPause paused = true");
            SysFontTexture_GUI.SetNeedUpdateTexture();

        }
        else
        {
            Debug.Log("OnApplicationPause paused = false");

            SysFontTexture_GUI.UpdateTextures();

        }
        yield break;
    }

    /// <summary>
    /// Called when S2C_Login arrives. Resetting UserID to 0 makes getMainPlayerData return null and
    /// makes Update ignore G2C_CharProp until G2C_Login sets a new ID. Needs Start to have set
    /// m_instance and g_mainPlayerData.
    /// </summary>
    static public void clearAvatarCharList()
    {
        if (m_instance.g_playerCharLists != null)
        {
            for (int i = 0; i < m_instance.g_playerCharLists.Length; i++)
            {
                m_instance.g_playerCharLists[i] = null;
            }
        }
        g_mainPlayerData.UserID = 0;
        Debug.LogWarning("[Main] clear charshow");
    }

    /// <summary>
    /// iIndex is fixed at 0, so each S2C_CharList overwrites the first of the three slots. The
    /// entry is created on first use and afterwards updated in place through copy. The log then
    /// lists all three slots, printing null for empty ones.
    /// </summary>
    static public void setAvatarCharList(NetProtocol.S2C_CharList data)
    {
        int iIndex = 0;

        if (iIndex >= 0 && iIndex < m_instance.g_playerCharLists.Length)
        {
            if (m_instance.g_playerCharLists[iIndex] == null)
                m_instance.g_playerCharLists[iIndex] = new NetProtocol.S2C_CharList();
            m_instance.g_playerCharLists[iIndex].copy(data);
            Debug.LogWarning("[Main] set charshow iIndex " + iIndex + " " + m_instance.g_playerCharLists[iIndex].zCharName
                + " " + m_instance.g_playerCharLists[iIndex].usModel);

            string szResult = string.Empty;
            for (int i = 0; i < 3; i++)
            {
                if (m_instance.g_playerCharLists[i] != null)
                    szResult += m_instance.g_playerCharLists[i].zCharName + "\t";
                else
                    szResult += "null\t";
            }
            Debug.Log("current player lists " + szResult);
        }
    }

    /// <summary>
    /// The setter appends the current Time.time to the assigned text, but Update replaces m_szMsg
    /// with the bare time every frame.
    /// </summary>
    static public string Log
    {
        get { return m_szMsg; }
        set { m_szMsg = value + " " + Time.time; }
    }

    /// <summary>
    /// Shuts down the GUIs and sound references, then reloads the main scene. Main itself survives
    /// the reload because of DontDestroyOnLoad.
    /// </summary>
    static public void unloadGame()
    {
        GUIManager.getInstance.disableGUI();
        GUIManager.getInstance.clearDisabledGUI();

        if (g_soundManager != null)
        {
            g_soundManager.ClearReferences();
        }

        Application.LoadLevel("main");
        Debug.Log("[Main] unloadGame ");
    }

    // Use this for initialization        
    IEnumerator Start()
    {
        #region #1 Unity相关初始化

        // 防止自动锁
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GL.Clear(true, true, Color.black);
        DontDestroyOnLoad(gameObject);
        // m_instance is assigned here, not in Awake, so the static helpers that use it need Start
        // to have reached this line.
        m_instance = this;

        #endregion

        ResourceUpdater m_Updater = gameObject.AddComponent<ResourceUpdater>();
        // Polls once per frame until ResourceUpdater reports completion, then removes it, so
        // nothing later in the boot loads before resources are current.
        while (!m_Updater.UpdateFinished)
        {
            yield return null;
        }

        Destroy(m_Updater);

        GUIManager _GUIMgr = gameObject.AddComponent<GUIManager>();
        GUIManager.startLoading();
        GUIManager.LoadingRate = 10;
        m_pkMusicPlayer = gameObject.AddComponent<MusicPlayer>();
        // Waits for the music player to initialise from the download server. Playback starts only
        // if that succeeded, and the boot continues either way.
        yield return StartCoroutine(m_pkMusicPlayer.Init(Config.GetDownloadServerURL() + "/interstellar_war"));

        if (m_pkMusicPlayer.IsInitSucceed())
        {
            m_pkMusicPlayer.Play(eMusicName.MUSIC_MAIN, 1f);
            Debug.LogWarning("music start");
        }

        GUIManager.LoadingRate = 20;
        // 初始化网络协议
        NetProtocol.InitProtocol(); // 初始化协议

        yield return StartCoroutine(GUIManager.loadGUIData());
        GUIManager.LoadingRate = 40;

        m_dataManager = gameObject.AddComponent<DataManager>();
        m_language = gameObject.AddComponent<Language>();
        // Loads strings for m_eLanguageType. Update's error alerts look them up later through
        // Language.getString.
        yield return StartCoroutine(m_language.load(m_eLanguageType));
        Debug.Log(g_eLanguageType);

        GUIManager.LoadingRate = 60;

        // Holds the boot here until the bike sensor system reports ready.
        yield return StartCoroutine(ConnectDorlaTro());

        if (null != m_pkMyBikeSystem)
            m_pkMyBikeSystem.SWControlMagnetResist(true);

        m_bikeInput = gameObject.AddComponent<BikeInput>();
        m_bikeInput.enabled = true;

        GUIManager.LoadingRate = 80;

        // from avatar setting scene
        g_playerCharLists = new NetProtocol.S2C_CharList[3];

        //player data
        g_mainPlayerData = gameObject.AddComponent<PlayerData>();

        GUIManager.LoadingRate = 90;

        m_soundManager = gameObject.AddComponent<SoundManager>();
        m_pkSpeechManager = gameObject.AddComponent<SpeechManager>();

        GUIManager.LoadingRate = 99;

        gameObject.AddComponent<GameManager>();

        GUIManager.stopLoading();

        Debug.LogError("Start GUI DORLATRO_LOGIN From Main.cs Start()");
        GUIManager.getInstance.enableGUI(eGUIType.DORLATRO_LOGIN);
        // The login GUI is enabled before the main scene loads. GUIManager sits on this persistent
        // object, so it carries across the load.
        Application.LoadLevel("main");
    }

    /// <summary>
    /// Polls GetStatus once per frame. Statuses 0 and 1 keep waiting, 2 ends the loop and turns on
    /// magnet resistance, and 3 re-initialises the device and keeps waiting.
    /// </summary>
    IEnumerator ConnectDorlaTro()
    {
        Debug.Log("start connecting dorlatro");

        m_pkMyBikeSystem = gameObject.AddComponent<BikeSensorSystem2>();
        m_pkMyBikeSystem.InitDevice(("YOUR_DEVELOPER_KEY"));

        int iStatus = 0;
        bool bSystemReady = false;
        while (bSystemReady == false)
        {
            iStatus = m_pkMyBikeSystem.GetStatus();
            switch (iStatus)
            {
                case 0:
                    yield return null;
                    break;
                case 1:

                    yield return null;
                    break;
                case 2:
                    bSystemReady = true;
                     m_pkMyBikeSystem.SWControlMagnetResist(true);
                    break;
                case 3:
                    Debug.LogError("DorlaTro Auth Failed, maybe due to network issue, restart bike system");
                    m_pkMyBikeSystem.InitDevice(("YOUR_DEVELOPER_KEY"));
                    Debug.LogError("MyBikeSystem2 InitDevice Called.");
                    yield return null;
                    break;
            }
        }
    }

    /// <summary>
    /// Tears down the GUI first, then turns magnet resistance off before the bike system is stopped
    /// and destroyed, and disconnects the network last.
    /// </summary>
    void OnDestroy()
    {
        Destroy(GUIManager.getInstance);

        if (null != m_pkMyBikeSystem)
        {
            m_pkMyBikeSystem.SWControlMagnetResist(false);
            m_pkMyBikeSystem.StopAll();
            Destroy(m_pkMyBikeSystem);
        }

        m_language = null;

        m_kNetBase.Disconnect();
    }

    /// <summary>
    /// Callback for the kick alert: returns to the login screen and turns off the bike button info.
    /// </summary>
    private void onConfirmReLogin()
    {
        GUIManager.getInstance.disableGUI();
        GUIManager.getInstance.enableGUI(eGUIType.LOGIN);

        g_bikeInput.enabledButtonInfo(false);
    }

    void Update()
    {
        MsgBase msg = null;
        // The loop stops at the first parked message, so a frame makes at most 50 reads and leaves
        // at most one message waiting for getNetMsg.
        for (int i = 0; i < 50; i++)// 每次最多处理50条数据
        {
            if (m_msg != null)
                break;

            msg = m_kNetBase.GetNCMessage();
            if (msg != null)
            {
                eNetProtocolType eType = (eNetProtocolType)msg.m_sType;
                // G2C_Move messages are not logged.
                if (eType != eNetProtocolType.G2C_Move)
                {
                    Debug.LogWarning("-- get msg " + eType + " " + msg.m_sType + " " + m_msg);
                    msg.Log();
                }
                // S2C_Login, S2C_CharList and G2C_Speech are stored without parking, so the loop
                // keeps reading after them. Every other type is parked in m_msg.
                if (eType == eNetProtocolType.S2C_Login)
                {
                    NetProtocol.kS2C_Login = msg as NetProtocol.S2C_Login;
                    clearAvatarCharList();
                }
                else if (eType == eNetProtocolType.S2C_CharList)
                {
                    NetProtocol.kS2C_CharList = msg as NetProtocol.S2C_CharList;
                    setAvatarCharList(NetProtocol.kS2C_CharList);

                }
                else if (eType == eNetProtocolType.G2C_Login)
                {
                    NetProtocol.kG2C_Login = msg as NetProtocol.G2C_Login;

                    // Login成功
                    // 角色属性

                    if (null != g_mainPlayerData)
                    {
                        // Init reads the character list stored by an earlier S2C_CharList, so that
                        // message must arrive before G2C_Login.
                        g_mainPlayerData.Init(NetProtocol.kS2C_CharList);
                        // 设置信息
                        g_mainPlayerData.UserID = (int)NetProtocol.kG2C_Login.iID;
                        g_mainPlayerData.Gold = NetProtocol.kG2C_Login.iGold;
                        g_mainPlayerData.HDoor = NetProtocol.kG2C_Login.usHDoor;
                        g_mainPlayerData.MyStar = NetProtocol.kG2C_Login.usStar;

                        g_mainPlayerData.setLv(NetProtocol.kG2C_Login);
                        Debug.LogWarning("Get g_mainPlayerData!!!" + g_mainPlayerData.UserID);
                    }
                    else
                    {
                        Debug.LogError("NO g_mainPlayerData!!!"); 
                    }
                    m_msg = msg;
                }

                else if (eType == eNetProtocolType.Res_ErrCode)
                {
                    NetProtocol.kRes_ErrCode = msg as NetProtocol.Res_ErrCode;
                    eErrCode eCode = (eErrCode)NetProtocol.kRes_ErrCode.sErrorId;
                    Debug.LogWarning("[!] Res_ErrCode " + eCode.ToString());
                    if (eCode == eErrCode.KICK_CON)
                    {
                        // The string id is 399 minus the error id, so sErrorId 5 selects string
                        // 394. For KICK_CON, confirming the alert returns the player to login
                        // through onConfirmReLogin.
                        GUIManager.showAlertMessage(Language.getString(399 - NetProtocol.kRes_ErrCode.sErrorId), onConfirmReLogin, 8);
                        GUIManager.getInstance.enableGUI(eGUIType.LOGIN);
                    }
                    else
                    {
                        GUIManager.showAlertMessage(Language.getString(399 - NetProtocol.kRes_ErrCode.sErrorId), null, 8);

                    }
                    m_msg = msg;
                }

                else if (eType == eNetProtocolType.G2C_Speech)
                {
                    NetProtocol.kG2C_Speech = msg as NetProtocol.G2C_Speech;
                    if (NetProtocol.kG2C_Speech != null)
                    {
                        Debug.Log("----- Got Speech Protocol from: " + NetProtocol.kG2C_Speech.iID);
                    }
                }
                else if (eType == eNetProtocolType.G2C_CharProp)
                {
                    NetProtocol.kG2C_CharProp = msg as NetProtocol.G2C_CharProp;
                    if (NetProtocol.kG2C_CharProp != null)
                    {
                        Debug.Log("------------ get prop -------------------");
                        // Property updates apply only after G2C_Login has given the player a
                        // positive UserID.
                        if (g_mainPlayerData.UserID > 0)
                        {
                            switch ((eCharProp)NetProtocol.kG2C_CharProp.btType)
                            {
                                case eCharProp.GoldProp:
                                    g_mainPlayerData.Gold = NetProtocol.kG2C_CharProp.iValue;

                                    break;
                                case eCharProp.StarProp:
                                    g_mainPlayerData.MyStar = NetProtocol.kG2C_CharProp.iValue;

                                    break;
                                case eCharProp.DoorProp:
                                    // Door and model values are narrowed to ushort.
                                    g_mainPlayerData.HDoor = (ushort)NetProtocol.kG2C_CharProp.iValue;

                                    break;
                                case eCharProp.ModelProp:
                                    g_mainPlayerData.Model = (ushort)NetProtocol.kG2C_CharProp.iValue;

                                    break;
                            }
                        }

                    }
                    m_msg = msg;
                }

                else
                {
                    m_msg = msg;
                }
            }
        }

        // 发送心跳
        if (Time.time > m_kNetBase.m_fNextSendTime)
            m_kNetBase.SendGameMessage(NetProtocol.kC2G_Signal);

        m_szMsg = Time.time.ToString();
    }

    static public void sendQuit()
    {
        NetProtocol.kReq_Quit.btState = 0;
        NetProtocol.kReq_Quit.Log();
        m_kNetBase.SendGameMessage(NetProtocol.kReq_Quit);
    }

    static public void onConfirmFriend(bool bIsConfirm)
    {
        // The reply names the inviter from the last G2C_AskInvite. sAns is 1 to accept and 0 to
        // refuse.
        NetProtocol.kC2G_ResInvite.iFID = NetProtocol.kG2C_AskInvite.iFID;
        if (bIsConfirm)
            NetProtocol.kC2G_ResInvite.sAns = 1;
        else
            NetProtocol.kC2G_ResInvite.sAns = 0;

        NetProtocol.kC2G_ResInvite.Log();
        m_kNetBase.SendGameMessage(NetProtocol.kC2G_ResInvite);
    }

    public static PlayerData getPlayerData
    {
        get { return g_mainPlayerData; }
    }

    public static PlayerData getMainPlayerData
    {
        get
        {
            // Returns null until G2C_Login sets a positive UserID, and again after S2C_Login
            // resets it. getPlayerData returns the object in every case.
            if (g_mainPlayerData.UserID > 0)
                return g_mainPlayerData;

            return null;
        }
    }

    /// <summary>
    /// Uses uint arithmetic. After setTime(1000) at Time.time 12.7 the offsets are 1000 and 12, so
    /// getGameTime(1030) gives 42 and getGameTime(990) gives 2, because the wraparound of 990 -
    /// 1000 cancels when 12 is added.
    /// </summary>
    public static int getGameTime(uint iServerTime)
    {
        Debug.Log(iServerTime + " " + m_uiServerTimeOffset + " " + m_uiGameTimeOffset);
        return (int)(iServerTime - m_uiServerTimeOffset + m_uiGameTimeOffset);
    }

    public static void setTime(uint iServerTime)
    {
        m_uiServerTimeOffset = iServerTime;
        // Time.time is truncated to whole seconds, so 12.7 is stored as 12.
        m_uiGameTimeOffset = (uint)Time.time;

        Debug.Log("set time " + iServerTime + " " + m_uiServerTimeOffset + " gameTime " + m_uiGameTimeOffset + " " + Time.time);
    }

    public static ENetEventID getEventU()
    {
        return m_eNetEvent;
    }

    /// <summary>
    /// Hands over the parked message and clears the slot, which lets Update resume reading on its
    /// next frame.
    /// </summary>
    public static MsgBase getNetMsg()
    {
        MsgBase msg = m_msg;
        m_msg = null;
        return msg;
    }

    /// <summary>
    /// Always returns true; it does not wait for the server's answer.
    /// </summary>
    public static bool requestEnterRoom(eRoomType eType)
    {
        NetProtocol.kC2G_EnterRoom.btRoomType = (byte)eType;
        NetProtocol.kC2G_EnterRoom.Log();
        m_kNetBase.SendGameMessage(NetProtocol.kC2G_EnterRoom);

        return true;
    }
}
