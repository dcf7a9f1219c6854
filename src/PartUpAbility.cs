/*
 * Shows and upgrades three ability parts in one panel. The constructor builds labels from the
 * PART_UP_ABILITY layout, starts loading one icon per part and copies the player's levels for the
 * three slots. setInfo turns the selected slot and its level into an item ID, looks up the current
 * and next items and rewrites every label; navigation, CurrentItem and GetProp each change state
 * and then call it. onRUp checks gold and opens a confirmation, onConfirmClose sends the upgrade
 * request and starts a five second wait, and GetProp applies the reply.
 */
using UnityEngine;
public class PartUpAbility : PartUpgrade
{
    /// <summary>
    /// Indexes into this panel's GUIData array, so the order has to match the layout data. NUM is
    /// the count the constructor requires before it reads any entry. ICON, ICON1 and ICON2 must
    /// stay consecutive because icons are read as ICON + j.
    /// </summary>
    private enum eGUIName
    {
        LabName      = 0,
        LabLv           ,
        LAB_LVUP        ,
        LAB_LVARR       ,
        LabPower        ,
        LabCost         ,
        LabMsg          ,
        LabEffect       ,
        ICON            ,
        ICON1           ,
        ICON2           ,
        NUM             ,
    }
    //////////////////////////////////////////////////////////////////////////
    private const int cAbilitySize = 3;
    /// <summary>
    /// Set when an upgrade request is sent and cleared by GetProp. Together with m_fMoveNextTime it
    /// blocks new upgrades until a reply arrives or five seconds pass.
    /// </summary>
    private bool m_bWaiting;
    private float m_fMoveNextTime;

    /// <summary>
    /// Per-slot string IDs for names and descriptions, taken from the content indexes of the
    /// LabName and LabMsg layout entries and indexed by m_iCurrentID.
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
    /// Selected slot, kept between 0 and cAbilitySize - 1 once setInfo has clamped it.
    /// </summary>
    private int m_iCurrentID;
    /// <summary>
    /// Items for the current level and the next level. m_ItemUpData is null at max level, and draw
    /// and onRUp read that as no upgrade available.
    /// </summary>
    private ItemInfo m_ItemData;
    private ItemInfo m_ItemUpData;

    /// <summary>
    /// Level per slot, copied from player ability levels 3 to 5. It stays null if the layout data
    /// is too short, which makes setInfo do nothing.
    /// </summary>
    private int[] m_iLvs;
    public PartUpAbility()
    {

        // If the layout has fewer than NUM entries, no label or array is created and m_iLvs stays
        // null, so setInfo returns early and draw finds no labels.
        GUIData[] tGUIDatas = GUIManager.getGUIData(eGUIType.PART_UP_ABILITY);
        if (null != tGUIDatas && (int)eGUIName.NUM <= tGUIDatas.Length)
        {
            int i;
            i = (int)eGUIName.LabName;
            m_iBoxNames = tGUIDatas[i].iContentIndexes;
            m_labName = new GUILabel(tGUIDatas[i], eGUIType.NUM);
            m_labName.Color = GUIManager.cGreenColor;
            m_labLv = new GUILabel(tGUIDatas[(int)eGUIName.LabLv], eGUIType.NUM);
            m_labLvUp = new GUILabel(tGUIDatas[(int)eGUIName.LAB_LVUP], eGUIType.NUM);
            m_labLvArr = new GUITextureTurn(tGUIDatas[(int)eGUIName.LAB_LVARR], eGuiTurnType.ARROW_STAR_RIGHT, null, true, eGUIType.NUM);

            i = (int)eGUIName.LabMsg;
            m_labMsg = new GUILabel(tGUIDatas[i], eGUIType.NUM);
            m_iBoxPs = tGUIDatas[i].iContentIndexes;
            m_labEffBox = new GUILabel(tGUIDatas[(int)eGUIName.LabEffect], eGUIType.NUM);
            m_texIcons = new Texture2D[cAbilitySize];
            i = (int)eGUIName.ICON;
            m_rIcon = tGUIDatas[i].rect;
            for (int j = 0; j < cAbilitySize; j++)
            {
                // The texture loader calls setPartTex with index j, so each icon lands in its slot
                // whenever it finishes; until then draw skips that icon.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, tGUIDatas[i + j].szImageName, new TextureLoader.SetIndexedTexture(setPartTex), j, eGUIType.NUM);
            }
            
            m_labUpEff = new GUILabel(tGUIDatas[(int)eGUIName.LabPower], eGUIType.NUM);

            m_labCost = new GUILabel(tGUIDatas[(int)eGUIName.LabCost], eGUIType.NUM);
            m_labCost.Color = GUIManager.cGreenColor;

            m_iLvs = new int[cAbilitySize];
            PlayerData tPlayerData = Main.getMainPlayerData;
            if (null != tPlayerData)
            {
                // Slots 0, 1 and 2 take player ability levels 3, 4 and 5. Without player data
                // every slot starts at level 1.
                int[] tAbilityLvs = tPlayerData.getAbilityLv();
                m_iLvs[0] = tAbilityLvs[3];
                m_iLvs[1] = tAbilityLvs[4];
                m_iLvs[2] = tAbilityLvs[5];

            }
            else
            {
                m_iLvs = new int[cAbilitySize] { 1, 1, 1 };
            }
        }

        m_iCurrentID = 0;
        setInfo();
    }

    //////////////////////////////////////////////////////////////////////////
    void setPartTex(Texture2D texLock, int iIDx)
    {
        // Loader callback. An index outside the icon array, or a call after Destroy has nulled the
        // array, is dropped.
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
        // Clamps rather than wraps: a value of 5 set through CurrentItem becomes 2, and -1 becomes
        // 0.
        if (0 > m_iCurrentID)
        {
            m_iCurrentID = 0;
        }
        else if (cAbilitySize <= m_iCurrentID)
        {
            m_iCurrentID = cAbilitySize - 1;
        }



        if (null != m_labName)
        {
            m_labName.Text = Language.getString(m_iBoxNames[m_iCurrentID]);
        }

        int tLv = m_iLvs[m_iCurrentID];

        // Item IDs are 100 per slot above a base of 100, plus the level. Slot 1 at level 3 gives
        // 100 + 100 + 3 = 203, and the next level is looked up as 204.
        int tID = 100 + m_iCurrentID*100 + tLv;

        m_ItemData = DataManager.getItemInfo(tID);
        m_ItemUpData = DataManager.getItemInfo(tID + 1);


        //////////////////////////////////////////////////////////////////////////

        if (null != m_labLv)
        {
            m_labLv.Text = "LV : " + tLv;

            bool bChange = false;
            string szPlusData = string.Empty;
            // A missing next item, or one priced at zero or below, counts as max. The cost text is
            // blanked, string 232 goes under the effect, and m_ItemUpData is nulled so no upgrade
            // can start.
            if (null == m_ItemUpData || 0 >= m_ItemUpData.iPrice)
            {
                m_labLv.Text += " ( MAX ) ";
                szPlusData = "\n" + Language.getString(232);
                m_labCost.Text = string.Empty;
                m_ItemUpData = null;
            }
            else
            {
                bChange = true;
                m_labLvUp.Text = "LV : " + (tLv+1);
                m_labCost.Text = "COST : " + m_ItemUpData.iPrice;
                szPlusData = string.Empty;
            }

            string szFormat = "{0} : {1} {2}";
            string szPlusPow = string.Empty;
            // The current item's type picks the stat shown. When an upgrade exists, the gain to
            // the next level is added in brackets; for example, extra HP going from 50 to 80 shows
            // (+30).
            switch (m_ItemData.eType)
            {
                case eAbilityType.EQUIP:
                    {
                        AbilityEquip tData = (AbilityEquip)m_ItemData;
                        if (bChange)
                        {
                            AbilityEquip tDataUp = (AbilityEquip)m_ItemUpData;
                            szPlusPow = "(+" + (tDataUp.iExtraHp - tData.iExtraHp) + ")";
                        }
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(229), tData.iExtraHp, szPlusPow);
                        
                    }
                    break;
                case eAbilityType.SHIELD:
                    {
                        AbilityShield tData = (AbilityShield)m_ItemData;
                        if (bChange)
                        {
                            AbilityShield tDataUp = (AbilityShield)m_ItemUpData;
                            szPlusPow = "(+" + (tDataUp.iExtraMp - tData.iExtraMp) + ")";
                        }
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(230), tData.iExtraMp, szPlusPow);
                    }
                    break;
                case eAbilityType.ENGINE:
                    {
                        AbilitySpeed tData = (AbilitySpeed)m_ItemData;
                        if (bChange)
                        {
                            AbilitySpeed tDataUp = (AbilitySpeed)m_ItemUpData;
                            // Engine speed gain is printed with a minus sign in front of the
                            // difference between the next and current values.
                            szPlusPow = "(-" + (tDataUp.fExtraSpeed - tData.fExtraSpeed) + ")";
                        }
                        m_labUpEff.Text = string.Format(szFormat, Language.getString(231), tData.fExtraSpeed, szPlusPow);
                    }
                    break;
            }
            // The max-level line, if any, goes after the stat line.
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
    /// Setting the slot reruns setInfo, which clamps the value and refreshes every label.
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
        // Moves up with wrap: from slot 0 it goes to the last slot.
        if (m_iCurrentID == 0)
        {
            m_iCurrentID = cAbilitySize - 1;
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
        // Moves down with wrap: from the last slot it goes back to 0.
        if (m_iCurrentID == cAbilitySize - 1)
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
        // Any reply ends the wait, even one that changes nothing.
        m_bWaiting = false;
        // A zero model carries no level to apply.
        if (iModel == 0)
        {
            return;
        }
      

        // GetReplySlot maps the reply to a slot using base 100 and the current levels. A negative
        // slot is ignored.
        int tSlot = GetReplySlot(iModel, 100, m_iLvs);
        if (0 > tSlot)
        {
            return;
        }

        // The last two digits of the model are the new level, so 204 sets level 4.
        m_iLvs[tSlot] = iModel % 100;
        setInfo();
    }
    private void onAlertClose()
    {
        
    }
    //////////////////////////////////////////////////////////////////////////
    public override void ansAlert(bool bAns)
    {
        // Forwards the answer, with the selected slot, to the confirmation dialog if that dialog
        // is enabled.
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
        // Clears the flag that onRUp checks, so another confirmation can open whatever the answer.
        onConfirm = false;
        if (bAns)
        {
            m_bWaiting = true;
            // Starts the wait that onRUp checks. The block lifts when GetProp runs or after five
            // seconds.
            m_fMoveNextTime = Time.time + 5.0f;

            // Sends the next item's ID and its last two digits as the level; for ID 204 the level
            // byte is 4.
            NetProtocol.kC2G_Upgrade.usItem = (ushort)m_ItemUpData.iID;
            NetProtocol.kC2G_Upgrade.btLv = (byte)(m_ItemUpData.iID % 100);
            NetProtocol.kC2G_Upgrade.Log();
            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_Upgrade);
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public override void onRUp()
    {
        // Only one confirmation at a time: onConfirm stays set until onConfirmClose runs.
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

        // Too little gold shows an alert and stops before any confirmation opens.
        if (m_ItemUpData.iPrice > tPlayerData.Gold)
        {
            GUIManager.showAlertMessage(Language.getString(452), onAlertClose, 3);
            return;
        }
        // Set before the dialog is shown, so repeated presses return early.
        onConfirm = true;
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

        // Icon for the selected slot. It stays blank until its texture has loaded.
        if (null != m_texIcons &&
            null != m_texIcons[m_iCurrentID])
        {
            GUI.DrawTexture(m_rIcon, m_texIcons[m_iCurrentID]);
        }

        if (null != m_labUpEff)
        {
            m_labUpEff.draw();
        }
        // The arrow, cost and next level only appear while an upgrade exists.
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

        // With the levels nulled, later setInfo calls return at once.
        m_iLvs          = null;

        m_ItemData      = null;
        m_ItemUpData    = null;
        m_texIcons      = null;
        m_iBoxNames     = null;
        m_iBoxPs        = null;
        //////////////////////////////////////////////////////////////////////////
    }
}
