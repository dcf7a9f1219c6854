/*
 * Builds and runs the mission briefing screen: PreLoad creates the labels, buttons, rank panel and
 * bike preview from layout entries indexed by eGUIName, and OnEnable fills them through
 * SetMissionData each time the screen is shown. OnGUI draws everything every frame, while button
 * clicks and pad keys both end in OnBtnClicked, which switches rooms or loads a level. The target
 * icon loads asynchronously, and CoroutineSetTexture resizes it and moves the count label beside
 * it. m_bHasTarget is shared state, written by SetMissionData and read by OnGUI. disableClear
 * tears the screen down.
 */
using UnityEngine;

public class GUIMissionBriefing : GUIBase
{
    private const int TOTAL_RANK_DATA_SHOW_COUNT = 3;

    /// <summary>
    /// OnBtnClicked casts its integer feedback to this enum, so these values must match what each
    /// registered button reports.
    /// </summary>
    private enum eButtnType
    {
        BTN_BACK = 0,
        BTN_HANGAR,
        BTN_PLAY,
        NUM
    };

    /// <summary>
    /// Each value is an index into the GUIData array from GUIManager.getGUIData, so the order must
    /// match the layout data; NUM doubles as the minimum array length PreLoad accepts.
    /// </summary>
    private enum eGUIName
    {
        TITLE = 0,
        BG,
        LBL_BASE,
        LBL_NAME_TITLE,
        LBL_BRIEFING_TITLE,
        LBL_SCORE_TITLE,
        LBL_TARGET_TITLE,
        LBL_NAME,
        LBL_BRIEFING,
        LBL_SCORE,
        LBL_TARGET_BASE,
        LBL_TARGET_ICON,
        LBL_TARGET_NUM,
        LBL_BACK,
        LBL_HANGAR,
        LBL_PLAY,
        BTN_BACK,
        BTN_HANGAR,
        BTN_PLAY,
        PART_LEVEL_RANK,
        PLANT_BASE,
        LBL_EQUIP,
        LBL_EQUIP_NAME,
        LBL_WEAPON,
        LBL_WEAPON_NAME,
        NUM
    };

    // Label
    GUIPartBg m_bg;
    GUILabel m_lblBase;
    GUILabel m_lblNameTitle;
    GUILabel m_lblBrefingTitle;
    GUILabel m_lblScoreTitle;
    GUILabel m_lblTargetTitle;
    GUILabel m_lblName;
    GUILabel m_lblBrefing;
    GUILabel m_lblScore;
    GUILabel m_lblTargetBase;
    GUILabel m_lblTargetIcon;
    GUILabel m_lblTargetNum;
    GUILabel m_lblBack;
    GUILabel m_lblHangar;
    GUILabel m_lblPlay;

    // Button
    GUIButton m_btnBack;
    GUIButton m_btnHangar;
    GUIButton m_btnPlay;

    // Part
    GUIPartLevelRank m_partLevelRank;

    /// <summary>
    /// Set by SetMissionData and read by OnGUI; while false, the whole target block (base, title,
    /// icon, count) is not drawn.
    /// </summary>
    bool m_bHasTarget = false;

    // Object
    GUIRoomHanger.GUIPlant m_lPlant;

    //track weapon name
    private GUILabel m_lblTitle;
    private GUILabel m_lblWeapon;
    private GUILabel m_lblWeaponName;

    private GUILabel m_lblEquip;
    private GUILabel m_lblEquipName;

    // Function
    #region GUIBase_Functrion
    public override void PreLoad()
    {
        // m_eType must be set first, because the data lookup and every label and button
        // constructor below take it.
        m_eType = eGUIType.MISSION_BRIEFING;

        GUIData[] arrGUIData = GUIManager.getGUIData(m_eType);
        // When layout data is missing or too short, every field stays null; OnGUI then draws
        // nothing and OnEnable skips SetMissionData, because m_lPlant is null.
        if (null == arrGUIData || (int)eGUIName.NUM > arrGUIData.Length)
            return;

        m_lblTitle = new GUILabel(arrGUIData[((int)eGUIName.TITLE)], m_eType);
        m_bg = new GUIPartBg(arrGUIData[((int)eGUIName.BG)], m_eType);
        m_lblBase = new GUILabel(arrGUIData[((int)eGUIName.LBL_BASE)], m_eType);

        m_lblNameTitle = new GUILabel(arrGUIData[((int)eGUIName.LBL_NAME_TITLE)], m_eType);
        // Title and button caption labels use this green tint, and the value labels use pure cyan.
        m_lblNameTitle.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblBrefingTitle = new GUILabel(arrGUIData[((int)eGUIName.LBL_BRIEFING_TITLE)], m_eType);
        m_lblBrefingTitle.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblScoreTitle = new GUILabel(arrGUIData[((int)eGUIName.LBL_SCORE_TITLE)], m_eType);
        m_lblScoreTitle.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblTargetTitle = new GUILabel(arrGUIData[((int)eGUIName.LBL_TARGET_TITLE)], m_eType);
        m_lblTargetTitle.Color = new Color(0.0f, 1.0f, 0.56f);

        m_lblName = new GUILabel(arrGUIData[((int)eGUIName.LBL_NAME)], m_eType);
        m_lblName.Color = new Color(0.0f, 1.0f, 1.0f);
        m_lblBrefing = new GUILabel(arrGUIData[((int)eGUIName.LBL_BRIEFING)], m_eType);
        m_lblBrefing.Color = new Color(0.0f, 1.0f, 1.0f);
        m_lblScore = new GUILabel(arrGUIData[((int)eGUIName.LBL_SCORE)], m_eType);
        m_lblScore.Color = new Color(0.0f, 1.0f, 1.0f);

        m_lblTargetBase = new GUILabel(arrGUIData[((int)eGUIName.LBL_TARGET_BASE)], m_eType);
        m_lblTargetIcon = new GUILabel(arrGUIData[((int)eGUIName.LBL_TARGET_ICON)], m_eType);
        m_lblTargetNum = new GUILabel(arrGUIData[((int)eGUIName.LBL_TARGET_NUM)], m_eType);
        m_lblTargetNum.Color = new Color(0.0f, 1.0f, 1.0f);

        m_lblBack = new GUILabel(arrGUIData[((int)eGUIName.LBL_BACK)], m_eType);
        m_lblBack.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblHangar = new GUILabel(arrGUIData[((int)eGUIName.LBL_HANGAR)], m_eType);
        m_lblHangar.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblPlay = new GUILabel(arrGUIData[((int)eGUIName.LBL_PLAY)], m_eType);
        m_lblPlay.Color = new Color(0.0f, 1.0f, 0.56f);

        m_btnBack = new GUIButton(arrGUIData[(int)eGUIName.BTN_BACK], m_eType);
        // All three buttons share one handler and are told apart only by the feedback value cast
        // to eButtnType.
        registerGUIUtility(m_btnBack, new GUIUtilityBase.OnClick(OnBtnClicked));
        m_btnHangar = new GUIButton(arrGUIData[(int)eGUIName.BTN_HANGAR], m_eType);
        registerGUIUtility(m_btnHangar, new GUIUtilityBase.OnClick(OnBtnClicked));
        m_btnPlay = new GUIButton(arrGUIData[(int)eGUIName.BTN_PLAY], m_eType);
        registerGUIUtility(m_btnPlay, new GUIUtilityBase.OnClick(OnBtnClicked));

        // The rank panel takes only the x and y of its layout rect and ignores the width and
        // height.
        m_partLevelRank = new GUIPartLevelRank(
                arrGUIData[(int)eGUIName.PART_LEVEL_RANK].rect.x,
                arrGUIData[(int)eGUIName.PART_LEVEL_RANK].rect.y);

        m_lblWeapon = new GUILabel(arrGUIData[((int)eGUIName.LBL_WEAPON)], m_eType);
        m_lblWeaponName = new GUILabel(arrGUIData[((int)eGUIName.LBL_WEAPON_NAME)], m_eType);
        m_lblWeaponName.Color = new Color(0.0f, 1.0f, 0.56f);
        m_lblEquip = new GUILabel(arrGUIData[(int)eGUIName.LBL_EQUIP], m_eType);
        m_lblEquipName = new GUILabel(arrGUIData[(int)eGUIName.LBL_EQUIP_NAME], m_eType);
        m_lblEquipName.Color = new Color(0.0f, 1.0f, 0.56f);

        // Default model number, used only when there is no main player data.
        ushort us = 11;

        PlayerData a_cPlayerData = Main.getMainPlayerData;
        playerChar plChar = null;

        if (null != a_cPlayerData)
        {
            us = a_cPlayerData.Model;

            // Model values below 10 are shifted up by 10, so 3 becomes 13 while 12 stays 12.
            if (us < 10)
            {
                us += 10;
            }


            plChar = a_cPlayerData.getChar();
        }
        else
        {
            // The int overload of Random.Range excludes its upper bound, so this adds 0 or 1,
            // giving model 11 or 12 for the stand-alone preview character.
            us += (ushort)Random.Range(0, 2);
            plChar = new playerChar(us);
        }

        // The preview is built from the PLANT_BASE rect and whichever character was chosen above,
        // either the player's own or a newly created one.
        m_lPlant = new GUIRoomHanger.GUIPlant(arrGUIData[(int)eGUIName.PLANT_BASE].rect, ref plChar);
    }

    private void OnEnable()
    {
        // Turns off the bike input button info while this screen is active.
        Main.g_bikeInput.enabledButtonInfo(false);

        // m_lPlant is null if PreLoad bailed out or disableClear has run, so this keeps
        // SetMissionData from writing to labels that were never created.
        if (null != m_lPlant)
            SetMissionData();
    }
    
    /// <summary>
    /// Releases every part PreLoad created. The buttons are only set to null rather than destroyed,
    /// and base.clear runs last, after all the fields are released.
    /// </summary>
    public override void disableClear()
    {
        destroyGUIPartBg(ref m_bg);
        destroyGUILabel(ref m_lblBase);
        destroyGUILabel(ref m_lblNameTitle);
        destroyGUILabel(ref m_lblBrefingTitle);
        destroyGUILabel(ref m_lblScoreTitle);
        destroyGUILabel(ref m_lblTargetTitle);
        destroyGUILabel(ref m_lblName);
        destroyGUILabel(ref m_lblBrefing);
        destroyGUILabel(ref m_lblScore);
        destroyGUILabel(ref m_lblTargetBase);
        destroyGUILabel(ref m_lblTargetIcon);
        destroyGUILabel(ref m_lblTargetNum);
        destroyGUILabel(ref m_lblBack);
        destroyGUILabel(ref m_lblHangar);
        destroyGUILabel(ref m_lblPlay);
        destroyGUILabel(ref m_lblWeapon);
        destroyGUILabel(ref m_lblWeaponName);
        destroyGUILabel(ref m_lblEquip);
        destroyGUILabel(ref m_lblEquipName);

        if (null != m_partLevelRank)
        {
            m_partLevelRank.Destroy();
            m_partLevelRank = null;
        }

        if (null != m_lPlant)
        {
            m_lPlant.Destroy();
            m_lPlant = null;
        }

        destroyGUILabel(ref m_lblTitle);

        m_btnBack = null;
        m_btnHangar = null;
        m_btnPlay = null;

        base.clear();
    }

    private void Update()
    {
        checkBikeInput();
    }

    private void OnGUI()
    {
        
        // Draw order sets layering: the background goes first and later items paint over it, so
        // the buttons sit above their caption labels and the preview and equipment labels come
        // last.
        if (null != m_bg)
            m_bg.draw();
        if (null != m_lblBase)
            m_lblBase.draw();
        if (null != m_lblTitle)
            m_lblTitle.draw();
        if (null != m_lblNameTitle)
            m_lblNameTitle.draw();
        if (null != m_lblBrefingTitle)
            m_lblBrefingTitle.draw();
        if (null != m_lblScoreTitle)
            m_lblScoreTitle.draw();
        if (null != m_lblName)
            m_lblName.draw();
        if (null != m_lblBrefing)
            m_lblBrefing.draw();
        if (null != m_lblScore)
            m_lblScore.draw();
        // The icon and its count are held back until CoroutineSetTexture has delivered a texture,
        // so the count never appears without its icon.
        if (m_bHasTarget)
        {
            if (null != m_lblTargetBase)
                m_lblTargetBase.draw();
            if (null != m_lblTargetTitle)
                m_lblTargetTitle.draw();
            if (null != m_lblTargetIcon && null != m_lblTargetIcon.Texture)
            {
                m_lblTargetIcon.draw();
                if (null != m_lblTargetNum)
                    m_lblTargetNum.draw();
            }
        }
        if (null != m_lblBack)
            m_lblBack.draw();
        if (null != m_lblHangar)
            m_lblHangar.draw();
        if (null != m_lblPlay)
            m_lblPlay.draw();
        
        if (null != m_btnBack)
            m_btnBack.draw();
        if (null != m_btnHangar)
            m_btnHangar.draw();
        if (null != m_btnPlay)
            m_btnPlay.draw();

        if (null != m_partLevelRank)
            m_partLevelRank.Draw();

        if (null != m_lPlant)
            m_lPlant.draw();

        if (null != m_lblWeapon)
            m_lblWeapon.draw();
        if (null != m_lblWeaponName)
            m_lblWeaponName.draw();

        if (null != m_lblEquip)
            m_lblEquip.draw();
        if (null != m_lblEquipName)
            m_lblEquipName.draw();

        // Runs after all drawing on every OnGUI pass.
        setGUIFocus(false);
    }

    protected override void OnUpPushed()
    {
    }

    protected override void OnDownPushed()
    {
    }

    /// <summary>
    /// Pad keys reuse the buttons' click path, so the hangar, back and play keys behave the same as
    /// clicking the matching button.
    /// </summary>
    protected override void OnRUpPushed()
    {
        m_btnHangar.click();
    }

    protected override void OnCancelPushed()
    {
        m_btnBack.click();
    }

    protected override void OnMiddlePushed()
    {
        m_btnPlay.click();
    }
    #endregion

    #region GUIMissionBriefing_Function

    private void OnBtnClicked(int iUtilityFeedBack)
    {
        switch ((eButtnType)iUtilityFeedBack)
        {
            case eButtnType.BTN_BACK:
                {
                    // Going back enables the pre-start screen first and then requests the lobby
                    // room.
                    GUIManager.getInstance.enableGUI(eGUIType.ROOM_PRESTART);
                    Main.requestEnterRoom(eRoomType.LOBBY);
                    break;
                }
            case eButtnType.BTN_HANGAR:
                {
                    GUIManager.getInstance.EnterHanger(true);
                    Main.requestEnterRoom(eRoomType.HANGER);
                    break;
                }
            case eButtnType.BTN_PLAY:
                {
                    PlayerData a_cPlayerData = Main.getMainPlayerData;

                    if (null != a_cPlayerData)
                    {
                        // getNowMap is zero-based and levels start at 1, so map 0 loads level 1;
                        // with no player data, level 1 is also the fallback. This matches the +1
                        // used in SetMissionData.
                        GameManager.GetInstance().LoadLevel(a_cPlayerData.getNowMap() + 1);
                    }
                    else
                    {
                        GameManager.GetInstance().LoadLevel(1);
                    }
                    break;
                }
        }
    }

    private void SetMissionData()
    {
        int iQuizIndex = 0;

        PlayerData a_cPlayerData = Main.getMainPlayerData;
        if (null != a_cPlayerData)
        {
            // Without player data, iQuizIndex stays 0 and quiz 1 is shown; the weapon and gadget
            // labels keep whatever text they already had.
            iQuizIndex = a_cPlayerData.getNowMap();

            if (null != m_lblWeaponName)
                m_lblWeaponName.Text = a_cPlayerData.getWeaponName();

            if (null != m_lblEquipName)
                m_lblEquipName.Text = a_cPlayerData.getGadgetName();
        }
        int iUIIndex = iQuizIndex + 1; //UI 顯示 1~10
        QuizData a_cQuizData = DataManager.getQuizData(iUIIndex);
        // An unknown quiz stops the method here, so the name, briefing, score, m_bHasTarget and
        // rank rows all keep their earlier values.
        if (null == a_cQuizData)
            return;

        // Pads single digits to two characters: index 7 gives "07. " plus the name, and index 10
        // gives "10. " plus the name.
        if (10 > iUIIndex)
            m_lblName.Text = "0" + iUIIndex + ". " + a_cQuizData.szQuizName;
        else
            m_lblName.Text = iUIIndex + ". " + a_cQuizData.szQuizName;

        m_lblBrefing.Text = a_cQuizData.szContext;
        // Only the first entry of iScore is shown.
        m_lblScore.Text = a_cQuizData.iScore[0].ToString();

        string szTargetIcon = a_cQuizData.szTargetIcon;
        // An icon name in the quiz data wins; otherwise collect and mob quizzes fall back to a
        // default icon, and any other type hides the target block.
        if (null == szTargetIcon || 0 == szTargetIcon.Length)
        {
            if (eQuizType.eCollectQ == a_cQuizData.eType)
            {
                szTargetIcon = "icon_collection";
                m_bHasTarget = true;
            }
            else if (eQuizType.eMobQ == a_cQuizData.eType)
            {
                szTargetIcon = "icon_enemy_slain";
                m_bHasTarget = true;
            }
            else
            {
                m_bHasTarget = false;
            }
        }
        else
            m_bHasTarget = true;

        if (m_bHasTarget)
        {
            // For example, iTargetNum 5 shows " x 5".
            m_lblTargetNum.Text = (" x " + a_cQuizData.iTargetNum);

            // The texture arrives later through CoroutineSetTexture; the index passed along is not
            // read by that callback.
            GUIManager.GetTexture(
                eResourceType.GUI_TEXTURE, szTargetIcon, CoroutineSetTexture, (int)eGUIName.LBL_TARGET_ICON);
        }

        // 有假資料的話可以這樣呼叫
        if (null != m_partLevelRank)
        {
            // Fills rows 0 to 2 with fixed values each time the screen is enabled.
            m_partLevelRank.SetRankData(0, 1, string.Empty, 1, "Player1", 12345);
            m_partLevelRank.SetRankData(1, 2, string.Empty, 2, "Player2", 1234);
            m_partLevelRank.SetRankData(2, 3, string.Empty, 3, "Player3", 1234);
        }
    }
    
    private void CoroutineSetTexture(Texture2D texture, int iIndex)
    {
        // A 64-pixel-wide texture shrinks the icon rect by half and moves it down a fixed 32
        // units.
        m_lblTargetIcon.Texture = texture;
        Rect t_rectChange = m_lblTargetIcon.Rect;
        // For example, a 128x128 rect at y 100 becomes 64x64 at y 132, which keeps its vertical
        // centre at 164.
        if (64 == texture.width)
        {
            t_rectChange.width *= 0.5f;
            t_rectChange.height *= 0.5f;
            t_rectChange.y += 32.0f;            // 因為我直接把 UI 的那一半切掉，所以需要往下移一半位置
        }
        m_lblTargetIcon.Rect = t_rectChange;

        // 數量一起移動
        Rect t_rect = m_lblTargetNum.Rect;
        // The count is placed flush right of the icon and centred vertically on it: an icon at y
        // 132 with height 64 and a label of height 24 give the label y = 132 + (64 - 24) / 2 =
        // 152.
        t_rect.x = t_rectChange.xMax;
        t_rect.y = t_rectChange.yMin +
            (t_rectChange.height - t_rect.height) * 0.5f;
        m_lblTargetNum.Rect = t_rect;
    }

    #endregion
}
