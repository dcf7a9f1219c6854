/*
 * Runs a hangar screen with three category buttons, an aircraft preview and a PartUpgrade panel
 * for the chosen category. PreLoad builds the widgets from the GUI data table, picks a preview
 * model and fills a PageMover with four part labels. m_bShowPart changes what input does: while it
 * is false, confirm builds kUpgrades[m_iCurrentGUI] on first use and slides the part labels in;
 * while it is true, up and down scroll the PageMover, pass the key to the panel and update the
 * preview through resetModel. Update reads one network message per frame and applies gold, model
 * and item level changes to the title, the preview, PlayerData and the open panel. OnGUI moves
 * m_iShowStep on when PageMover animations finish.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIRoomHanger : GUIBase
{
    /// <summary>
    /// Order matters: PreLoad reads m_cUpgradeSize entries in a row starting at BTN_WEAPON, and
    /// four entries going down from PartItem3.
    /// </summary>
    private enum eGUIName
    {
        TITLE = 0,
        BG,

        LAB_INFO,
        BTN_WEAPON,
        BTN_EQUIP,
        BTN_ABILITY,

        CHARBase,

        ICON_BACK,
        ICON_UPGRADE,
        ICON_NEXT,

        BTN_BACK,
        BTN_UPGRADE,
        BTN_NEXT,

        PartItem0,
        PartItem1,
        PartItem2,
        PartItem3,

        NUM
    }

    /// <summary>
    /// OnGUI's switch acts only on OpenPart, ClosePart, ShowPart and ListMenu, and draws nothing
    /// extra in any other state.
    /// </summary>
    private enum UIState
    {
        ShowMenu = 0,
        ShowMenu1,
        ShowMenu2,
        OpenMenuButton,
        ListMenu,

        OpenPart,
        ShowPart,
        ClosePart
    };

    private GUIPartTitle m_title = null;
    private GUIPartBg m_lBg = null;
    private GUILabel m_lInfo = null;
    private GUILabel m_lBack = null;
    private GUILabel m_lConfirm = null;
    private GUILabel m_lUpgrade = null;
    private GUIButton m_lBackIcon = null;
    private GUIButton m_lConfirmIcon = null;
    private GUIButton m_lUpgradeIcon = null;

    private GUIPlant m_lPlant = null;
    private playerChar m_kPlayChar = null;

    /// <summary>
    /// Sets the length of m_btnItems, m_labItems and kUpgrades, and m_iCurrentGUI indexes all
    /// three.
    /// </summary>
    private int m_cUpgradeSize = 3;
    private GUIButton[] m_btnItems = null;
    private GUILabelMover[] m_labItems = null;

    private UIState m_iShowStep = UIState.ShowMenu;
    private float m_fNextStep = 0.0f;
    /// <summary>
    /// Category to open once the ClosePart animation ends, with -1 meaning none is pending.
    /// </summary>
    private int m_iNextShowUI = -1;

    /// <summary>
    /// Indexed by m_iCurrentGUI, this gives the number of part labels PageMover shows for that
    /// category, and ePageSizes[1] also sets how many labels PreLoad adds.
    /// </summary>
    private int[] ePageSizes = new int[3] { 3, 4, 3 };
    private PageMover m_PageItems = null;

    /// <summary>
    /// True while a category panel is open, and most input handlers branch on it.
    /// </summary>
    private bool m_bShowPart = false;
    private PartUpgrade[] kUpgrades = null;
    private bool m_isFromMap = false;

    //=========================================================================
    public override void PreLoad()
    {
        base.Awake();

        GUIData[] data = GUIManager.getGUIData(m_eType);
        if ((null != data) && (data.Length >= (int)eGUIName.NUM))
        {
            m_title = new GUIPartTitle(data[(int)eGUIName.TITLE].iTextIndex);
            m_lBg = new GUIPartBg(data[(int)eGUIName.BG], m_eType);
            m_lInfo = new GUILabel(data[(int)eGUIName.LAB_INFO], m_eType);

            m_btnItems = new GUIButton[m_cUpgradeSize];
            m_labItems = new GUILabelMover[m_cUpgradeSize];
            // Buttons take consecutive data entries, so iIndex 0 to 2 map to BTN_WEAPON, BTN_EQUIP
            // and BTN_ABILITY, and OnPartClick treats its argument as a category index.
            int i = (int)eGUIName.BTN_WEAPON;
            for (int iIndex = 0; iIndex < m_btnItems.Length; iIndex++)
            {
                m_btnItems[iIndex] = new GUIButton(data[i], m_eType);
                m_labItems[iIndex] = new GUILabelMover(data[i], m_eType);
                registerGUIUtility(m_btnItems[iIndex], new GUIUtilityBase.OnClick(OnPartClick), eSoundID.UI_CONFIRM);
                i++;
            }

            // With player data, a model below 10 is raised by 10, so 3 becomes 13. Without it the
            // model is 11 plus Random.Range(0, 2), which is 0 or 1, giving 11 or 12.
            ushort usModel = 11;

            PlayerData playerData = Main.getMainPlayerData;
            if (null != playerData)
            {
                usModel = playerData.Model;
                if (10 > usModel)
                    usModel += 10;
            }
            else
            {
                usModel += (ushort)Random.Range(0, 2);
            }

            m_kPlayChar = new playerChar(usModel);
            i = (int)eGUIName.CHARBase;
            // GUIPlant keeps a reference to this same playerChar, so later Weapon and Gadget
            // changes show in the preview.
            m_lPlant = new GUIPlant(data[i].rect, ref m_kPlayChar);

            //--------------------
            i = (int)eGUIName.PartItem3;
            // Labels are added from PartItem3 downward, so list index 0 holds PartItem3 and index
            // 3 holds PartItem0.
            m_PageItems = new PageMover();
            for (int iCnt = 0; iCnt < ePageSizes[1]; iCnt++)
            {
                m_PageItems.AddItem(data[i - iCnt]);
            }

            m_lBack = new GUILabel(data[(int)eGUIName.BTN_BACK], eGUIType.ROOM_HANGER);
            m_lBack.Color = GUIManager.cGreenColor;
            m_lBackIcon = new GUIButton(data[(int)eGUIName.ICON_BACK], eGUIType.ROOM_HANGER);
            m_lBackIcon.setOnClick(new GUIUtilityBase.OnClick(onBack), eSoundID.NONE);

            m_lConfirm = new GUILabel(data[(int)eGUIName.BTN_NEXT], eGUIType.ROOM_HANGER);
            m_lConfirm.Color = GUIManager.cGreenColor;
            m_lConfirmIcon = new GUIButton(data[(int)eGUIName.ICON_NEXT], eGUIType.ROOM_HANGER);
            m_lConfirmIcon.setOnClick(new GUIUtilityBase.OnClick(onConfirm), eSoundID.NONE);

            m_lUpgrade = new GUILabel(data[(int)eGUIName.BTN_UPGRADE], eGUIType.ROOM_HANGER);
            m_lUpgrade.Color = GUIManager.cGreenColor;
            m_lUpgradeIcon = new GUIButton(data[(int)eGUIName.ICON_UPGRADE], eGUIType.ROOM_HANGER);
            m_lUpgradeIcon.setOnClick(new GUIUtilityBase.OnClick(onUpgrade), eSoundID.NONE);

            setCurrentInfo();
        }
    }
    //=========================================================================
    void OnEnable()
    {
        // Each time the screen is enabled, it goes back to the first category and the ShowMenu
        // step, and the labels are refreshed.
        m_iCurrentGUI = 0;
        m_iShowStep = UIState.ShowMenu;
        setCurrentInfo();
    }

    //=========================================================================
    void getMsg()
    {
        MsgBase msgBase = Main.getNetMsg();
        if (null == msgBase)
            return;

        eNetProtocolType pType = (eNetProtocolType)msgBase.m_sType;

        // An error reply makes the open panel call GetProp with 0.
        if (pType == eNetProtocolType.Res_ErrCode)
        {
            if (null == kUpgrades)
                return;
            if (null != kUpgrades[m_iCurrentGUI])
                kUpgrades[m_iCurrentGUI].GetProp(0);
        }
        else if (pType == eNetProtocolType.G2C_CharProp)
        {
            NetProtocol.kG2C_CharProp = msgBase as NetProtocol.G2C_CharProp;
            if (null != NetProtocol.kG2C_CharProp)
            {
                eCharProp eProp = (eCharProp)NetProtocol.kG2C_CharProp.btType;
                switch (eProp)
                {
                    case eCharProp.GoldProp:
                        if (null != m_title)
                            m_title.setGold(NetProtocol.kG2C_CharProp.iValue);
                        break;
                    case eCharProp.ModelProp:
                        if (null != m_kPlayChar)
                            m_kPlayChar.setModel((ushort)NetProtocol.kG2C_CharProp.iValue);

                        PlayerData playerData = Main.getMainPlayerData;
                        if (null != playerData)
                            playerData.Model = (ushort)NetProtocol.kG2C_CharProp.iValue;
                        break;
                    default:
                        PlayerData playerData1 = Main.getMainPlayerData;
                        if (null != playerData1)
                        {
                            ItemInfo ItemInfo = DataManager.getItemInfo(NetProtocol.kG2C_CharProp.iValue);
                            if (null != ItemInfo)
                            {
                                int iType = (int)ItemInfo.eType;
                                // The level comes from the item ID, so ID 1203 gives level 3. The
                                // item type serves both as the level slot and to choose which
                                // preview part changes.
                                playerData1.setLv(iType, ItemInfo.iID % 100);
                                switch (ItemInfo.eType)
                                {
                                    case eAbilityType.ATT1_LV:
                                    case eAbilityType.ATT2_LV:
                                    case eAbilityType.ATT3_LV:
                                        // Attack types map to Weapon as the type value minus 9, so
                                        // a value of 10 gives weapon 1. Gadget types below map as
                                        // the value minus 5, so 6 gives gadget 1.
                                        m_kPlayChar.Weapon = iType - 10 + 1;
                                        break;
                                    case eAbilityType.BOMB:
                                    case eAbilityType.DOUBLE_SHIELD:
                                    case eAbilityType.DOUBLE_FIX:
                                    case eAbilityType.GOLD_SUCTUIN:
                                        m_kPlayChar.Gadget = iType - 6 + 1;
                                        break;
                                }
                            }
                        }

                        // This return leaves getMsg entirely, because no panel has been built yet.
                        if (null == kUpgrades)
                            return;
                        if (null != kUpgrades[m_iCurrentGUI])
                            kUpgrades[m_iCurrentGUI].GetProp(NetProtocol.kG2C_CharProp.iValue);
                        break;
                }
            }
        }
    }

    //=========================================================================
    void Update()
    {
        getMsg();
        checkBikeInput();
    }

    //=========================================================================
    void OnGUI()
    {
        if (null != m_lBg)
            m_lBg.draw();

        if (null != m_title)
            m_title.draw();

        // OpenPart moves to ShowPart once PageMover.draw returns true. ClosePart stays put until
        // the animation ends and a category is pending, then opens it and returns early, skipping
        // the rest of this frame's drawing.
        switch (m_iShowStep)
        {
            //-------------------------
            case UIState.OpenPart:
                if (null != m_PageItems)
                {
                    if (m_PageItems.draw())
                        m_iShowStep = UIState.ShowPart;
                }
                break;
            //-------------------------
            case UIState.ClosePart:
                if (null != m_PageItems)
                {
                    if (m_PageItems.draw())
                    {
                        if (m_iNextShowUI != -1)
                        {
                            OnPartClick(m_iNextShowUI);
                            m_iNextShowUI = -1;
                            return;
                        }
                    }
                }
                break;
            //-------------------------
            case UIState.ShowPart:
                if (null != m_PageItems)
                    m_PageItems.draw();

                if (null != kUpgrades)
                {
                    if (null != kUpgrades[m_iCurrentGUI])
                        kUpgrades[m_iCurrentGUI].draw();
                }
                break;
            //-------------------------
            case UIState.ListMenu:
                if (null != m_lInfo)
                    m_lInfo.draw();
                break;
        }

        if (null != m_btnItems)
        {
            for (int iIndex = 0; iIndex < m_btnItems.Length; iIndex++)
            {
                if (null != m_btnItems[iIndex])
                    m_btnItems[iIndex].draw();
            }
        }

        if (null != m_lPlant)
            m_lPlant.draw();


        if (null != m_lBack)
            m_lBack.draw();
        if (null != m_lBackIcon)
            m_lBackIcon.draw();

        // The bottom right shows the confirm control while no panel is open and the upgrade
        // control while one is open.
        if (!m_bShowPart)
        {
            if (null != m_lConfirm)
                m_lConfirm.draw();
            if (null != m_lConfirmIcon)
                m_lConfirmIcon.draw();
        }
        else
        {
            if (null != m_lUpgrade)
                m_lUpgrade.draw();
            if (null != m_lUpgradeIcon)
                m_lUpgradeIcon.draw();
        }

        // The current category is copied into the hot index before focus is applied.
        m_iHotCurrentGUI = m_iCurrentGUI;
        setGUIFocus(false);
    }

    //=========================================================================
    public void checkModel()
    {
        if (null != m_kPlayChar)
        {
            PlayerData playerData1 = Main.getMainPlayerData;
            if (null != playerData1)
            {
                // The gadget's level slot is 6 + Gadget - 1, the same mapping getMsg uses. If the
                // previewed gadget has level 0, the preview goes back to the player's own gadget.
                int iType = 6 + m_kPlayChar.Gadget - 1;
                if (0 == playerData1.getLv(iType))
                {
                    m_kPlayChar.Gadget = playerData1.Gadget;
                }

                // A model that differs from the player's is sent to the server, and the
                // G2C_CharProp ModelProp reply in getMsg then updates PlayerData.
                if (playerData1.Model != m_kPlayChar.Model)
                {
                    NetProtocol.kC2G_SetWeapon.usModel = (ushort)m_kPlayChar.Model;
                    Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_SetWeapon);
                }
            }
        }
    }

    //=========================================================================
    public override void disableClear()
    {
        destroyGUIPartBg(ref m_lBg);
        destroyGUIPartTitle(ref m_title);

        destroyGUILabel(ref m_lInfo);

        if (null != m_btnItems)
        {
            for (int iIndex = 0; iIndex < m_btnItems.Length; iIndex++)
                if (null != m_btnItems[iIndex])
                    m_btnItems[iIndex].Destroy();
            m_btnItems = null;
        }
        if (null != m_labItems)
        {
            for (int iIndex = 0; iIndex < m_labItems.Length; iIndex++)
                if (null != m_labItems[iIndex])
                    m_labItems[iIndex].Destroy();
            m_labItems = null;
        }

        // Panels dropped here are rebuilt on demand by OnMiddlePushed.
        if (null != kUpgrades)
        {
            for (int iIndex = 0; iIndex < kUpgrades.Length; iIndex++)
                if (null != kUpgrades[iIndex])
                    kUpgrades[iIndex].Destroy();
            kUpgrades = null;
        }

        if (null != m_lPlant)
        {
            m_lPlant.Destroy();
            m_lPlant = null;
        }

        if (null != m_PageItems)
        {
            m_PageItems.Destroy();
            m_PageItems = null;
        }

        if (null != m_lBack)
            m_lBack.Destroy();
        if (null != m_lConfirm)
            m_lConfirm.Destroy();
        if (null != m_lUpgrade)
            m_lUpgrade.Destroy();

        if (null != m_lBackIcon)
            m_lBackIcon.Destroy();
        if (null != m_lConfirmIcon)
            m_lConfirmIcon.Destroy();
        if (null != m_lUpgradeIcon)
            m_lUpgradeIcon.Destroy();
    }

    //=========================================================================
    private void setCurrentInfo()
    {
        if (null == m_lBack)
            return;
        // With a panel open, the page size follows the category, so category 1 shows 4 labels and
        // categories 0 and 2 show 3. Otherwise the back text depends on isFromMap.
        if (m_bShowPart)
        {
            m_lBack.Text = Language.getString(5, "返回");
            if (null != m_PageItems)
                m_PageItems.SetSize(ePageSizes[m_iCurrentGUI]);
        }
        else if (m_isFromMap == true)
        {
            m_lBack.Text = Language.getString(6, "返回關卡選擇");
            m_lConfirm.Text = Language.getString(70, "進行強化");
        }
        else
        {
            m_lBack.Text = Language.getString(71, "返回主選單");
            m_lConfirm.Text = Language.getString(70, "進行強化");
        }
    }

    //=========================================================================
    private void onBack(int iUtilityFeedBack)
    {
        // Click callbacks go to the same handlers as the keys, so a click and a key press behave
        // alike.
        OnCancelPushed();
    }


    //=========================================================================
    private void onConfirm(int iUtilityFeedBack)
    {
        OnMiddlePushed();
    }

    //=========================================================================
    private void onUpgrade(int iUtilityFeedBack)
    {
        OnRUpPushed();
    }

    //=========================================================================
    private void resetModel()
    {
        if (null == kUpgrades)
            return;
        if (null == m_kPlayChar)
            return;

        // A panel's CurrentItem counts from 0 while Weapon and Gadget count from 1, so CurrentItem
        // 2 gives Weapon 3. OnMiddlePushed applies the reverse mapping.
        if (null != kUpgrades[0])
            m_kPlayChar.Weapon = kUpgrades[0].CurrentItem + 1;
        if (null != kUpgrades[1])
            m_kPlayChar.Gadget = kUpgrades[1].CurrentItem + 1;
    }

    //=========================================================================
    protected override void OnUpPushed()
    {
        if (m_bShowPart)
        {
            // Up scrolls the labels right and down scrolls them left, then the panel moves and the
            // preview is updated from its selection.
            if (null != m_PageItems)
                m_PageItems.MoveRight();
            if (null != kUpgrades[m_iCurrentGUI])
                kUpgrades[m_iCurrentGUI].onLUp();

            resetModel();
        }
        else
        {
            base.OnUpPushed();
        }
    }

    //=========================================================================
    protected override void OnDownPushed()
    {
        if (m_bShowPart)
        {
            if (null != m_PageItems)
                m_PageItems.MoveLeft();
            if (null != kUpgrades[m_iCurrentGUI])
                kUpgrades[m_iCurrentGUI].onLDown();

            resetModel();
        }
        else
        {
            base.OnDownPushed();
        }
    }

    //=========================================================================
    protected override void OnCancelPushed()
    {
        if (!m_bShowPart)
        {
            // With no panel open, cancel leaves the screen, going to mission briefing when
            // isFromMap is set and to the main screen otherwise.
            if (isFromMap == true)
            {
                GUIManager.getInstance.enableGUI(eGUIType.MISSION_BRIEFING);
            }
            else
            {
                GUIManager.getInstance.enableGUI(eGUIType.MAIN);
            }
        }
        else
        {
            // If the panel has a pending confirm, cancel answers it with false. Otherwise the
            // labels slide out, the ClosePart step starts, the panel closes and checkModel may
            // send a model change.
            if (kUpgrades[m_iCurrentGUI].onConfirm)
            {
                kUpgrades[m_iCurrentGUI].ansAlert(false);
            }
            else
            {
                if (null != m_PageItems)
                    m_PageItems.MoveClose();
                m_iShowStep = UIState.ClosePart;
                m_bShowPart = false;

                checkModel();

                if (null != kUpgrades[m_iCurrentGUI])
                    kUpgrades[m_iCurrentGUI].onDisable();
            }
        }
        setCurrentInfo();
    }

    //=========================================================================
    protected override void OnMiddlePushed()
    {
        if (!m_bShowPart)
        {
            if (null == kUpgrades)
                kUpgrades = new PartUpgrade[m_cUpgradeSize];
            // Panels are built on first use. Weapon and equip panels start at the preview's
            // current selection, and category 2 has no starting item.
            if (null == kUpgrades[m_iCurrentGUI])
            {
                switch (m_iCurrentGUI)
                {
                    case 0:
                        kUpgrades[m_iCurrentGUI] = new PartUpWeapon();
                        kUpgrades[0].CurrentItem = m_kPlayChar.Weapon - 1;
                        break;
                    case 1:
                        kUpgrades[m_iCurrentGUI] = new PartUpEquip(); kUpgrades[1].CurrentItem = m_kPlayChar.Gadget - 1;
                        break;
                    case 2:
                        kUpgrades[m_iCurrentGUI] = new PartUpAbility();
                        break;
                }
            }

            // Opening a panel starts the slide-in, and OnGUI's OpenPart step watches it until it
            // ends.
            if (null != kUpgrades[m_iCurrentGUI])
            {
                kUpgrades[m_iCurrentGUI].onEnable();

                m_iShowStep = UIState.OpenPart;
                m_bShowPart = true;
                if (null != m_PageItems)
                    m_PageItems.StartMove();
            }
        }
        else
        {
            if (null != kUpgrades[m_iCurrentGUI])
            {
                // With a panel open, confirm answers a pending alert with true, or else passes an
                // onRRight step to the panel.
                if (kUpgrades[m_iCurrentGUI].onConfirm)
                {
                    kUpgrades[m_iCurrentGUI].ansAlert(true);
                }
                else
                {
                    kUpgrades[m_iCurrentGUI].onRRight();
                }
            }
        }
        setCurrentInfo();
    }


    //=========================================================================
    protected override void OnRUpPushed()
    {
        if (m_bShowPart)
        {
            if (null != kUpgrades[m_iCurrentGUI])
                kUpgrades[m_iCurrentGUI].onRUp();
        }
    }

    //=========================================================================
    private void OnPartClick(int iUtilityFeedBack)
    {
        // The same category while open is ignored. A different one while open first closes the
        // current panel and stores the new index. Example: with panel 0 open, a click on 2 starts
        // ClosePart. When the slide-out ends, OnGUI calls OnPartClick(2) again, which now finds
        // m_bShowPart false, sets m_iCurrentGUI to 2 and opens it.
        if (m_iCurrentGUI == iUtilityFeedBack)
        {
            if (m_bShowPart)
                return;
        }
        else
        {
            if (m_bShowPart)
            {
                OnCancelPushed();
                m_iNextShowUI = iUtilityFeedBack;
                return;
            }
        }
        m_iCurrentGUI = iUtilityFeedBack;

        OnMiddlePushed();
    }

    ///////////////////////////////////////////////////////////////////////////
    #region GUIPlant
    public class GUIPlant
    {
        Rect m_rectFrom;
        Rect m_rectTo;
        Texture2D[] m_texPlantParts;
        playerChar m_kCharInfo = null;
        //-------------------------------------------
        public GUIPlant(Rect rPlant, ref playerChar kCharInfo)
        {

            m_kCharInfo = kCharInfo;
            m_rectTo = rPlant;

            // The eight slots match the eight names, and each texture arrives through
            // SetIndexedTexture with its own index, while draw skips slots that are still null.
            m_texPlantParts = new Texture2D[8];
            string[] strTextureName = new string[]
            {
                "UI_Aircraft_Subject-01",
                "UI_Aircraft_Attached-00",
                "UI_Aircraft_Attached-01",
                "UI_Aircraft_Attached-02",

                "UI_Transform_Fitting01",
                "UI_Transform_Fitting02",
                "UI_Transform_Fitting03",
                "UI_Transform_Fitting04"
            };

            for (int i = 0; i < strTextureName.Length; i++)
            {
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE,
                strTextureName[i], new TextureLoader.SetIndexedTexture(SetIndexedTexture), i, eGUIType.NUM);
            }
        }

        //-------------------------------------------
        public void SetIndexedTexture(Texture2D tex, int iIndex)
        {
            if (null != m_texPlantParts)
                m_texPlantParts[iIndex] = tex;
        }
        //-------------------------------------------
        public void draw()
        {
            if (null == m_kCharInfo)
                return;

            if (null != m_texPlantParts)
            {
                if (null != m_texPlantParts[0])
                    GUI.DrawTexture(m_rectTo, m_texPlantParts[0]);

                int index = 0 + m_kCharInfo.Weapon;
                if (null != m_texPlantParts[index])
                    GUI.DrawTexture(m_rectTo, m_texPlantParts[index]);

                index = 3 + m_kCharInfo.Gadget;
                if (null != m_texPlantParts[index])
                    GUI.DrawTexture(m_rectTo, m_texPlantParts[index]);
            }
        }

        //-------------------------------------------
        public void Destroy()
        {
            if (null != m_kCharInfo)
                m_kCharInfo = null;
            if (null != m_texPlantParts)
                m_texPlantParts = null;
        }

    }
    #endregion

    /// <summary>
    /// Animates a row of GUILabelMover items, of which only the last m_iPageSize are drawn and
    /// scrolled. With 4 items and a size of 3, indices 1 to 3 are used, and with a size of 4, all
    /// of them.
    /// </summary>
    private class PageMover
    {
        private enum eMoveWay { eMoveNone = 0, eMoveRight, eMoveLeft };

        private int m_iPageSize = 3;
        private Rect m_rGoTo = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        private Rect m_rGoNext = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        private List<Rect> m_rPartItem = null;
        private List<GUILabelMover> m_btnPartItem = null;

        private eMoveWay m_eMoveType = eMoveWay.eMoveNone;

        //---------------------
        public PageMover()
        {
            m_rPartItem = new List<Rect>();
            m_btnPartItem = new List<GUILabelMover>();
        }
        //---------------------
        public void SetSize(int iSize)
        {
            m_iPageSize = iSize;
        }
        //---------------------
        public void AddItem(GUIData dPartItem)
        {
            m_rPartItem.Add(dPartItem.rect);
            m_btnPartItem.Add(new GUILabelMover(dPartItem, eGUIType.NUM));
        }
        //---------------------
        public void StartMove()
        {
            Rect rTemp = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            for (int iIndex = m_btnPartItem.Count - 1; iIndex >= 0; iIndex--)
            {
                // The last argument is 1.5 - 0.5 * index, giving 1.5, 1.0, 0.5 and 0.0 for indices
                // 0 to 3.
                m_btnPartItem[iIndex].goMoveShow(rTemp, m_rPartItem[iIndex], 1.5f - 0.5f * iIndex);
            }
        }
        //---------------------
        public void MoveClose()
        {
            Rect rTemp = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            for (int iIndex = m_btnPartItem.Count - 1; iIndex >= 0; iIndex--)
            {
                // Items slide from their home rects to an empty rect, with the last argument 0.5 *
                // index giving 0, 0.5, 1.0 and 1.5.
                m_btnPartItem[iIndex].goMoveShow(m_rPartItem[iIndex], rTemp, 0.5f * iIndex);
            }
        }
        //---------------------
        public void MoveLeft()
        {
            // Each visible item above min slides to the previous slot's rect, and the min item
            // slides to an off-screen rect at x = -width. m_rGoNext saves an off-screen start at
            // the max slot's row for MoveLeftOver.
            int min = m_btnPartItem.Count - m_iPageSize;
            int max = m_btnPartItem.Count - 1;

            for (int iIndex = max; iIndex > min; iIndex--)
                m_btnPartItem[iIndex].goMoveShow(m_rPartItem[iIndex], m_rPartItem[iIndex - 1], 0.3f);

            m_rGoTo = new Rect(-m_rPartItem[min].width, m_rPartItem[min].y,
                                            m_rPartItem[min].width, m_rPartItem[min].height);

            m_rGoNext = new Rect(-m_rPartItem[max].width, m_rPartItem[max].y,
                                            m_rPartItem[max].width, m_rPartItem[max].height);

            m_btnPartItem[min].goMoveShow(m_rPartItem[min], m_rGoTo, 0.3f);
            m_eMoveType = eMoveWay.eMoveLeft;
        }
        //---------------------
        public void MoveRight()
        {
            // This mirrors MoveLeft: items shift up one slot with duration 0.5, the max item
            // leaves to the left, and MoveRightOver later brings the min item in from m_rGoNext.
            int min = m_btnPartItem.Count - m_iPageSize;
            int max = m_btnPartItem.Count - 1;
            for (int iIndex = max - 1; iIndex >= min; iIndex--)
                m_btnPartItem[iIndex].goMoveShow(m_rPartItem[iIndex], m_rPartItem[iIndex + 1], 0.5f);

            m_rGoTo = new Rect(-m_rPartItem[max].width, m_rPartItem[max].y,
                                            m_rPartItem[max].width, m_rPartItem[max].height);
            m_rGoNext = new Rect(-m_rPartItem[min].width, m_rPartItem[min].y,
                                        m_rPartItem[min].width, m_rPartItem[min].height);
            m_btnPartItem[max].goMoveShow(m_rPartItem[max], m_rGoTo, 0.5f);
            m_eMoveType = eMoveWay.eMoveRight;
        }
        //---------------------
        private void MoveLeftOver()
        {
            int min = m_btnPartItem.Count - m_iPageSize;
            int max = m_btnPartItem.Count - 1;
            // Each label snaps back to its own home rect, so the list order never changes, and
            // only the slide-in animates.
            for (int iIndex = max - 1; iIndex >= min; iIndex--)
                m_btnPartItem[iIndex].Rect = m_rPartItem[iIndex];
            m_btnPartItem[max].goMoveShow(m_rGoNext, m_rPartItem[max], 0.3f);
            m_eMoveType = eMoveWay.eMoveNone;
        }
        //---------------------
        private void MoveRightOver()
        {
            int min = m_btnPartItem.Count - m_iPageSize;
            int max = m_btnPartItem.Count - 1;
            for (int iIndex = max; iIndex > min; iIndex--)
                m_btnPartItem[iIndex].Rect = m_rPartItem[iIndex];
            m_btnPartItem[min].goMoveShow(m_rGoNext, m_rPartItem[min], 0.3f);
            m_eMoveType = eMoveWay.eMoveNone;
        }
        //---------------------
        public bool draw()
        {
            int min = m_btnPartItem.Count - m_iPageSize;
            bool bReturn = false;
            // bReturn keeps only the result of the last drawn item's draw, because each pass of
            // the loop overwrites it.
            for (int iIndex = min; iIndex < m_btnPartItem.Count; iIndex++)
            {
                bReturn = m_btnPartItem[iIndex].draw();
            }

            // When a move has finished, its follow-up animation starts and false is returned, so a
            // caller never sees a finished move as done on that frame.
            if (bReturn == true)
            {
                switch (m_eMoveType)
                {
                    case eMoveWay.eMoveLeft:
                        MoveLeftOver();
                        return false;
                    case eMoveWay.eMoveRight:
                        MoveRightOver();
                        return false;
                }
            }
            return bReturn;
        }
        //---------------------
        public void Destroy()
        {
            if (null != m_rPartItem)
            {
                m_rPartItem.Clear();
                m_rPartItem = null;
            }
            if (null != m_btnPartItem)
            {
                for (int iIndex = 0; iIndex < m_btnPartItem.Count; iIndex++)
                    m_btnPartItem[iIndex].Destroy();
                m_btnPartItem.Clear();
                m_btnPartItem = null;
            }
        }
    }

    /// <summary>
    /// 是否從大廳按右邊機庫而進入該GUI
    /// </summary>
    public bool isFromMap
    {
        set
        {
            // setCurrentInfo reads this for the label texts and OnCancelPushed for the target
            // screen. Setting it doesn't refresh the labels, which update on the next OnEnable or
            // input.
            m_isFromMap = value;
        }
        get
        {
            return m_isFromMap;
        }
    }
}
