/*
 * Holds the signed-in character's profile on the client: name, camp, gold, a character whose
 * weapon and gadget are packed as decimal digits of a model number, 14 ability levels, and
 * per-stage best scores and medals. Init must run before the ability accessors, because it
 * allocates the level array that Clear later drops. StarDoor selects the current stage and loads
 * its stored bests. SetHightScore then compares new results against those bests and updates the
 * stage tables, the total medal count and the title level derived from that total.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Splits a model number into a weapon digit (ones) and a gadget digit (tens); changing either
/// through its property rebuilds the model as gadget*10+weapon.
/// </summary>
public class playerChar
{
    private int m_iGadget = 0;
    private int m_iModel = 0;	
    private int m_iWeapon = 1;
	public playerChar(ushort charID){
		setModel(charID);
	}
	/// <summary>
	/// Example: 23 gives weapon 3 and gadget 2. For 123, Model stays 123 with weapon 3 and gadget
	/// 2, but a later Weapon or Gadget change rebuilds it as 23, so digits above the tens last only
	/// until then.
	/// </summary>
	public void setModel(ushort charID){
		int iModel = charID;
		m_iModel = iModel;
		m_iWeapon = iModel % 10;
		iModel = (iModel - m_iWeapon)/10;
		m_iGadget = iModel % 10;
	}
	private void updateChar(){
		m_iModel = m_iGadget*10+m_iWeapon;
	}
	public int Weapon
	{
		set
		{
			if(m_iWeapon == value) 
				return;
			
			m_iWeapon = value;
			updateChar();
		}
		get
		{
			return m_iWeapon;
		}
	}
	public int Gadget
	{
		set
		{
			if(m_iGadget == value) 
				return;
			
			m_iGadget = value;
			updateChar();
		}
		get
		{
			return m_iGadget;
		}
	}
	public int Model
	{
		get
		{
			return m_iModel;	
		}
	}
}
public class PlayerData : MonoBehaviour 
{
	/// <summary>
	/// Upper bound that AddGold clamps to; the Gold setter does not apply it.
	/// </summary>
	private const int iMaxGold = 100000000;
	private	string	m_szName = string.Empty;	// Name
	private int	m_iCamp = 0;			// camp
	private int	m_iGold = 0;
	private playerChar	m_kChar = null;
	private int m_iDoor = 0; // 打到第幾關
	private int m_iTotalMedal = 0;		// 總星星數
	private int m_iTitleLv = 0;
	
	/// <summary>
	/// Bests on the current stage, loaded by StarDoor and compared against by SetHightScore.
	/// </summary>
	private int	m_iHScore = 0;
	private int m_iHMedal = 0;

	/// <summary>
	/// Best score and medal count per stage id; a missing key reads as 0 in StarDoor, getScore and
	/// getMedal.
	/// </summary>
	private Dictionary<int,int> m_diHScore = new Dictionary<int, int>();
	private Dictionary<int,int> m_diHMedals = new Dictionary<int, int>();
	/// <summary>
	/// Current stage id; it stays -1 until StarDoor is called, so results recorded before that are
	/// filed under key -1.
	/// </summary>
	private int m_iNowDoor = -1;

	private int m_iUserID = 0;


	/// <summary>
	/// Ability levels indexed by eAbilityType; Init allocates 14 slots and Clear sets the array to
	/// null.
	/// </summary>
	private int[] m_iAbilityLV = null;
	public PlayerData()
	{
	}
	public void Init(NetProtocol.S2C_CharList kCharShow)
	{
		// for charList
		m_iUserID = 0;
		m_szName = kCharShow.zCharName;
		m_iCamp = kCharShow.btCamp;
		m_iGold = 0;
		m_kChar = new playerChar(kCharShow.usModel);
		m_iAbilityLV = new int[14];

	}
	public void Clear()
	{
		// for charList
		m_iUserID = 0;
		m_szName = string.Empty;
		m_iCamp = -1;
		m_iGold = 0;
		m_iAbilityLV = null;
	}
	public void setLv(NetProtocol.G2C_Login kG2C_Ability)
	{

		// Returns without effect before Init or after Clear; twelve of the 14 slots are filled
		// from the login packet.
		if(m_iAbilityLV == null || kG2C_Ability == null)
			return;

		m_iAbilityLV[(int)eAbilityType.WEAPON] = kG2C_Ability.btWEAPON;
		m_iAbilityLV[(int)eAbilityType.GADGET] = kG2C_Ability.btGADGET;
		m_iAbilityLV[(int)eAbilityType.EQUIP] = kG2C_Ability.btEQUIP;
		m_iAbilityLV[(int)eAbilityType.SHIELD] = kG2C_Ability.btSHIELD;
		m_iAbilityLV[(int)eAbilityType.ENGINE] = kG2C_Ability.btENGINE;
		m_iAbilityLV[(int)eAbilityType.BOMB] = kG2C_Ability.btBOMB;
		m_iAbilityLV[(int)eAbilityType.DOUBLE_SHIELD] = kG2C_Ability.btDOUBLE_SHIELD;
		m_iAbilityLV[(int)eAbilityType.DOUBLE_FIX] = kG2C_Ability.btDOUBLE_FIX;
		m_iAbilityLV[(int)eAbilityType.GOLD_SUCTUIN] = kG2C_Ability.btGOLD_SUCTUIN;
		m_iAbilityLV[(int)eAbilityType.ATT1_LV] = kG2C_Ability.btATT1_LV;
		m_iAbilityLV[(int)eAbilityType.ATT2_LV] = kG2C_Ability.btATT2_LV;
		m_iAbilityLV[(int)eAbilityType.ATT3_LV] = kG2C_Ability.btATT3_LV;
	}
	public int[] getAbilityLv()
	{
		return m_iAbilityLV;
	}
	public void setLv(int itype, int lv)
	{
		// Only indexes 0 to 13 are accepted, matching the array Init allocates.
		if( !(0 <= itype && 14 > itype))
		{
			Debug.LogError(" PlayerData setLv type Error "+itype+" "+lv);
			return;
		}
		Debug.Log(" playerdata setLv "+itype+" "+lv);
		m_iAbilityLV[itype] = lv;
	}
	public int getLv(eAbilityType eType)
	{
		// Types outside the array read as level 0 instead of throwing.
		int iType = (int)eType;
		if( 0 > iType)
			return 0;
		if(m_iAbilityLV.Length <= iType )
			return 0;
		return m_iAbilityLV[iType];
	}
	public int getLv(int iType)
	{

		if(0 > iType)
			return 0;
		if(m_iAbilityLV.Length <= iType)
			return 0;

		return m_iAbilityLV[iType];
	}

	public int UserID
	{
		set
		{
			m_iUserID = value;
		}
		get
		{
			return m_iUserID;
		}
	}
	public string Name
	{
		set
		{
			m_szName = value;	
		}
		get
		{
			return m_szName;	
		}
	}
	public int Camp{
		set{
			m_iCamp = value;
		}
		get
		{
			return m_iCamp;
		}
	}
	public int Gold
	{
		set
		{
			m_iGold = value;
		}
		get
		{
			return m_iGold;
		}
	}
	// 增加幣值
	public int AddGold(int iGold)
	{
		// Clamps the total to 0..iMaxGold and returns it; e.g. 50 plus -80 gives 0.
		m_iGold +=iGold;
		if(m_iGold < 0)
			m_iGold = 0;
		else if(m_iGold > iMaxGold)
			m_iGold = iMaxGold;
		
		return m_iGold;		
	}

	// 取得角色
	public playerChar getChar()
	{
		return m_kChar;		
	}

	public int Weapon
	{
		get
		{
			if(m_kChar != null )
				return m_kChar.Weapon;
			return 0;
		}
	}
	public string getWeaponName()
	{
		// Values 2 and 3 pick their own strings; 1, 0 (no character) and any other value use the
		// first string.
		switch(Weapon)
		{
		case 1 :
			return Language.getString(220);
		case 2 :
			return Language.getString(221);
		case 3 : 
			return Language.getString(222);
		}
		return Language.getString(220);
	}
	public int Gadget
	{
		get
		{
			if(m_kChar != null )
				return m_kChar.Gadget;
			return 0;
		}
	}
	public string getGadgetName()
	{
		// Values 2 to 4 pick their own strings; 1, 0 (no character) and any other value use the
		// first string.
		switch(Gadget)
		{
		case 1 :
			return Language.getString(32);
		case 2 :
			return Language.getString(33);
		case 3 : 
			return Language.getString(34);
		case 4 : 
			return Language.getString(31);
		}
		return Language.getString(32);
	}

	// 更新 hight Score 要合計 m_iTotalMedal
	public void SetHightScore(int iMedal, int iScore)
	{
		// Relies on StarDoor having set the current stage and its bests; score and medals are
		// compared separately, so a run can raise one without the other.
		if(m_iHScore < iScore)
		{
			m_iHScore = iScore;
			if(!m_diHScore.ContainsKey(m_iNowDoor))
				m_diHScore.Add(m_iNowDoor,iScore);
			else
				m_diHScore[m_iNowDoor] = iScore;
		}
		if( m_iHMedal < iMedal)
		{
			// Adds only the improvement: with total 10, old best 1 and new 3, MyStar becomes 12,
			// and its setter recomputes the title level.
			MyStar = m_iTotalMedal + iMedal-m_iHMedal;
			m_iHMedal = iMedal;
			if(!m_diHMedals.ContainsKey(m_iNowDoor))
				m_diHMedals.Add(m_iNowDoor,iMedal);
			else
				m_diHMedals[m_iNowDoor] = iMedal;
		}
		// A run that earns any medal on the furthest reached stage or beyond advances progress by
		// one stage.
		if(iMedal > 0 && m_iNowDoor >= m_iDoor)
			m_iDoor++;

		Debug.LogWarning("Player SetHightScore :"+m_iDoor+" "+m_iNowDoor+" "+getScore(m_iNowDoor) +" "+getMedal(m_iNowDoor));
	}
	// 設定Doormap的單關資料
	public void setData(int iMap, int iMedal, int iScore)
	{
		// Overwrites the stored bests without comparing them, and leaves the medal total and the
		// cached current-stage bests unchanged.
		if(!m_diHScore.ContainsKey(iMap))
			m_diHScore.Add(iMap,iScore);
		else
			m_diHScore[iMap] = iScore;
		if(!m_diHMedals.ContainsKey(iMap))
			m_diHMedals.Add(iMap,iMedal);
		else
			m_diHMedals[iMap] = iMedal;
	}
	// 設定目前所在關卡
	public void StarDoor(int iMap)
	{
		// Caches this stage's bests so that SetHightScore compares against them; unknown stages
		// start at 0.
		m_iNowDoor = iMap;
		if(m_diHScore.ContainsKey(iMap))
			m_iHScore = m_diHScore[iMap];
		else
			m_iHScore = 0;
		if(m_diHMedals.ContainsKey(iMap))
			m_iHMedal = m_diHMedals[iMap];
		else
			m_iHMedal = 0;
	}
	public int getNowMap()
	{
		return m_iNowDoor;
	}
	// 取得房間的最高分
	public int getScore(int iMap)
	{
		if(m_diHScore.ContainsKey(iMap))
			return m_diHScore[iMap];
		return 0;
	}
	// 取得房間最高 獲得勳章數
	public int getMedal(int iMap)
	{
		if(!(null == m_diHMedals) && m_diHMedals.ContainsKey(iMap))
			return m_diHMedals[iMap];
		return 0;
	}
	public int HDoor
	{
		get
		{
			return m_iDoor;
		}
		set
		{
			m_iDoor = value;
		}
	}
	public int MyStar
	{
		get
		{
			return m_iTotalMedal;
		}
		set
		{
			// Every assignment recomputes the title level, so set the total through this property
			// to keep the two in step.
			m_iTitleLv = DataManager.getTitleLv(value);
			m_iTotalMedal = value;
		}
	}
	public int MyTitleLv
	{
		get
		{
			return m_iTitleLv;
		}
	}	
	public ushort Model
	{
		set
		{
			if(null == m_kChar)
				return;
			m_kChar.setModel(value);
		}
		get
		{
			if(null == m_kChar)
				return 0;				
			return (ushort)m_kChar.Model;
		}
	}
}
