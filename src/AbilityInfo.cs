/*
 * Holds plain data records for quizzes, purchasable items and their upgrades, shop entries and
 * weighted random rewards. Each ItemInfo subclass fixes its eAbilityType in its constructor,
 * except WeaponUpgrade, which takes the type as a parameter. After constructing an item, a caller
 * passes five positional floats to init, and each subclass maps them onto its own fields, ignoring
 * any it does not use. RewardData builds a cumulative weight table through AddItem and draws a
 * weighted random entry from it with GetReward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class QuizData {
	public int iQuizID;
	public int iTargetNum = 1;
	public eQuizType eType = eQuizType.eCollectQ;
	public String szQuizName;
	public String szContext;
	public int[] iScore;
	public String szTargetIcon;
	
	public QuizData(int id,int type,int targetNum,String name,String content,int[] scores,String targetIcon) {
		iQuizID = id;
		// The raw int is cast straight to eQuizType, so callers must pass a value that matches the
		// enum's numbering.
		eType = (eQuizType)type;
		iTargetNum = targetNum;
		szQuizName = name;
		szContext = content;
		iScore = scores;
		szTargetIcon = targetIcon;
	}
}

public class ItemInfo {
	public int iID;
	public String szItemName;
	public String szIcon;
	public int iLv;
	public eAbilityType eType = eAbilityType.NUM;
	/// <summary>
	/// Stays -1 unless assigned after construction, because no constructor or init override here
	/// sets it.
	/// </summary>
	public int iPrice = -1;

	public ItemInfo(int id,int name,String icon,eAbilityType type) {
		iID = id;
		// The name arrives as a numeric key and is resolved to display text once, at construction.
		szItemName = Language.getString(name);
		szIcon = icon;
		eType = type;
	}

	/// <summary>
	/// The base version ignores all five values, so an ItemInfo built directly keeps its field
	/// defaults.
	/// </summary>
	public virtual void init(float v1,float v2,float v3,float v4,float v5) {

	}

}

public class WeaponItem : ItemInfo {
	public float fEquip = 1.0f;
	public float fShield = 1.0f;
	public float fSpeed = 1.0f;	
	public float fAttSpeed = 1.0f;

	public WeaponItem(int id,int name,String icon) : base(id,name,icon,eAbilityType.WEAPON) {
		
	}
	
	/// <summary>
	/// The level is set to 1 regardless of input, v1 to v4 fill the four factors in order, and v5
	/// is ignored.
	/// </summary>
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = 1;
		fEquip = v1;
		fShield = v2;
		fSpeed = v3;
		fAttSpeed = v4;
	}
}

public class WeaponUpgrade : ItemInfo {
	public int iWeapon;
	public float fPower;
	public int iBullet;
	public float fAttSpeed;

	public WeaponUpgrade(int id,int name,String icon,eAbilityType type) : base(id,name,icon,type) {
	}

	/// <summary>
	/// Values cast to int truncate toward zero, so v2 = 2.9 gives iLv 2 and v4 = 3.7 gives iBullet
	/// 3.
	/// </summary>
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iWeapon = (int)v1;
		iLv = (int)v2;
		fPower = v3;
		iBullet = (int)v4;	
		fAttSpeed = v5;
	}
}

public class AbilityEquip : ItemInfo {
	public int iExtraHp;
	
	public AbilityEquip(int id,int name,String icon) : base(id,name,icon,eAbilityType.EQUIP) {
		
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		iExtraHp = (int)v2;
	}
}

public class AbilityShield : ItemInfo {
	public int iExtraMp;
	
	public AbilityShield(int id,int name,String icon) : base(id,name,icon,eAbilityType.SHIELD) {
		
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		iExtraMp = (int)v2;
	}
}

public class AbilitySpeed : ItemInfo {
	public float fExtraSpeed;
	
	public AbilitySpeed(int id,int name,String icon) : base(id,name,icon,eAbilityType.ENGINE) {
		
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		fExtraSpeed = v2;
	}
}

public class BombUpgrade : ItemInfo {
	public int iExtraBomb;
	public int iBombPower;
	
	public BombUpgrade(int id,int name,String icon) : base(id,name,icon,eAbilityType.BOMB) {
		
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		iExtraBomb = (int)v2;
		iBombPower = (int)v3;
	}
}

public class FixUpgrade : ItemInfo {
	public float fEffRate;
	
	public FixUpgrade(int id,int name,String icon) : base(id,name,icon,eAbilityType.DOUBLE_FIX) {
		
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		fEffRate = v2;
	}
}

public class ShieldUpgrade : ItemInfo {
	public float fEffRate;
	
	public ShieldUpgrade(int id,int name,String icon) : base(id,name,icon,eAbilityType.DOUBLE_SHIELD) {
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		fEffRate = v2;
	}
}

public class GoldUpgrade : ItemInfo {
	public float fEffDist;
	
	public GoldUpgrade(int id,int name,String icon) : base(id,name,icon,eAbilityType.GOLD_SUCTUIN) {
	}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		iLv = (int)v1;
		fEffDist = v2;
	}
}

public class DropItemInfo : ItemInfo {
	public float fEffectTime;
	public float fEffectValue;

	/// <summary>
	/// Passes -1 as the name key and an empty icon, and iLv stays at its default of 0 because this
	/// init never sets it.
	/// </summary>
	public DropItemInfo(int id) : base(id,-1,String.Empty,eAbilityType.DROP_ITEM) {}
	
	public override void init(float v1,float v2,float v3,float v4,float v5) {
		fEffectTime = v1;
		fEffectValue = v2;
	}
}

//当前可购买的物品
public class ShopData {
	public int iShopID;
	public int iPrice;
	public eAbilityType eType = eAbilityType.NUM;

	public ShopData(int id,int price,eAbilityType type) {
		iShopID = id;
		iPrice = price;
		eType = type;
	}
}

public class RewardData {
	public List<Item.EType> m_iItems;
	public List<int> m_iNums;
	public int m_iMax;

	public RewardData(int id) {
		m_iMax = 0;
		m_iItems = new List<Item.EType>();
		m_iNums = new List<int>();
	}

	/// <summary>
	/// Each entry stores where its range starts, and m_iMax holds the running total weight. For
	/// example, AddItem(A,3) followed by AddItem(B,5) gives starts [0,3] and m_iMax 8.
	/// </summary>
	public void AddItem(Item.EType eID,int iNum) {
		m_iItems.Add(eID);
		m_iNums.Add(m_iMax);
		m_iMax += iNum;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so v lies in [0, m_iMax). The loop
	/// scans from the last entry backward and returns the first one whose start is not above v.
	/// With starts [0,3] and m_iMax 8, v values 0 to 2 return A and 3 to 7 return B. A zero-weight
	/// entry shares its start with the entry after it, so the backward scan always picks the later
	/// one. An empty table returns Gold.
	/// </summary>
	public Item.EType GetReward() {
		if(0 == m_iMax) return Item.EType.Gold;
		int v = UnityEngine.Random.Range(0,m_iMax);
		for(int i=m_iNums.Count-1;0<=i;i--) {
			if(v>=m_iNums[i]) return m_iItems[i];
		}
		return Item.EType.Gold;
	}
}
