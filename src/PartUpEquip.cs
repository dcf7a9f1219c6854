/*
 * Shows and upgrades four equipment parts in a panel laid out from the PART_UP_EQUIP data, with
 * one icon loaded per part and each part's level taken from the player. The opening slot follows
 * the player's Gadget value. setInfo turns the slot and level into an item ID, fetches the current
 * and next items and rebuilds all texts, and it runs after every change of slot or level. onRUp
 * checks gold and opens a confirmation, onConfirmClose repeats those checks before sending the
 * upgrade, and GetProp applies the reply and ends the wait.
 */
using UnityEngine;
public class PartUpEquip : PartUpgrade
{
    /// <summary>
    /// Positions in this panel's GUIData array, and NUM must not exceed the array length. ICON to
    /// ICON3 are read as ICON + j for the four icons, so they must stay consecutive and in order.
    /// </summary>
    private enum eGUIName
    {
        LabName = 0,
        LabLv,
        LAB_LVUP,
        LAB_LVARR,
        LabPower,
        LabCost,
        LabMsg,
        LabEffect,
        ICON,
        ICON1,
        ICON2,
        ICON3,
        NUM,
    }
    //////////////////////////////////////////////////////////////////////////
    private const int cEquipSize = 4;
    
    /// <summary>
    /// Marks a request in flight. Together with m_fMoveNextTime it refuses new upgrades for five
    /// seconds or until GetProp clears it.
    /// </summary>
    private bool m_bWaiting;
    private float m_fMoveNextTime;

    /// <summary>
    /// String IDs for each part's name and message, read by slot from the layout's content indexes.
    /// </summary>
    private int[] m_iBoxNames;
    private int[] m_iBoxPs;



    private GUILabel m_labName;
    private GUILabel m_labLv;
    private GUILabel m_labLvUp;
    private GUILabel m_labEffBox;
    private GUILabel m_labUpEff;
    private GUILabel m_labCost;
    private GUITextureTurn m_labLvArr;
    private GUILabel m_labMsg;

    private Rect   m_rIcon;
    private Texture2D[] m_texIcons;

    /// <summary>
    /// Selected part, clamped to the range 0 to 3 by setInfo.
    /// </summary>
    private int m_iCurrentID;
    private ItemInfo m_ItemData;
    /// <summary>
    /// Next-level item, or null at max level; both draw and the upgrade path test it.
    /// </summary>
    private ItemInfo m_ItemUpData;

    /// <summary>
    /// Level per part, taken from player ability levels 6 to 9.
    /// </summary>
    private int[] m_iLvs;

    public PartUpEquip()
    {

        GUIData[] tGUIDatas = GUIManager.getGUIData(eGUIType.PART_UP_EQUIP);
        // With too short a layout nothing is built, m_iLvs stays null and setInfo returns at once.
        if (null != tGUIDatas && (int)eGUIName.NUM <= tGUIDatas.Length)
        {
            int i;
            i = (int)eGUIName.LabName;
            m_iBoxNames = tGUIDatas[i].iContentIndexes;
            m_labName = new GUILabel(tGUIDatas[i],eGUIType.NUM);
            m_labName.Color = GUIManager.cGreenColor;
            m_labLv = new GUILabel(tGUIDatas[(int)eGUIName.LabLv], eGUIType.NUM);
            m_labLvUp = new GUILabel(tGUIDatas[(int)eGUIName.LAB_LVUP], eGUIType.NUM);
            m_labLvArr = 
                new GUITextureTurn(tGUIDatas[(int)eGUIName.LAB_LVARR], eGuiTurnType.ARROW_STAR_RIGHT, 
                null, true, eGUIType.NUM);

            i = (int)eGUIName.LabMsg;
            m_labMsg = new GUILabel(tGUIDatas[i], eGUIType.NUM);
            m_iBoxPs = tGUIDatas[i].iContentIndexes;
            m_labEffBox = new GUILabel(tGUIDatas[(int)eGUIName.LabEffect], eGUIType.NUM);
            m_texIcons = new Texture2D[cEquipSize];
            i = (int)eGUIName.ICON;
            m_rIcon = tGUIDatas[i].rect;
            for (int j = 0; j < cEquipSize; j++)
            {
                // Each loaded texture comes back through setPartTex with its index j.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, tGUIDatas[i + j].szImageName, new TextureLoader.SetIndexedTexture(setPartTex), j, eGUIType.NUM);
            }

            m_labUpEff = new GUILabel(tGUIDatas[(int)eGUIName.LabPower], eGUIType.NUM);

            m_labCost = new GUILabel(tGUIDatas[(int)eGUIName.LabCost], eGUIType.NUM);
            m_labCost.Color = GUIManager.cGreenColor;

            m_iLvs = new int[cEquipSize];

            PlayerData tPlayerData = Main.getMainPlayerData;
            if (null != tPlayerData)
            {
                // Opens on the part given by Gadget minus one. A Gadget of 0 or below yields 0,
                // and values past the last part are clamped to 3 later in setInfo.
                m_iCurrentID = tPlayerData.Gadget - 1;
                if (0 > m_iCurrentID)
                {
                    m_iCurrentID = 0;
                }
                int[] tAbilityLvs = tPlayerData.getAbilityLv();
                // Parts 0 to 3 use player ability levels 6 to 9. With no player data, the first
                // part is at level 1, the others are at 0, and m_iCurrentID keeps its default of
                // 0.
                m_iLvs[0] = tAbilityLvs[6];
                m_iLvs[1] = tAbilityLvs[7];
                m_iLvs[2] = tAbilityLvs[8];
                m_iLvs[3] = tAbilityLvs[9];

            }
            else
            {
                m_iLvs = new int[cEquipSize] { 1, 0, 0, 0 };
            }
        }

        setInfo();
    }

    //////////////////////////////////////////////////////////////////////////
    void setPartTex(Texture2D texLock, int iIDx)
    {
        // Drops callbacks whose index is outside the array, and callbacks that arrive after
        // Destroy.
        if (null == m_texIcons)
        {
            return;
        }
        if (0 > iIDx)
        {
            return;
        }
        if (m_texIcons.Length <= iIDx)
        {
            return;
        }

        m_texIcons[iIDx] = texLock;
    }
    //////////////////////////////////////////////////////////////////////////
    void setInfo()
    {
        if (null == m_iLvs)
        {
            return;
        }
        // Out-of-range values set through CurrentItem are pulled to the nearest end; for example,
        // 7 becomes 3.
        if (0 > m_iCurrentID)
        {
            m_iCurrentID = 0;
        }
        else if (cEquipSize <= m_iCurrentID)
        {
            m_iCurrentID = cEquipSize - 1;
        }



        if (null != m_labName)
        {

            m_labName.Text = Language.getString(m_iBoxNames[m_iCurrentID]);
        }

        int tLv = m_iLvs[m_iCurrentID];

        // Items are numbered from 400, at 100 per part, plus the level. Part 2 at level 0 gives
        // 400 + 200 + 0 = 600, and the next level is 601.
        int tID = 400 + m_iCurrentID * 100 + tLv;

        m_ItemData = DataManager.getItemInfo(tID);
        m_ItemUpData = DataManager.getItemInfo(tID + 1);


        //////////////////////////////////////////////////////////////////////////
        
        if (null != m_labLv)
        {
            m_labLv.Text = "LV : " + tLv;

            bool bChange = false;
            string szPlusData = string.Empty;
            string szPlusPower = string.Empty;
            string szPlusPow = string.Empty;
            // Here m_ItemUpData is cleared when the price is not positive, so the draw and onRUp
            // checks see no next level.
            if (null == m_ItemUpData || 0 >= m_ItemUpData.iPrice)
            {
                m_ItemUpData = null;
                m_labLv.Text += " ( MAX ) ";
                m_labCost.Text = string.Empty;
                szPlusData = "\n" + Language.getString(232);
            }
            else
            {
                bChange = true;
                m_labLvUp.Text = "LV : " + (tLv + 1);
                m_labCost.Text = "COST : " + m_ItemUpData.iPrice;

                // A part at level 0 that can still be upgraded gets string 234 appended below its
                // effect.
                if (tLv == 0)
                {
                    szPlusData = "\n" + Language.getString(234,"須購買後才能裝備該功能");
                }                
            }

            string szFormat = "{0} : {1} {2}";
            
            // The stat shown follows the current item's type. szPlusPower and szPlusPow hold the
            // gain to the next level and stay empty at max.
            switch (m_ItemData.eType)
            {
                case eAbilityType.BOMB:
                    {
                        BombUpgrade tData = (BombUpgrade)m_ItemData;
                        string szPlusData1 = string.Empty;
                        if (bChange)
                        {
                            BombUpgrade tDataUp = (BombUpgrade)m_ItemUpData;

                            szPlusPower = "(+" + (tDataUp.iExtraBomb - tData.iExtraBomb) + ")";
                            szPlusData1 = "(+" + (tDataUp.iBombPower - tData.iBombPower) + ")";
                        }
                        // Bomb count is displayed as one more than iExtraBomb, so an iExtraBomb of
                        // 2 shows 3. A second line holds the power multiplier and its gain.
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(304, "核彈攜帶量"), (1+tData.iExtraBomb), szPlusPower);
                        m_labUpEff.Text += string.Format(szFormat, "\n" + Language.getString(308, "威力倍數"), tData.iBombPower, szPlusData1);
                    }
                    break;
                case eAbilityType.DOUBLE_SHIELD:
                    {
                        ShieldUpgrade tData = (ShieldUpgrade)m_ItemData;
                        if (bChange)
                        {
                            ShieldUpgrade tDataUp = (ShieldUpgrade)m_ItemUpData;
                            szPlusPow = "(+" + (tDataUp.fEffRate - tData.fEffRate) + ")";
                        }
                        // The percent sign is appended to the gain text, so at max level it
                        // appears on its own after the value.
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(305, "護盾強度"), tData.fEffRate, szPlusPow + " %");
                    }
                    break;
                case eAbilityType.DOUBLE_FIX:
                    {
                        FixUpgrade tData = (FixUpgrade)m_ItemData;
                        if (bChange)
                        {
                            FixUpgrade tDataUp = (FixUpgrade)m_ItemUpData;
                            szPlusPow = "(+" + (tDataUp.fEffRate - tData.fEffRate) + ")";
                        }
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(306, "每秒維修力"), tData.fEffRate, szPlusPow + " %");
                    }
                    break;
                case eAbilityType.GOLD_SUCTUIN:
                    {
                        GoldUpgrade tData = (GoldUpgrade)m_ItemData;
                        if (bChange)
                        {
                            GoldUpgrade tDataUp = (GoldUpgrade)m_ItemUpData;
                            szPlusPow = "(+" + (tDataUp.fEffDist - tData.fEffDist) + ")";
                        }
                        // Shows fEffDist, plus the distance gained at the next level when there is
                        // one.
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(307, "吸引距離"), tData.fEffDist, szPlusPow);
                    }
                    break;
            }
            // The max-level or level-0 line goes last, after every stat line.
            m_labUpEff.Text += szPlusData;

        }
        if (null != m_labMsg)
        {
            m_labMsg.Text = Language.getString(m_iBoxPs[m_iCurrentID]);
        }

    }
    //////////////////////////////////////////////////////////////////////////
    public override void onEnable()
    {
    }

    /// <summary>
    /// The setter refreshes the panel through setInfo, which also clamps the value.
    /// </summary>
    public override int CurrentItem
    {
        get { return m_iCurrentID; }
        set
        {
            m_iCurrentID = value;
            setInfo();
        }
    }

    //////////////////////////////////////////////////////////////////////////
    public override void onLUp()
    {
        // Wraps from the first part to the last.
        if (m_iCurrentID == 0)
        {
            m_iCurrentID = cEquipSize - 1;
        }
        else
        {
            m_iCurrentID--;
        }

        setInfo();
    }
    //////////////////////////////////////////////////////////////////////////
    public override void onLDown()
    {
        // Wraps from the last part to the first.
        if (m_iCurrentID == cEquipSize - 1)
        {
            m_iCurrentID = 0;
        }
        else
        {
            m_iCurrentID++;
        }

        setInfo();
    }
    //////////////////////////////////////////////////////////////////////////
    public override void GetProp(int iModel)
    {
        // Ends the wait on any reply, before checking whether the reply applies.
        m_bWaiting = false;
        if (iModel == 0)
        {
            return;
        }


        // Base 400 matches the item numbering in setInfo. A negative slot means the reply is not
        // applied.
        int tSlot = GetReplySlot(iModel, 400, m_iLvs);
        if (0 > tSlot)
        {
            return;
        }

        // The new level is the reply's last two digits, so 603 sets level 3.
        m_iLvs[tSlot] = iModel % 100;
        setInfo();
    }
    //////////////////////////////////////////////////////////////////////////
    private void onAlertClose()
    {

    }
    public override void ansAlert(bool bAns)
    {
        // Passes the answer, with the current part index, to the confirmation dialog if it is
        // enabled.
        GUIMessageConfirm guiConfirm = GUIManager.getInstance.getGUI(eGUIType.MESSAGE_CONFIRM) as GUIMessageConfirm;

        if (null != guiConfirm && guiConfirm.enabled)
        {
            if (bAns)
            {
                guiConfirm.onOKClick(m_iCurrentID);
            }
            else
            {
                guiConfirm.onCancelClick(m_iCurrentID);
            }
        }

    }
    //////////////////////////////////////////////////////////////////////////
    void onConfirmClose(bool bAns)
    {
        // Cleared first, so onRUp can open a new dialog whatever the answer.
        onConfirm = false;
        if (bAns)
        {
            // After a yes, the same guards as onRUp run again. A pending wait, a max level,
            // missing player data, or gold that dropped while the dialog was open stops the send.
            if (m_bWaiting && m_fMoveNextTime > Time.time)
            {
                return;
            }
            if (null == m_ItemUpData)
            {
                return;
            }
            PlayerData tPlayerData = Main.getMainPlayerData;
            if (null == tPlayerData)
            {
                return;
            }
            if (m_ItemUpData.iPrice > tPlayerData.Gold)
            {
                GUIManager.showAlertMessage(Language.getString(452), onAlertClose, 3);
                return;
            }

            // Blocks further upgrades for five seconds or until GetProp runs.
            m_bWaiting = true;
            m_fMoveNextTime = Time.time + 5.0f;

            // Sends the next item's ID and its last two digits as the level, so 601 sends level 1.
            NetProtocol.kC2G_Upgrade.usItem = (ushort)m_ItemUpData.iID;
            NetProtocol.kC2G_Upgrade.btLv = (byte)(m_ItemUpData.iID % 100);
            NetProtocol.kC2G_Upgrade.Log();
            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_Upgrade);
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public override void onRUp()
    {
        // Ignored while a confirmation is open.
        if (onConfirm)
        {
            return;
        }

        if (m_bWaiting && m_fMoveNextTime > Time.time)
        {
            return;
        }

        if (null == m_ItemUpData)
        {
            return;
        }
        PlayerData tPlayerData = Main.getMainPlayerData;
        if (null == tPlayerData)
        {
            return;
        }

        if (m_ItemUpData.iPrice > tPlayerData.Gold)
        {
            GUIManager.showAlertMessage(Language.getString(452), onAlertClose, 3);
            return;
        }
        onConfirm = true;
        // The confirmation text is filled with the price and the part name currently shown.
        GUIManager.showConfirmMessage(string.Format(Language.getString(309), m_ItemUpData.iPrice, m_labName.Text), onConfirmClose, 10);
    }
    //////////////////////////////////////////////////////////////////////////
    public override void draw()
    {
        if (null != m_labName)
        {
            m_labName.draw();
        }
        if (null != m_labLv)
        {
            m_labLv.draw();
        }
        if (null != m_labMsg)
        {
            m_labMsg.draw();
        }

        if (null != m_labEffBox)
        {
            m_labEffBox.draw();
        }

        // Icon of the selected part, skipped until its texture has loaded.
        if (null != m_texIcons &&
            null != m_texIcons[m_iCurrentID])
        {
            GUI.DrawTexture(m_rIcon, m_texIcons[m_iCurrentID]);
        }

        if (null != m_labUpEff)
        {
            m_labUpEff.draw();
        }
        // The upgrade arrow, next level and cost show only when a next item exists.
        if (null != m_ItemUpData)
        {
            if (null != m_labLvArr)
            {
                m_labLvArr.draw();
            }
            if (null != m_labCost)
            {
                m_labCost.draw();
            }
            if (null != m_labLvUp)
            {
                m_labLvUp.draw();
            }
        }


        //////////////////////////////////////////////////////////////////////////
    }

    //////////////////////////////////////////////////////////////////////////
    public override void Destroy()
    {

        if (null != m_labEffBox)
        {
            m_labEffBox.Destroy();
        }
        if (null != m_labName)
        {
            m_labName.Destroy();
        }
        if (null != m_labLv)
        {
            m_labLv.Destroy();
        }
        if (null != m_labMsg)
        {
            m_labMsg.Destroy();
        }
        if (null != m_labLvArr)
        {
            m_labLvArr.Destroy();
        }
        if (null != m_labUpEff)
        {
            m_labUpEff.Destroy();
        }
        if (null != m_labCost)
        {
            m_labCost.Destroy();
        }
        if (null != m_labLvUp)
        {
            m_labLvUp.Destroy();
        }

        // With m_iLvs null, setInfo returns at once from here on.
        m_iLvs = null;

        m_ItemData = null;
        m_ItemUpData = null;
        m_texIcons = null;
        m_iBoxNames = null;
        m_iBoxPs = null;
        //////////////////////////////////////////////////////////////////////////
    }
}
