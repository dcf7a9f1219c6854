/*
 * GUIManager is a single MonoBehaviour that keeps GUI screens as components on its own GameObject
 * and switches between them with a loading screen in between. enableGUI starts the loading
 * component, gets or creates the target screen through getGUI, records it in m_eLoadType, resets
 * the m_iLoadNum counter and calls PreLoad. GetTexture requests tagged with that type raise the
 * counter, and OKLoaded lowers it. When the counter reaches zero, through OKLoaded or through
 * Update, loadedGUI enables the new screen. It also loads a GUISkin asset bundle and per-screen
 * tab-separated layout files, scaling both layouts and font sizes from a 1024x768 design. The
 * shared state is static, so Awake must run before any static helper that touches m_instance or
 * m_texLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour 
{
    #region datas to share
    /// <summary>
    /// Font sizes indexed by eFontSize, designed for 1024x768; Awake rewrites these entries in
    /// place. The copy below works because static field initializers run in textual order, so this
    /// array is filled before it is cloned.
    /// </summary>
    public static int[] g_iFontSizes = { 30, 42, 20, 15, 37, 25 };
    private static readonly int[] g_iBaseFontSizes = (int[])g_iFontSizes.Clone();
    public static string g_szNormalFontName = "Arial";
    #endregion

    #region selection box
    private static string g_selectionBoxStyleName = "selectionBox";
    /// <summary>
    /// Set by loadGUISkin once the skin bundle arrives; stays null until then, or if the skin has
    /// no style with that name.
    /// </summary>
    public static GUIStyle g_selectionBoxStyle = null;
    #endregion

    #region SM and SS numbers for global game
    /// <summary>
    /// Digit texture cache: each name such as zType+"3" maps to a slot index in g_numTextures, and
    /// the texture is stored in that slot when it arrives.
    /// </summary>
    private static Dictionary<string, int> g_numNames = null;
    private static List<Texture2D> g_numTextures = null;

    /// <summary>
    /// Registers the ten names zType+"0" to zType+"9" and requests each texture. For a type X on an
    /// empty cache, X0..X9 map to slots 0..9; a second type then gets 10..19. If zType+"0" is
    /// already registered the call returns, so repeated calls do not add duplicate slots. The
    /// requests pass no GUI type, so they raise m_iLoadNum only while m_eLoadType is NUM.
    /// </summary>
    public static void preLoadNum(string zType)
    {
        if (null == g_numNames)
            g_numNames = new Dictionary<string, int>();
        if (null == g_numTextures)
            g_numTextures = new List<Texture2D>();

        if (g_numNames.ContainsKey(zType + "0"))
            return;

        int iIdx = g_numTextures.Count;
        string zFileName = null;
        for (int i = 0; i < 10; i++)
        {
            zFileName = zType + i;
            g_numNames[zFileName] = iIdx;
            GetTexture(eResourceType.GUI_TEXTURE, zFileName, setNumTexture, iIdx);
            // A null placeholder is appended for each request so list positions stay aligned with
            // the indices stored in g_numNames; setNumTexture later overwrites the slot.
            g_numTextures.Add(null);
            iIdx++;
        }
    }

    /// <summary>
    /// Callback given to GetTexture; iIdx is the slot reserved by preLoadNum.
    /// </summary>
    private static void setNumTexture(Texture2D tex, int iIdx)
    {
        g_numTextures[iIdx] = tex;
    }

    /// <summary>
    /// Returns null when the cache was never created or was cleared by ClearAllLoadedTextures, when
    /// the name was never registered, or while its slot still holds the placeholder.
    /// </summary>
    public static Texture2D getNumTex(string zName)
    {
        if (null == g_numNames)
            return null;

        if (!g_numNames.ContainsKey(zName))
            return null;

        return g_numTextures[g_numNames[zName]];
    }
    #endregion

    private static GUIManager m_instance = null;
    private static GUISkin m_guiSkin = null;
    private static Texture2D m_texTitle = null;

    private static TextureLoader m_texLoader = null;
    private static Dictionary<string, WWW> currentWWWs = null;

    private static GUITextPic m_guiTextPic = null;
    private static GUIEmptyLoading m_emptyLoading = null;

    private static Texture2D m_texBg = null;

    /// <summary>
    /// Screen currently being loaded; NUM means none. While it differs from m_eCurrentGUI, Update
    /// keeps trying to finish the switch.
    /// </summary>
    private static eGUIType m_eLoadType = eGUIType.NUM;
    /// <summary>
    /// Outstanding texture requests tagged with m_eLoadType; GetTexture increments it and OKLoaded
    /// decrements it.
    /// </summary>
    private static int m_iLoadNum = 0;

    public static GUIManager getInstance
    {
        get { return m_instance; }
    }

    private bool bDebuging = false;

    private eGUIType m_eCurrentGUI = eGUIType.NUM;

    /// <summary>
    /// Indexes g_iFontSizes directly, so eSize must be from 0 to 5.
    /// </summary>
    public static int getFontSize(eFontSize eSize)
    {
        return g_iFontSizes[(int)eSize];
    }

    /// <summary>
    /// Does nothing unless isDebuging is set; the MESSAGE screen component is created on first use
    /// by getGUI.
    /// </summary>
    public static void showMessage(string szMsg)
    {
        if (!getInstance.isDebuging)
            return;

        GUIMessage msg = m_instance.getGUI(eGUIType.MESSAGE) as GUIMessage;
        if (msg)
        {
            msg.showMsg(szMsg);
        }
        else
        {
            Debug.LogWarning("[GUIManager] get guiMsg error, log " + szMsg);
        }
    }

    public static void showTextPic(string szText)
    {
        if (m_guiTextPic == null)
            return;

        m_guiTextPic.setData(szText);
    }

    /// <summary>
    /// Creates the confirm component on first use; if getGUI yields nothing, the message is dropped
    /// without a log.
    /// </summary>
    public static void showConfirmMessage(string szMsg, GUIMessageConfirm.OnAnswer onAnswer, int iTime)
    {
        GUIMessageConfirm msg = m_instance.getGUI(eGUIType.MESSAGE_CONFIRM) as GUIMessageConfirm;
        if (msg)
        {
            msg.showMsg(szMsg, onAnswer, iTime);
        }
    }

    public static void showAlertMessage(string szMsg, GUIMessageAlert.OnAnswer onAnswer, int iTime)
    {
        GUIMessageAlert msg = m_instance.getGUI(eGUIType.MESSAGE_ALERT) as GUIMessageAlert;
        if (msg)
        {
            msg.showMsg(szMsg, onAnswer, iTime);
        }
    }		  

    /// <summary>
    /// Uses the smaller of the width and height ratios, so text fits on both axes. On 1920x1080 the
    /// ratios are 1.875 and 1.40625, so fRate is 1.40625 and a base size of 30 becomes round(42.19)
    /// = 42. m_instance is set first because the static helpers reach the instance through it.
    /// </summary>
    public void Awake()
    {
        m_instance = this;
        float fWidthRate = Screen.width / 1024.0f;
        float fHighRate = Screen.height / 768.0f;
        float fRate;
        if (fWidthRate <= fHighRate)
            fRate = fWidthRate;
        else
            fRate = fHighRate;

        for (int i = 0; i < g_iFontSizes.Length; i++)
        {
            // The static array is rescaled from the original sizes, so each run of Awake gives
            // the same values for the same screen.
            g_iFontSizes[i] = (int)Mathf.Round(g_iBaseFontSizes[i] * fRate);
        }
        currentWWWs = new Dictionary<string, WWW>();
        StartCoroutine(loadGUISkin());
        // One slot per eGUIType; NUM is the array length, so getGUI(NUM) falls outside the array
        // and returns null.
        m_guis = new GUIBase[(int)eGUIType.NUM];
        m_texLoader = m_instance.gameObject.AddComponent<TextureLoader>();
    }

    private GUIBase[] m_guis = null;

    public void setTitleTex(Texture2D tex, int iIndex)
    {
        m_texTitle = tex;
    }
    public static Texture2D getTitleTex()
    {
        return m_texTitle;
    }
    public static Texture2D getCountTex(char sIdx)
    {
        if (null == m_guiTextPic)
            return null;
        return m_guiTextPic.getCharTex(sIdx);
    }

    /// <summary>
    /// Counts a request only when its GUIType equals m_eLoadType. Each counted request must be
    /// matched by an OKLoaded call with the same type, or the switch waits until the counter
    /// returns to zero.
    /// </summary>
    public static void GetTexture(eResourceType eType, string szImg, TextureLoader.SetIndexedTexture kFun, int iIndex, eGUIType GUIType = eGUIType.NUM)
    {
        if (m_eLoadType == GUIType)
            ++m_iLoadNum;
        m_texLoader.coroutineGetTexture(GUIType, eType, szImg, kFun, iIndex);
    }

    /// <summary>
    /// When the last counted request for the screen being loaded completes, finishes the switch at
    /// once instead of waiting for Update. Calls tagged with any other type are ignored.
    /// </summary>
    public static void OKLoaded(eGUIType GUIType, string m_szName)
    {
        if (m_eLoadType == GUIType)
        {
            --m_iLoadNum;

            if (m_iLoadNum == 0)
            {
                getInstance.loadedGUI();
            }
        }
    }

    public static Texture2D BgTex
    {
        set { m_texBg = value; }
        get { return m_texBg; }
    }

    public void OnDestroy()
    {
        StopCoroutine("getTexture");
        Destroy(m_texLoader);
    }

    /// <summary>
    /// Disables the current screen and lets it clear its own data. Both types are then set to NUM,
    /// so Update sees them equal and stays idle until the next enableGUI.
    /// </summary>
    public void disableGUI()
    {
        Debug.LogError("disableGUI!");
        GUIBase xOld = getGUI(m_eCurrentGUI);
        if (null != xOld)
        {
            xOld.enabled = false;
            xOld.disableClear();
        }
        m_eCurrentGUI = eGUIType.NUM;
        m_eLoadType = eGUIType.NUM;
    }

    /// <summary>
    /// Refuses to switch while the loading component is enabled, and ignores the current type and
    /// NUM. m_eCurrentGUI keeps the old screen until loadedGUI runs. If getGUI yields no screen,
    /// the loading screen has already been started and m_eLoadType is not set to eType.
    /// </summary>
    public void enableGUI(eGUIType eType)
    {
        Debug.LogWarning(m_eCurrentGUI + " to " + eType);

        if (isLoading())
        {
            Debug.Log(m_eLoadType + " Preload not finish yet!");
            return;
        }
        else if (eType == m_eCurrentGUI)
            Debug.Log("ignore " + eType + " reactive");
        else if (eType == eGUIType.NUM)
        {
            Debug.LogWarning(" ignore enableGUI eGUIType.NUM!! ");
        }
        else
        {
            startLoading();

            // Drops textures held by the loader before the new screen requests its own.
            if (null != m_texLoader)
                m_texLoader.clear();

            GUIBase xNew = getGUI(eType);
            if (null != xNew)
            {
                xNew.enabled = false;
                m_eLoadType = eType;
                // The counter is reset before PreLoad so every tagged request PreLoad makes is
                // counted for this screen only.
                m_iLoadNum = 0;
                xNew.PreLoad();
                xNew.SetIsPingButton(false);
                // The old screen is disabled only after the new one has begun preloading.
                xNew = getGUI(m_eCurrentGUI);
                if (null != xNew)
                {
                    xNew.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Hides the loading screen and enables the screen that was loading. If that screen cannot be
    /// obtained, the else branch makes both types equal so Update stops retrying.
    /// </summary>
    public void loadedGUI()
    {
        Debug.Log(m_eCurrentGUI + " loadedGUI OK " + m_eLoadType);

        if (0 != m_eLoadType)
            stopLoading();
        GUIBase xNew = getGUI(m_eLoadType);
        if (null != xNew)
        {
            xNew.SetIsPingButton(true);
            xNew.enabled = true;
            m_eCurrentGUI = m_eLoadType;
        }
        else
            m_eLoadType = m_eCurrentGUI;
    }

    /// <summary>
    /// The hanger component exists here only if getGUI created it, either in this call or earlier.
    /// If enableGUI returned early and the component was never created, the flag is not set.
    /// </summary>
    public void EnterHanger(bool bFromMap = false)
    {
        enableGUI(eGUIType.ROOM_HANGER);
        GUIRoomHanger hanger = m_guis[(int)eGUIType.ROOM_HANGER] as GUIRoomHanger;
        if (null != hanger)
            hanger.isFromMap = bFromMap;
    }

    /// <summary>
    /// Fallback completion. When a switch is pending and no counted requests remain, including zero
    /// or below, the screen is enabled. This covers a PreLoad that requests no tagged textures: the
    /// counter stays 0 and the switch finishes on the next frame.
    /// </summary>
    public void Update()
    {
        if (m_eCurrentGUI == m_eLoadType)
            return;
        if (0 < m_iLoadNum)
            return;
        loadedGUI();
    }

    /// <summary>
    /// Returns null and logs a warning when the skin has not loaded yet, or when the name is null,
    /// empty or not in the skin.
    /// </summary>
    public GUIStyle getStyle(string szName)
    {
        if (m_guiSkin && szName != null && szName.Length > 0)
        {
            GUIStyle s = m_guiSkin.FindStyle(szName);
            if (s != null)
            {
                return s;
            }
        }
        Debug.LogWarning("[GUIManager] failed to get GUIStyle " + szName);
        return null;
    }

    /// <summary>
    /// The array entries are left in place. A destroyed Unity object compares equal to null, so
    /// getGUI creates a fresh component the next time it is asked for one.
    /// </summary>
    public void clearAllGUI()
    {
        if (null != m_guis)
        {
            for (int i = 0; i < m_guis.Length; i++)
            {
                if (null != m_guis[i])
                    Destroy(m_guis[i]);
            }

            if (null != m_guiTextPic)
                Destroy(m_guiTextPic);
        }
    }

    // call this function before click back button to main menu in game
    public void ClearAllLoadedTextures(bool bLoadDefaultLoadingTexture = true)
    {
        if (m_texLoader != null)
        {
            m_texLoader.clear();
        }
        g_numNames = null;
        g_numTextures = null;
        m_texBg = null;
        if (bLoadDefaultLoadingTexture && m_emptyLoading != null)
        {
            m_emptyLoading.LoadDefaultBGTexture();
        }
    }

    /// <summary>
    /// Index 0 restores the loading component's default background; any other value loads one fixed
    /// resource texture and sets ShowTexLoading to false. Nothing happens if the loading component
    /// was never created.
    /// </summary>
    public void SetupGameLoadingTexture(int iIndex)
    {
        if (m_emptyLoading == null)
            return;
        if (iIndex == 0)
        {
            m_emptyLoading.LoadDefaultBGTexture();
        }
        else
        {
            Texture2D loaded = Resources.Load("Texture/UI_Loading1") as Texture2D;
            m_emptyLoading.setBgTex(loaded, 0);
            m_emptyLoading.ShowTexLoading = false;
        }
    }

    /// <summary>
    /// Destroys every screen component that is currently disabled, then unloads every tracked asset
    /// bundle with true, which also destroys the assets loaded from it, and empties the dictionary.
    /// </summary>
    public void clearDisabledGUI()
    {
        for (int i = 0; i < m_guis.Length; i++)
        {
            if (null != m_guis[i] && false == m_guis[i].enabled)
                Destroy(m_guis[i]);
        }

        Dictionary<string, WWW>.ValueCollection it = currentWWWs.Values;
        foreach (WWW www in it)
        {
            if (www != null && null != www.assetBundle)
                www.assetBundle.Unload(true);
        }
        currentWWWs.Clear();
    }

    /// <summary>
    /// Lazy factory: each screen is added as a component on the first request and cached in m_guis.
    /// Indices at or beyond the array length, and types without a case, return null and leave the
    /// slot empty. m_eType is stamped on creation so a screen knows its own type.
    /// </summary>
    public GUIBase getGUI(eGUIType eType)
    {
        int iIdx = (int)eType;
        if (m_guis.Length <= iIdx)
        {
            return null;
        }

        if (null == m_guis[iIdx])
        {
            switch (eType)
            {
                case eGUIType.DORLATRO_LOGIN:
                    m_guis[iIdx] = gameObject.AddComponent<GUIdorlaTroLogin>();
                    break;
                case eGUIType.LOGIN:
                    m_guis[iIdx] = gameObject.AddComponent<GUILogin>();
                    break;
                case eGUIType.MAIN:
                    m_guis[iIdx] = gameObject.AddComponent<GUIMain>();
                    break;
                case eGUIType.CREATE_AVATAR_NAME:
                    m_guis[iIdx] = gameObject.AddComponent<GUICreateAvatar_Name>();
                    break;
                case eGUIType.MESSAGE:
                    m_guis[iIdx] = gameObject.AddComponent<GUIMessage>();
                    break;
                case eGUIType.MESSAGE_CONFIRM:
                    m_guis[iIdx] = gameObject.AddComponent<GUIMessageConfirm>();
                    break;
                case eGUIType.MESSAGE_ALERT:
                    m_guis[iIdx] = gameObject.AddComponent<GUIMessageAlert>();
                    break;
                case eGUIType.INPUT_CORRECTION_KEYBOARD:
                    m_guis[iIdx] = gameObject.AddComponent<GUIInputCorrection>();
                    break;
                case eGUIType.BIKE_CALIBRATE:
                    m_guis[iIdx] = gameObject.AddComponent<GUIBikeCalibrate>();
                    break;
                case eGUIType.SYS_OPTION:
                    m_guis[iIdx] = gameObject.AddComponent<GUISysOption>();
                    break;
                case eGUIType.SYS_MANUAL:
                    m_guis[iIdx] = gameObject.AddComponent<GUISysManual>();
                    break;
                case eGUIType.PROTOTYPE_GAME:
                    m_guis[iIdx] = gameObject.AddComponent<GUIProtoTypeGame>();
                    break;
                case eGUIType.PART_RESULT:
                    m_guis[iIdx] = gameObject.AddComponent<GUIPartResult>();
                    break;
                case eGUIType.ROOM_PRESTART:
                    m_guis[iIdx] = gameObject.AddComponent<GUIRoomPreStart>();
                    break;
                case eGUIType.ROOM_HANGER:
                    m_guis[iIdx] = gameObject.AddComponent<GUIRoomHanger>();
                    break;
                case eGUIType.ROOM_ACHIEVE:
                    m_guis[iIdx] = gameObject.AddComponent<GUIRoomAchieve>();
                    break;

                case eGUIType.MISSION_BRIEFING:
                    m_guis[iIdx] = gameObject.AddComponent<GUIMissionBriefing>();
                    break;
                default:
                    return null;
            }
            m_guis[iIdx].m_eType = eType;
        }
        return m_guis[iIdx];
    }

    // input gui type, out: guidata list
    private enum GUIFields
    {
        /// <summary>
        /// Column positions in one tab-separated layout line, read by loadGUIData.
        /// </summary>
        NAME = 0,
        X = 1,
        Y = 2,
        W = 3,
        H = 4,
        TEXT = 5,
        ANCHOR = 6,
        STYLE = 7,
        IMAGE = 8,
        CONTENTS = 9,
        TEXTSIZE = 10

    }
    /// <summary>
    /// One entry per eGUIType in enum order, null where the file failed, was empty or could not be
    /// fetched. loadGUIData must run before getGUIData reads it.
    /// </summary>
    private static List<GUIData[]> m_guiDatas = null;
    /// <summary>
    /// Returns the shared cached array, so StretchGUIData and ResetGUIRect change the same GUIData
    /// objects that every caller holds.
    /// </summary>
    public static GUIData[] getGUIData(eGUIType eType)
    {
        int iIdx = (int)eType;
        if (iIdx >= 0 && iIdx < m_guiDatas.Count)
        {
            return m_guiDatas[iIdx];
        }
        else
        {
            Debug.LogWarning("[GUIManager] getting guidata error " + eType + " " + iIdx + "/" + m_guiDatas.Count);
        }
        return null;
    }

    /// <summary>
    /// Polls once per frame until the download finishes, then takes the bundle's main asset as the
    /// skin. Errors and a missing bundle are only logged, so getStyle keeps returning null
    /// afterwards.
    /// </summary>
    private IEnumerator loadGUISkin()
    {
        string szWWWPath = WWWManager.getWWWLoadingPath(eResourceType.GUI_DATA, "gameguiskin", eAssetType.NUM);
        WWW www = new WWW(szWWWPath);
        if (null == www)
        {
            Debug.LogWarning("[GUIManager] null www");
            yield break;
        }

        while (false == www.isDone)
            yield return false;

        if (null == www.error)
        {
            if (null == www.assetBundle)
            {
                Debug.LogWarning("[GUIManager] null assetBundle");
            }
            else
            {
                m_guiSkin = www.assetBundle.mainAsset as GUISkin;
                Debug.Log(www.assetBundle.mainAsset  + " " + m_guiSkin);
                if (m_guiSkin)
                {
                    g_selectionBoxStyle = getStyle(g_selectionBoxStyleName);
                }
            }
        }
        else
        {
            Debug.LogWarning("[GUIManager] loading skin error = " + www.error);
        }

        yield return true;
    }

    /// <summary>
    /// Loads one file per eGUIType in sequence and waits frame by frame for each. It appends
    /// exactly one entry per type, so the list index matches the enum value. For example, on a
    /// 2048x1536 screen the line "btn 100 50 200 40 7 4" (tab-separated) gives rect
    /// (200,100,400,80), iTextIndex 7 and anchor MiddleCenter.
    /// </summary>
    public static IEnumerator loadGUIData()
    {
        m_guiDatas = new List<GUIData[]>();
        for (int j = 0; j < (int)eGUIType.NUM; j++)
        {
            eGUIType eType = (eGUIType)j;
            List<GUIData> tmpList = new List<GUIData>();
            string szWWWPath = WWWManager.getWWWLoadingPath(eResourceType.GUI_DATA, eType.ToString(), eAssetType.TEXT);
            WWW www = new WWW(szWWWPath);
            Debug.LogWarning("[GUIManager] loading data path = " + szWWWPath);
            if (null == www)
            {
                Debug.LogWarning("[GUIManager] null www " + szWWWPath);
                m_guiDatas.Add(null);
                continue;
            }

            while (false == www.isDone)
                yield return false;

            if (null != www.error)
            {   // failed to load file
                m_guiDatas.Add(null);
            }
            else
            {
                string szContext = www.text;
                if (szContext == null || szContext.Length == 0)
                {
                    m_guiDatas.Add(null);
                }
                else
                {
                    string[] szLines = szContext.Split('\n');
                    string[] szSplit = null;
                    int[] iTmps = new int[4];
                    float fScreenWidth = Screen.width / 1024.0f;
                    float fScreenHeight = Screen.height / 768.0f;

                    foreach (string szLine in szLines)
                    {
                        GUIData tmp = new GUIData();
                        szSplit = szLine.Split('\t');
                        // Empty lines are skipped without a placeholder, so entry indices count
                        // only non-empty lines.
                        if (szLine.Length == 0)
                        {
                            continue;
                        }
                        // A line with fewer than five columns becomes a null entry, so later
                        // entries keep their positions.
                        if (szSplit.Length >= 5)
                        {
                            if (!int.TryParse(szSplit[(int)GUIFields.X], out iTmps[0]))
                                iTmps[0] = 0;

                            if (!int.TryParse(szSplit[(int)GUIFields.Y], out iTmps[1]))
                                iTmps[1] = 0;

                            if (!int.TryParse(szSplit[(int)GUIFields.W], out iTmps[2]))
                                iTmps[2] = 0;

                            if (!int.TryParse(szSplit[(int)GUIFields.H], out iTmps[3]))
                                iTmps[3] = 0;

                            // rawRect keeps the unscaled file values, so StretchGUIData and
                            // ResetGUIRect can rebuild rect later.
                            tmp.rawRect.x = iTmps[0];
                            tmp.rawRect.y = iTmps[1];
                            tmp.rawRect.width = iTmps[2];
                            tmp.rawRect.height = iTmps[3];

                            // Each axis is scaled by its own ratio, unlike the font sizes, which
                            // use a single uniform rate.
                            tmp.rect = new Rect(iTmps[0] * fScreenWidth, iTmps[1] * fScreenHeight, iTmps[2] * fScreenWidth, iTmps[3] * fScreenHeight);
                        }
                        else
                        {
                            tmpList.Add(null);
                            continue;
                        }
                        // A missing or empty text column gives -1. A present but non-numeric one
                        // leaves iTextIndex at whatever GUIData starts with.
                        if (szSplit.Length >= (int)GUIFields.TEXT + 1 && szSplit[(int)GUIFields.TEXT] != null && szSplit[(int)GUIFields.TEXT].Length > 0)
                        {
                            if (int.TryParse(szSplit[(int)GUIFields.TEXT], out iTmps[0]))
                            {
                                tmp.iTextIndex = iTmps[0];
                            }
                        }
                        else
                        {
                            tmp.iTextIndex = -1;
                        }
                        if (szSplit.Length >= (int)GUIFields.ANCHOR + 1 && szSplit[(int)GUIFields.ANCHOR] != null && szSplit[(int)GUIFields.ANCHOR].Length > 0)
                        {
                            tmp.eTextAnchor = parseTextAnchor(szSplit[(int)GUIFields.ANCHOR]);
                        }
                        if (szSplit.Length >= (int)GUIFields.STYLE + 1 && szSplit[(int)GUIFields.STYLE] != null && szSplit[(int)GUIFields.STYLE].Length > 0)
                        {
                            tmp.szStyleName = szSplit[(int)GUIFields.STYLE];
                        }
                        if (szSplit.Length >= (int)GUIFields.IMAGE + 1 && szSplit[(int)GUIFields.IMAGE] != null && szSplit[(int)GUIFields.IMAGE].Length > 0)
                        {
                            tmp.szImageName = szSplit[(int)GUIFields.IMAGE];
                        }
                        if (szSplit.Length >= (int)GUIFields.CONTENTS + 1 && szSplit[(int)GUIFields.CONTENTS] != null && szSplit[(int)GUIFields.CONTENTS].Length > 0)
                        {
                            // Non-numeric items are dropped, so "3,x,5" gives [3,5].
                            string[] szTextIndexes = szSplit[(int)GUIFields.CONTENTS].Split(',');
                            if (szTextIndexes != null && szTextIndexes.Length > 0)
                            {
                                List<int> tmpList2 = new List<int>();
                                for (int i = 0; i < szTextIndexes.Length; i++)
                                {
                                    if (int.TryParse(szTextIndexes[i], out iTmps[0]))
                                    {
                                        tmpList2.Add(iTmps[0]);
                                    }
                                }
                                tmp.iContentIndexes = tmpList2.ToArray();
                            }
                        }

                        if (szSplit.Length >= (int)GUIFields.TEXTSIZE + 1 && szSplit[(int)GUIFields.TEXTSIZE] != null && szSplit[(int)GUIFields.TEXTSIZE].Length > 0)
                        {
                            if (int.TryParse(szSplit[(int)GUIFields.TEXTSIZE], out iTmps[0]))
                            {
                                // The number is cast without a range check; getFontSize later
                                // indexes g_iFontSizes with it, so it must be from 0 to 5.
                                tmp.eSize = (eFontSize)iTmps[0];
                            }
                        }

                        tmpList.Add(tmp);
                    }
                    m_guiDatas.Add(tmpList.ToArray());
                }
            }
        }
        yield return true;
    }

    #region data utils

    public eGUIType ECurrentGUIType
    {
        get { return m_eCurrentGUI; }
    }

    /// <summary>
    /// Builds in code the same record a layout line would give, but a text value of 0 or less
    /// becomes -1, whereas the file parser keeps 0. The rect is scaled per axis from 1024x768.
    /// </summary>
    public static GUIData CreateGuiData(int x, int y, int width, int height, int text = 0, TextAnchor anchor = TextAnchor.UpperLeft, string style = "", string img = "", string contents = "", int fontsize = 0)
    {
        GUIData data = new GUIData();
        float fScreenWidth = Screen.width / 1024.0f;
        float fScreenHeight = Screen.height / 768.0f;
        int iTmp = 0;
        data.rect = new Rect(x * fScreenWidth, y * fScreenHeight, width * fScreenWidth, height * fScreenHeight);
        if (text > 0)
        {
            data.iTextIndex = text;
        }
        else
        {
            data.iTextIndex = -1;
        }
        data.eTextAnchor = anchor;
        data.szStyleName = style;
        data.szImageName = img;
        if (contents != null && contents.Length > 0)
        {
            string[] szTextIndexes = contents.Split(',');
            if (szTextIndexes != null && szTextIndexes.Length > 0)
            {
                List<int> tmpList2 = new List<int>();
                for (int i = 0; i < szTextIndexes.Length; i++)
                {
                    if (int.TryParse(szTextIndexes[i], out iTmp))
                    {
                        tmpList2.Add(iTmp);
                    }
                }
                data.iContentIndexes = tmpList2.ToArray();
            }
        }
        data.eSize = (eFontSize)fontsize;
        return data;
    }

    /// <summary>
    /// Maps 0 to 8 onto the anchor grid row by row, upper to lower and left to right. Any other
    /// value, or non-numeric input, gives UpperLeft.
    /// </summary>
    private static TextAnchor parseTextAnchor(string szAnchorIndex)
    {
        int iTmp = 0;
        if (null != szAnchorIndex && szAnchorIndex.Length > 0 && int.TryParse(szAnchorIndex, out iTmp))
        {
            switch (iTmp)
            {
                case 0:
                    return TextAnchor.UpperLeft;
                case 1:
                    return TextAnchor.UpperCenter;
                case 2:
                    return TextAnchor.UpperRight;
                case 3:
                    return TextAnchor.MiddleLeft;
                case 4:
                    return TextAnchor.MiddleCenter;
                case 5:
                    return TextAnchor.MiddleRight;
                case 6:
                    return TextAnchor.LowerLeft;
                case 7:
                    return TextAnchor.LowerCenter;
                case 8:
                    return TextAnchor.LowerRight;
            }
        }
        return TextAnchor.UpperLeft;
    }
    #endregion

    #region loading utils
    /// <summary>
    /// True only while the loading component exists and is enabled; enableGUI uses this to reject a
    /// new switch.
    /// </summary>
    public bool isLoading()
    {
        if (null != m_emptyLoading)
        {
            return m_emptyLoading.enabled;
        }
        return false;
    }
    /// <summary>
    /// Reads 0 and ignores writes until startLoading has created the loading component.
    /// </summary>
    public static int LoadingRate
    {
        get
        {
            if (null != m_emptyLoading)
            {
                return m_emptyLoading.getRate();
            }
            return 0;
        }
        set { if (null != m_emptyLoading) m_emptyLoading.setRate(value); }
    }

    public static eGUIType LoadType() { return m_eLoadType; }
    /// <summary>
    /// Besides hiding the loading screen, marks the screen being loaded as current, so Update
    /// afterwards sees equal types and stays idle.
    /// </summary>
    public static void stopLoading()
    {
        if (null != m_emptyLoading)
            m_emptyLoading.enabled = false;
        if (null != m_instance)
        {
            m_instance.m_eCurrentGUI = m_eLoadType;
        }
    }

    private GUIEmptyLoading getEmptyLoading()
    {
        return gameObject.AddComponent<GUIEmptyLoading>();
    }

    /// <summary>
    /// The component is created on first use, and m_eLoadType is set to EMPTY_LOADING only then.
    /// Every call reapplies the current BgTex, so BgTex should be set before loading starts.
    /// </summary>
    public static void startLoading()
    {
        if (null == m_emptyLoading)
        {
            m_emptyLoading = m_instance.getEmptyLoading();
            m_eLoadType = eGUIType.EMPTY_LOADING;
        }
        m_emptyLoading.enabled = true;
        m_emptyLoading.setBgTex(m_texBg,0);
    }
    #endregion

    /// <summary>
    /// Rebuilds every rect from rawRect in place. Stretching scales each axis to fill the screen.
    /// Otherwise newWidth is the width the standard aspect ratio would have at the current height,
    /// and offX is half the leftover width, which centres the layout horizontally; offX is negative
    /// on screens narrower than that ratio.
    /// </summary>
    public static GUIData[] StretchGUIData(eGUIType eType, bool bStretch)
    {
        GUIData[] datas = getGUIData(eType);
        if (datas != null && datas.Length >= 0)
        {
            float offX = 0.0f, scaleW = 1.0f, scaleH = 1.0f;
            if (bStretch)
            {
                scaleW = Screen.width / GameManager.STANDARD_SCREEN_WIDTH;
                scaleH = Screen.height / GameManager.STANDARD_SCREEN_HEIGHT;
            }
            else
            {
                float newWidth = Screen.height * GameManager.STANDARD_SCREEN_WIDTH / GameManager.STANDARD_SCREEN_HEIGHT;
                offX = (Screen.width - newWidth) * 0.5f;
                scaleW = newWidth / GameManager.STANDARD_SCREEN_WIDTH;
                scaleH = Screen.height / GameManager.STANDARD_SCREEN_HEIGHT;
            }
            for (int i = 0; i < datas.Length; i++)
			{
                GUIData gui = datas[i];
                if (null == gui)
                    continue;
                gui.rect = new Rect(gui.rawRect.x * scaleW + offX, gui.rawRect.y * scaleH, gui.rawRect.width * scaleW, gui.rawRect.height * scaleH);
			}
        }
        return datas;
    }

    /// <summary>
    /// Puts every rect back to the raw file coordinates, with no screen scaling.
    /// </summary>
    public static GUIData[] ResetGUIRect(eGUIType eType)
    {
        GUIData[] datas = getGUIData(eType);
        if (null == datas)
            return datas;
        for (int i = 0; i < datas.Length; i++)
        {
            if (null == datas[i])
                continue;
            datas[i].rect = datas[i].rawRect;
        }
        return datas;
    }

    #region Cheat for experiment

    /// <summary>
    /// Gate checked by showMessage; off by default.
    /// </summary>
    public bool isDebuging
    {
        set { bDebuging = value; }
        get { return bDebuging; }
    }
    #endregion

    #region designers try to find problem when click back to main menu(GUIMain)
    /// <summary>
    /// Writes the current type, the loading type and the pending request count in one line.
    /// </summary>
    public void LoadingLog()
    {
        Debug.Log("Loading-Log " + m_eCurrentGUI + " " + m_eLoadType + " "+ m_iLoadNum + " ");
    }
    #endregion

    public delegate void OnConfirm(bool bAns);

    /// <summary>
    /// The getters below read these by position: index 0 is (0,1,1), 1 is (0,1,0.56) and 2 is
    /// black, so reordering the array changes what each getter returns.
    /// </summary>
    private static Color[] m_cColors = new Color[]{
        new Color(0.0f,1,1),
        new Color(0.0f,1,0.56f),
        new Color(0,0,0),
    };
    // 0: cyan 1: gree 2:black
    public static Color cBlueColor { get { return m_cColors[0]; } }
    public static Color cGreenColor { get { return m_cColors[1]; } }
    public static Color cBlockColor { get { return m_cColors[2]; } }
}
