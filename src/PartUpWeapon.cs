/*
 * Upgrade page for three weapon slots: it shows the selected weapon's name, level, power, cost and
 * icons, and sends upgrade requests to the server. The constructor builds labels from the
 * PART_UP_WEAPON layout, requests six icons and reads the player's current weapon and three attack
 * levels. setInfo derives item IDs from the slot and level and refreshes the labels. onLUp and
 * onLDown cycle the slot; onRUp checks gold and opens a confirmation whose answer reaches
 * onConfirmClose, which sends the request, and GetProp applies the server's reply.
 */
using UnityEngine;

public class PartUpWeapon : PartUpgrade
{
    private enum eGUIName
    {
        /// <summary>
        /// Positions in the layout data array. The constructor reads entries by these values, and
        /// the three ICON and three SHOOT_ICON entries must be consecutive, one per slot.
        /// </summary>
        LabName = 0, LabLv, LAB_LVUP, LAB_LVARR, LabPower, LabCost, LabMsg, LabEffect, ICON, ICON1, ICON2, SHOOT_ICON, SHOOT_ICON1, SHOOT_ICON2, NUM
    }

    private const int cWeaponSize = 3;
    

    /// <summary>
    /// Set when a request is sent and cleared by the reply. Together with m_fMoveNextTime it blocks
    /// new requests for up to 5 seconds.
    /// </summary>
    private bool m_bWaiting = false;
    private float m_fMoveNextTime;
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
    private Rect m_rIcon;
    private Rect m_rShootIcon;   
    /// <summary>
    /// Slots 0 to 2 hold the weapon icons and 3 to 5 the shoot icons, filled by asynchronous loads.
    /// </summary>
    private Texture2D[] m_texIcons;
    private int m_iCurrentID;
    private ItemInfo m_ItemData;
    /// <summary>
    /// Data for the next level, or null at max level. Null hides the next-level labels in draw and
    /// blocks onRUp.
    /// </summary>
    private ItemInfo m_ItemUpData;
    private int[] m_iLvs;

	public PartUpWeapon()
    {
        GUIData[] datas = GUIManager.getGUIData(eGUIType.PART_UP_WEAPON);
        // With fewer than NUM layout entries nothing is built and m_iLvs stays null, so setInfo
        // returns at once.
        if (datas != null && datas.Length >= (int)eGUIName.NUM)
        {
            int iI = 0;
            m_iBoxNames = datas[iI].iContentIndexes;
            m_labName = new GUILabel(datas[iI], eGUIType.NUM);
            m_labName.Color = GUIManager.cGreenColor;
            m_labLv = new GUILabel(datas[++iI], eGUIType.NUM);
            m_labLvUp = new GUILabel(datas[++iI], eGUIType.NUM);
            m_labLvArr = new GUITextureTurn(datas[++iI], eGuiTurnType.ARROW_STAR_RIGHT, null);
            
            // The index jumps from LAB_LVARR to LabMsg, and the following ++iI reaches LabEffect.
            // LabPower and LabCost are read later through iUpI1.
            iI = (int)eGUIName.LabMsg;
            m_labMsg = new GUILabel(datas[iI], eGUIType.NUM);
            m_iBoxPs = datas[iI].iContentIndexes;

            m_labEffBox = new GUILabel(datas[++iI], eGUIType.NUM);
            m_texIcons = new Texture2D[6];

            iI++;
            int iI2 = (int)eGUIName.SHOOT_ICON;
            int iUpI1 = (int)eGUIName.LabPower;
            m_rIcon = datas[iI].rect;
            m_rShootIcon = datas[iI2].rect;
            for (int iI3 = 0; iI3 < cWeaponSize; iI3++)
            {
                // The weapon icon is stored at the slot index and the shoot icon at slot plus 3,
                // matching the layout of m_texIcons.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, datas[iI + iI3].szImageName, setPartTex, iI3);
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, datas[iI2 + iI3].szImageName, setPartTex, iI3 + cWeaponSize);
            }
            m_labUpEff = new GUILabel(datas[iUpI1], eGUIType.NUM);
            m_labCost = new GUILabel(datas[++iUpI1], eGUIType.NUM);
            m_labCost.Color = GUIManager.cGreenColor;

            m_iLvs = new int[cWeaponSize];
            PlayerData data = Main.getMainPlayerData;            
            if (null != data)
            {
                // The player's weapon number is taken as 1-based. Zero or negative falls back to
                // slot 0, and a value that is too large is clamped by setInfo.
                m_iCurrentID = data.Weapon - 1;
                if (0 > m_iCurrentID)
                {
                    m_iCurrentID = 0;
                }
                int[] aiAbils = data.getAbilityLv();
                m_iLvs[0] = aiAbils[(int)eAbilityType.ATT1_LV];
                m_iLvs[1] = aiAbils[(int)eAbilityType.ATT2_LV];
                m_iLvs[2] = aiAbils[(int)eAbilityType.ATT3_LV];
            }
            else
            {
                // Without player data, slot 0 is selected and every weapon shows level 1.
                m_iCurrentID = 0;
                m_iLvs[0] = 1;
                m_iLvs[1] = 1;
                m_iLvs[2] = 1;
            }
        }
        setInfo();
	}

    public override int CurrentItem
    {
        get
        {
            return m_iCurrentID;
        }
        set
        {
            m_iCurrentID = value;
            setInfo();
        }
    }

   

    private void setPartTex(Texture2D texLock, int iIDx)
    {
        if (m_texIcons == null) return;
        if (0 > iIDx) return;
        if (m_texIcons.Length <= iIDx) return;
        m_texIcons[iIDx] = texLock;
    }

    private void setInfo()
    {
        if (m_iLvs == null) return;
        // Clamps the slot into 0 to 2 so the array lookups below stay in range.
        if (0 > m_iCurrentID)
        {
            m_iCurrentID = 0;
        }
        else if (cWeaponSize <= m_iCurrentID)
        {
            m_iCurrentID = cWeaponSize-1;
        }
        if (m_labName != null)
        {
            m_labName.Text = Language.getString(m_iBoxNames[m_iCurrentID]);
        }
        
        int iLv = m_iLvs[m_iCurrentID];
        
        // Example: slot 2 at level 7 gives item 1307, and the upgrade target is 1308.
        int iItemId = 1100 + m_iCurrentID * 100 + iLv;
        m_ItemData = DataManager.getItemInfo(iItemId);
        m_ItemUpData = DataManager.getItemInfo(iItemId + 1);
        
        if (m_labLv != null)
        {
            m_labLv.Text = "LV : " + iLv;
            // A missing next item, or a price of zero or less, means max level. The cost is
            // cleared and m_ItemUpData is set to null, so draw and onRUp treat the weapon as fully
            // upgraded.
            if (null == m_ItemUpData || 0 >= m_ItemUpData.iPrice)
            {
                m_labCost.Text = string.Empty;
                m_labLv.Text += " ( MAX ) ";
                // The cast assumes that item data in this ID range is WeaponUpgrade.
                WeaponUpgrade weaponUp = (WeaponUpgrade)m_ItemData;
                m_labUpEff.Text = Language.getString(226) + " : " + weaponUp.fPower +"\n"+Language.getString(232);
                m_ItemUpData = null;
            }
            else
            {
                m_labLvUp.Text = "LV : " + (iLv + 1);
                //< 이펙트
                WeaponUpgrade weaponUp = (WeaponUpgrade)m_ItemData;
                WeaponUpgrade nextWeapon = (WeaponUpgrade)m_ItemUpData;
                // Shows the current power and the gain: power 12 with a next level of 15 reads
                // "(+3)".
                m_labUpEff.Text = Language.getString(226) + " : " + weaponUp.fPower +" (+"
                    +( nextWeapon.fPower-weaponUp.fPower )+")";
                m_labCost.Text = "COST : " + m_ItemUpData.iPrice;
                //>
            }
        }                
        if (m_labMsg != null)
        {
            m_labMsg.Text = Language.getString(m_iBoxPs[m_iCurrentID]);
        }
    }

    public override void onLUp()
    {
        // Wraps around: up from slot 0 goes to slot 2, and down from slot 2 returns to slot 0.
        if (m_iCurrentID == 0)
        {
            m_iCurrentID = cWeaponSize-1;
        }
        else
        {
            m_iCurrentID--;
        }
        setInfo();
    }

    public override void onLDown()
    {
        if (m_iCurrentID == cWeaponSize-1)
        {
            m_iCurrentID = 0;
        }
        else
        {
            m_iCurrentID++;
        }
        setInfo();
    }

    /// <summary>
    /// Server reply to an upgrade. It clears the wait and only applies a model id that is a
    /// weapon's next item; the level is its last two digits.
    /// </summary>
    public override void GetProp(int iModel)
    {
        // Cleared before the check, so even a reply that is rejected below lets the player send a
        // new request.
        m_bWaiting = false;
        // Example: with levels {3, 5, 1}, reply 1206 gives slot 1 because 1100 + 100 + 5 + 1 =
        // 1206, so that level becomes 6. A repeated 1206 then no longer matches and is ignored.
        int iWeapon = GetReplySlot(iModel, 1100, m_iLvs);
        if (iWeapon < 0) return;
        // Updates the weapon the request was sent for, derived from the item id.
        m_iLvs[iWeapon] = iModel % 100;        
        setInfo();
    }

    private void onAlertClose()
    {
    }

    public override void ansAlert(bool bAns)
    {
        GUIMessageConfirm confirm = GUIManager.getInstance.getGUI(
            eGUIType.MESSAGE_CONFIRM) as GUIMessageConfirm;
        // Forwards the answer only while the confirmation dialog is open, passing the selected
        // slot.
        if ((bool)confirm && confirm.enabled)
        {
            if (bAns)
            {
                confirm.onOKClick(m_iCurrentID);
            }
            else
            {
                confirm.onCancelClick(m_iCurrentID);
            }
        }
    }

    private void onConfirmClose(bool bAns)
    {
        // Cleared on either answer so onRUp can open a new confirmation.
        onConfirm = false;                
        if (bAns)
        {
            m_bWaiting = true;
            // After 5 seconds without a reply, onRUp accepts a new request even though m_bWaiting
            // is still set.
            m_fMoveNextTime = Time.time + 5f;            
            NetProtocol.kC2G_Upgrade.usItem = (ushort)m_ItemUpData.iID;
            // The level sent is the target item ID's last two digits: 1308 sends level 8.
            NetProtocol.kC2G_Upgrade.btLv = (byte)(m_ItemUpData.iID % 100);
            NetProtocol.kC2G_Upgrade.Log();
            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_Upgrade);
        }
    }

    public override void onRUp()
    {
        // The checks run in this order: pending confirmation, pending reply, max level, missing
        // player, then gold.
        if (onConfirm) return;
        if (m_bWaiting && m_fMoveNextTime > Time.time) return;
        if (null == m_ItemUpData) return;
        PlayerData data = Main.getMainPlayerData;
        if (null == data) return;
        if (m_ItemUpData.iPrice > data.Gold)
        {
            GUIManager.showAlertMessage(Language.getString(452), onAlertClose, 3);
            return;
        }
        onConfirm = true;
        GUIManager.showConfirmMessage(string.Format(Language.getString(309),
            m_ItemUpData.iPrice, m_labName.Text), onConfirmClose, 10);
    }

    public override void draw()
    {
        if (m_labName != null)
        {
            m_labName.draw();
        }
        if (m_labLv != null)
        {
            m_labLv.draw();
        }
        if (m_labMsg != null)
        {
            m_labMsg.draw();
        }
        if (m_labEffBox != null)
        {
            m_labEffBox.draw();
        }
        if (m_texIcons != null)
        {
            
            if (null != m_texIcons[m_iCurrentID])
            {
                GUI.DrawTexture(m_rIcon, m_texIcons[m_iCurrentID]);
            }
            // The shoot icon sits cWeaponSize slots after the weapon icon. Either one is skipped
            // until its texture has loaded.
            int iI = m_iCurrentID + cWeaponSize;
            if (null != m_texIcons[iI])
            {
                GUI.DrawTexture(m_rShootIcon, m_texIcons[iI]);
            }
        }
        if (m_labUpEff != null)
        {
            m_labUpEff.draw();
        }
        if (m_ItemUpData != null)
        {
            if (m_labLvArr != null)
            {
                m_labLvArr.draw();
            }
            if (m_labCost != null)
            {
                m_labCost.draw();
            }
            if (m_labLvUp != null)
            {
                m_labLvUp.draw();
            }
        }        
	}

    public override void Destroy()
    {
        if (m_labEffBox!=null)
        {
            m_labEffBox.Destroy();
        }
        if (m_labName != null)
        {
            m_labName.Destroy();
        }
        if (m_labLv != null)
        {
            m_labLv.Destroy();
        }
        if (m_labMsg != null)
        {
            m_labMsg.Destroy();
        }
        if (m_labLvArr != null)
        {
            m_labLvArr.Destroy();
        }
        if (m_labUpEff != null)
        {
            m_labUpEff.Destroy();
        }
        if (m_labCost != null)
        {
            m_labCost.Destroy();
        }
        if (m_labLvUp != null)
        {
            m_labLvUp.Destroy();
        }        
        // Dropping m_iLvs makes later setInfo calls return immediately.
        m_iLvs = null;
        m_ItemData = null;
        m_ItemUpData = null;
        m_texIcons = null;        
        m_iBoxNames = null;
        m_iBoxPs = null;
    }
}
