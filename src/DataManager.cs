/*
 * Loads tab-separated game tables (quizzes, items, shop entries, rewards, rank titles, tips) from
 * paths given by WWWManager and keeps them in static collections that static getters read. Start
 * runs the loader coroutines one after another, and the order matters: each shop row looks up an
 * already loaded item info and writes its price into it. Every loader splits the text into lines,
 * skips empty lines and lines starting with '/', splits each line on tabs, and drops rows that
 * have too few columns or an id that is not an integer. Getters return null, zero or a computed
 * default when an id is absent. OnDestroy clears and nulls the dictionaries and the tip list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{
	/// <summary>
	/// Index into the cached column strings built by getRankTitleStr; eNum is the member count and
	/// serves as the array size.
	/// </summary>
	public enum eRankTitleStr
	{
		eName = 0,
		eStar = 1,
		eArmor = 2,
		eShield = 3,
		ePower = 4,
		eNum = 5,
	}
	
	/// <summary>
	/// One row of rank title data; the name column holds a language string id, which the
	/// constructor resolves to text.
	/// </summary>
	public class RankTitleInfo
	{
		public int m_ID;
		public string m_iName = string.Empty;
		public int m_iStar;
		public int m_iHP;
		public int m_iMP;
		public int m_iPower;
		
		public RankTitleInfo( int id, int name, int star, int hp, int mp, int power )
		{
			m_ID = id;
			m_iName = Language.getString( name );
			m_iStar = star;
			m_iHP = hp;
			m_iMP = mp;
			m_iPower = power;
		}
	}
	
	/// <summary>
	/// Star threshold of each rank title, in the same order as m_lRankTitleDatas; loadRankTitleData
	/// fills it at the end and getTitleLv searches it.
	/// </summary>
	private static int[] m_liRankTitleStars;
	/// <summary>
	/// Newline-joined columns for getRankTitleStr, indexed by eRankTitleStr and built only while
	/// this is null.
	/// </summary>
	private static string[] m_lzNames;
	
	/// <summary>
	/// Item infos keyed by id; shop loading writes prices into these same objects.
	/// </summary>
	private static Dictionary<int , ItemInfo> m_dItemInfos;
	private static Dictionary<int , ShopData> m_dShopDatas;
	private static Dictionary<int , RewardData> m_dRewardDatas;
	private static Dictionary<int , QuizData> m_dQuizDatas = null;
	private static List<RankTitleInfo> m_lRankTitleDatas;
	
	/// <summary>
	/// Language string ids of the tips, one per row of tipData.
	/// </summary>
	private static List<int> m_liTipDatas;

	/// <summary>
	/// Each yield waits for the previous loader to finish, so shop loading finds the item infos
	/// already in place. A static getter called before its loader has run finds its collection
	/// still null.
	/// </summary>
	IEnumerator Start()
	{
		yield return StartCoroutine( loadQuizData() );
		yield return StartCoroutine( loadItemInfo() );
		yield return StartCoroutine( loadShopData() );
		yield return StartCoroutine( loadRewardData() );
		yield return StartCoroutine( loadRankTitleData() );
		yield return StartCoroutine( loadTipData() );
	}
	
	/// <summary>
	/// Clears and nulls the static tables; the rank title list, the star thresholds and the cached
	/// strings are left as they are.
	/// </summary>
	public void OnDestroy()
	{
		m_dQuizDatas.Clear();
		m_dQuizDatas = null;
		
		m_dItemInfos.Clear();
		m_dItemInfos = null;
		
		m_dShopDatas.Clear();
		m_dShopDatas = null;
		
		m_dRewardDatas.Clear();
		m_dRewardDatas = null;
		
		m_liTipDatas.Clear();
		m_liTipDatas = null;
	}
	
	public static string getRandTip()
	{
		// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
		// Count-1.
		int iID = UnityEngine.Random.Range( 0, m_liTipDatas.Count );
		return Language.getString( m_liTipDatas[iID] );
	}

	public static string getQuizTypeStr( eQuizType eType )
	{
		// Quiz types without a case here fall back to string id 212.
		switch( eType )
		{
		case eQuizType.eMobQ : return Language.getString( 213 );
		case eQuizType.eBoss : return Language.getString( 214 );
		case eQuizType.eKillQ : return Language.getString( 215 );
		case eQuizType.eSurvival : return Language.getString( 216 );
		}
		
		return Language.getString( 212 );
	}

	public static QuizData getQuizData( int iID )
	{
		if( m_dQuizDatas.ContainsKey( iID ) )
		{
			return  m_dQuizDatas[iID];
		}
		
		return null;
	}
	
	/// <summary>
	/// Yields each frame until the request is done, then parses quizData into m_dQuizDatas; empty
	/// text ends the coroutine with the dictionary left empty.
	/// </summary>
	static IEnumerator loadQuizData()
	{
		m_dQuizDatas = new Dictionary<int, QuizData>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "quizData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading quizData path = " + szWWWPath );
		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}	
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading quizData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded quizData text empty " + szContext );
			yield break;
		}
		
		string[] szLines = szContext.Split('\n');
		
		int iID = 0;
		int iName = 0;
		int iTargetNum = 0;
		int iTmp = 0;
		string zName = string.Empty;
		int iContent = 0;
		string zContent = string.Empty;
		string szTargetIcon = null;
		
		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			// A row needs at least ten columns: id, enable flag, a value for column 2, target
			// count, name id, content id, three scores and a target icon name.
			if( null != szSplit && szSplit.Length >= 10 )
			{
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}

				if( false == int.TryParse( szSplit[1], out iTmp ) )
				{
					continue;
				}
				
				// Column 1 works as an enable flag, and 0 drops the row. iTmp is then reused for
				// column 2, which defaults to 1 and becomes the second QuizData argument.
				if( iTmp == 0 )
				{
					continue;
				}
				
				if( false == int.TryParse( szSplit[2], out iTmp ) )
				{
					iTmp = 1;
				}
				
				if( false == int.TryParse( szSplit[3], out iTargetNum ) )
				{
					iTargetNum = 1;
				}
				
				// Unparsable name or content ids fall back to the fixed string ids 207 and 208.
				if( false == int.TryParse( szSplit[ 4 ], out iName ) )
				{
					zName = Language.getString( 207 );
				}
				else
				{
					zName = Language.getString( iName );
				}

				if( false == int.TryParse( szSplit[ 5 ], out iContent ) )
				{
					zContent = Language.getString( 208 );
				}
				else
				{
					zContent = Language.getString( iContent );
				}
				
				// Three scores from columns 6 to 8; each one that fails to parse becomes 0.
				int[] iScores = new int[ 3 ];
				
				if( false == int.TryParse( szSplit[ 6 ], out iScores[0] ) )
				{
					iScores[0] = 0;
				}
				
				if( false == int.TryParse( szSplit[ 7 ], out iScores[1] ) )
				{
					iScores[1] = 0;
				}
				
				if( false == int.TryParse( szSplit[ 8 ], out iScores[2] ) )
				{
					iScores[2] = 0;
				}
				
				szTargetIcon = szSplit[9];
				
				QuizData kData = new QuizData( iID, iTmp, iTargetNum, zName, zContent, iScores, szTargetIcon );
				
				// Quiz ids must be unique, since Dictionary.Add throws on a repeated key.
				m_dQuizDatas.Add( iID, kData );
			}
		}
		
		yield return true;
	}
	
	public static RewardData getRewardData( int iID )
	{
		if( m_dRewardDatas.ContainsKey( iID ) )
		{
			return  m_dRewardDatas[iID];
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the item type chosen by the reward's RewardData; an unknown id logs a warning and
	/// yields Gold.
	/// </summary>
	public static Item.EType getRewardID( int iID )
	{
		if( m_dRewardDatas.ContainsKey( iID ) )
		{
			RewardData kRewardData = (RewardData)m_dRewardDatas[iID];
			return kRewardData.GetReward();
		}
		
		Debug.LogWarning( "!!!GetReward " + iID );
		return Item.EType.Gold;	
	}
	
	static IEnumerator loadRewardData()
	{
		m_dRewardDatas = new Dictionary<int, RewardData>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "rewardData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading rewardData path = " + szWWWPath );
		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}		
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading rewardData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded rewardData text empty " + szContext );
			yield break;
		}
		
		string[] szLines = szContext.Split('\n');

		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			// A row holds an id, an enable flag, comma-separated counts and comma-separated item
			// type ids.
			if( null != szSplit && szSplit.Length >= 4 )
			{
				int iID;
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}

				int iTmp;
				if( false == int.TryParse( szSplit[1], out iTmp ) )
				{
					continue;
				}
				
				if( iTmp == 0 || szSplit[2].Length == 0 )
				{
					continue;
				}
				
				string[] szRates = szSplit[2].Split(',');
				string[] szItems = szSplit[3].Split(',');
				
				int iNumSize = szRates.Length;
				int iItemSize = szItems.Length;
				// Counts and item ids pair up by position, so lists of unequal length drop the
				// whole row. For example, counts "5,10" with items "3,7" add 5 of type 3 and 10 of
				// type 7.
				if( iNumSize != iItemSize )
				{
					continue;
				}
		
				RewardData kData = new RewardData( iID );
				
				for( int i = 0 ; i < iItemSize ; i ++ )
				{
					int iItemID;
					// A bad item id skips only that pair. A bad or negative count becomes 1, while
					// a count of 0 is kept.
					if( false == int.TryParse( szItems[i], out iItemID ) )
					{
						continue;
					}

					Item.EType eIemType = (Item.EType)iItemID;
				
					int iNum;
					if( false == int.TryParse( szRates[i], out iNum ) )
					{
						iNum = 1;
					}
					
					if( iNum < 0 )
					{
						iNum = 1;
					}
					
					kData.AddItem( eIemType, iNum );				
				}
				
				m_dRewardDatas.Add( iID, kData );
			}
		}
		
		yield return true;
	}
	
	public static ItemInfo getItemInfo( int iID )
	{
		if( m_dItemInfos.ContainsKey( iID ) )
		{
			return  m_dItemInfos[iID];
		}
		
		return null;
	}
	
	/// <summary>
	/// Casts the stored info to WeaponUpgrade; only rows of the ATT1_LV, ATT2_LV and ATT3_LV types
	/// are built as WeaponUpgrade.
	/// </summary>
	public static WeaponUpgrade getWeaponUpgrade( int iID )
	{
		if( m_dItemInfos.ContainsKey( iID ) )
		{
			return (WeaponUpgrade)m_dItemInfos[iID];
		}
		
		return null;
	}
	
	static IEnumerator loadItemInfo()
	{
		m_dItemInfos = new Dictionary<int, ItemInfo>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "itemData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading itemData path = " + szWWWPath );

		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}		
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading itemData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded itemData text empty " + szContext );
			yield break;
		}
		
		string[] szLines = szContext.Split('\n');

		int iID = 0;
		int iName = 0;
		int iHiddle = 0;
		int iType = 0;
		
		eAbilityType eType  = eAbilityType.NUM;
		ItemInfo kItem = null;
		
		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			// A row needs ten columns: id, enable flag, ability type, five floats passed to init,
			// a name id and a text field passed to the constructor.
			if( null != szSplit && szSplit.Length >= 10 )
			{
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}
			
				if( false == int.TryParse( szSplit[1], out iHiddle ) )
				{
					iHiddle = 0;
				}
				
				// A flag or type that is 0 or fails to parse drops the row.
				if( iHiddle == 0 )
				{
					continue;
				}
				
				if( false == int.TryParse( szSplit[2], out iType ) )
				{
					iType = 0;
				}

				if( iType == 0 )
				{
					continue;
				}

				float fVal1;
				
				if( false == float.TryParse( szSplit[3], out fVal1 ) )
				{
					fVal1 = 0;
				}
				
				float fVal2;
	
				if( false == float.TryParse( szSplit[4], out fVal2 ) )
				{
					fVal2 = 0;
				}
				
				float fVal3;
	
				if( false == float.TryParse( szSplit[5], out fVal3 ) )
				{
					fVal3 = 0;
				}
				
				float fVal4;
	
				if( false == float.TryParse( szSplit[6], out fVal4 ) )
				{
					fVal4 = 0;
				}
				
				float fVal5;
	
				if( false == float.TryParse( szSplit[7], out fVal5 ) )
				{
					fVal5 = 0;
				}
				
				if( false == int.TryParse( szSplit[8], out iName ) )
				{
					iName = 0;
				}
				
				// The ability type picks the ItemInfo subclass. Types without a case give null,
				// and the row is dropped. DropItemInfo takes only the id.
				eType = (eAbilityType)iType;
				
				switch( eType )
				{
				case eAbilityType.ATT1_LV:
				case eAbilityType.ATT2_LV:
				case eAbilityType.ATT3_LV:
					kItem = new WeaponUpgrade( iID, iName, szSplit[9], eType );
					break;
					
				case eAbilityType.WEAPON:
					kItem = new WeaponItem( iID, iName, szSplit[9] );
					break;
					
				case eAbilityType.EQUIP:
					kItem = new AbilityEquip( iID, iName, szSplit[9] );
					break;
				case eAbilityType.SHIELD:
					kItem = new AbilityShield( iID, iName, szSplit[9] );
					break;
				
				case eAbilityType.ENGINE:
					kItem = new AbilitySpeed( iID, iName, szSplit[9] );
					break;

				case eAbilityType.BOMB:
					kItem = new BombUpgrade( iID, iName, szSplit[9] );
					break;
					
				case eAbilityType.DOUBLE_FIX:
					kItem = new FixUpgrade( iID, iName, szSplit[9] );
					break;
					
				case eAbilityType.DOUBLE_SHIELD:
					kItem = new ShieldUpgrade( iID, iName, szSplit[9] );
					break;

				case eAbilityType.GOLD_SUCTUIN:
					kItem = new GoldUpgrade( iID, iName, szSplit[9] );
					break;
				
				case eAbilityType.DROP_ITEM:
					kItem = new DropItemInfo( iID );
					break;

				default:
					kItem = null;
					break;
				}
				
				if( null == kItem )
				{
					continue;
				}
				
				kItem.init( fVal1, fVal2, fVal3, fVal4, fVal5 );
				
				// A repeated id logs an error and keeps the first entry.
				if( m_dItemInfos.ContainsKey( iID ) )
				{
					Debug.LogError( "ItemInfo exist" + iID );
				}
				else
				{
					m_dItemInfos.Add( iID, kItem );
				}
				
			}
		}
		
		yield return true;
	}
	
	public static ShopData getShopData( int iID )
	{
		if( m_dShopDatas.ContainsKey( iID ) )
		{
			return (ShopData)m_dShopDatas[iID];
		}
		
		return null;
	}
	
	static IEnumerator loadShopData()
	{
		m_dShopDatas = new Dictionary<int, ShopData>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "shopData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading shopData path = " + szWWWPath );
		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}		
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading shopData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded shopData text empty " + szContext );
			yield break;
		}
		
		string[] szLines = szContext.Split('\n');

		int iID = 0;
		int iPrice = 0;
		int iOpen = 0;
		int iType = 0;
		ItemInfo kInfo = null;
		
		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			// A row holds an id, an enable flag, a price and an ability type; the id must match an
			// item info that is already loaded.
			if( null != szSplit && szSplit.Length >= 4 )
			{
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}
			
				if( false == int.TryParse( szSplit[1], out iOpen ) )
				{
					iOpen = 0;
				}
				
				if( iOpen == 0 )
				{
					continue;
				}
				
				if( false == int.TryParse( szSplit[2], out iPrice ) )
				{
					iPrice = 0;
				}
				
				if( false == int.TryParse( szSplit[3], out iType ) )
				{
					iType = 0;
				}
				
				kInfo = getItemInfo( iID );
				
				if( null == kInfo )
				{
					continue;
				}

				ShopData kData = new ShopData( iID, iPrice, (eAbilityType)iType );
				
				if( null != kData )
				{
					// Copies the shop price onto the shared ItemInfo, so callers of getItemInfo
					// see the price too.
					kInfo.iPrice = iPrice;
					m_dShopDatas.Add( iID, kData );
				}
			}
		}
		
		yield return true;
	}	


	/// <summary>
	/// Rows keep their file order, so a title's list index is the level that getRankTitle takes and
	/// getTitleLv returns.
	/// </summary>
	static IEnumerator loadRankTitleData()
	{
		m_lRankTitleDatas = new List<RankTitleInfo>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "rankTitleData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading rankTitleData path = " + szWWWPath );
		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}		
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading rankTitleData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded rankTitleData text empty " + szContext );
			yield return true;
		}
		
		string[] szLines = szContext.Split('\n');

		int iID = 0;
		int iName = 0;
		int iStar = 0;
		int iHp = 0;
		int iMp = 0;
		int iPower = 0;
		RankTitleInfo kInfo = null;
		
		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			if( null != szSplit && szSplit.Length >= 6 )
			{
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}
			
				if( false == int.TryParse( szSplit[1], out iName ) )
				{
					iName = 0;
				}
				
				if( false == int.TryParse( szSplit[2], out iStar ) )
				{
					iStar = 0;
				}
				
				if( false == int.TryParse( szSplit[3], out iHp ) )
				{
					iHp = 0;
				}
				
				if( false == int.TryParse( szSplit[4], out iMp ) )
				{
					iMp = 0;
				}
				
				if( false == int.TryParse( szSplit[5], out iPower ) )
				{
					iPower = 0;
				}

				kInfo = new RankTitleInfo( iID, iName, iStar, iHp, iMp, iPower );
				m_lRankTitleDatas.Add( kInfo );
			}
		}
		
		// Copies each title's star count into the parallel threshold array.
		m_liRankTitleStars = new int[m_lRankTitleDatas.Count];
		for( iID = 0; iID < m_lRankTitleDatas.Count; iID ++ )
		{
			m_liRankTitleStars[iID] = m_lRankTitleDatas[iID].m_iStar;
		}
		
		yield return true;
	}
	
	static IEnumerator loadTipData()
	{
		m_liTipDatas = new List<int>();
		
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.DATA, "tipData", eAssetType.TEXT );	
		WWW www = new WWW( szWWWPath );
		
		Debug.Log( "[DataManager] loading TipData path = " + szWWWPath );
		if( null == www )
		{
			Debug.LogWarning( "[DataManager] null www" );
			yield return true;
		}		
		
		while( false == www.isDone )
		{
			yield return false;
		}
		
		if( null != www.error )
		{
			Debug.LogWarning( "[DataManager] loading TipData error = " + www.error );
			yield return true;
		}
		
		string szContext = www.text;
		
		if( null == szContext || szContext.Length == 0 )
		{
			Debug.Log( "[DataManager] loaded TipData text empty " + szContext );
			yield break;
		}
		
		string[] szLines = szContext.Split('\n');

		int iID = 0;

		foreach( string szLine in szLines )
		{
			if( szLine.Length == 0 )
			{
				continue;
			}
			
			if( szLine[0] == '/' )
			{
				continue;
			}
			
			string[] szSplit = szLine.Split('\t');
			
			if( null != szSplit && szSplit.Length >= 1 )
			{
				if( false == int.TryParse( szSplit[0], out iID ) )
				{
					continue;
				}
			
				// Only the first column is read; any extra columns are ignored.
				m_liTipDatas.Add( iID );
			}
		}

		yield return true;
	}
	
	public static RankTitleInfo getRankTitle( int iIdx )
	{
		if( null == m_lRankTitleDatas )
		{
			return null;
		}
		
		// An index out of range returns null instead of throwing.
		if( iIdx < 0 || iIdx >= m_lRankTitleDatas.Count )
		{
			return null;
		}
		
		return (RankTitleInfo)m_lRankTitleDatas[iIdx];
	}
	
	public static int getRankTitleNum()
	{
		if( null == m_lRankTitleDatas )
		{
			return 0;
		}
		
		return m_lRankTitleDatas.Count;
	}
	
	public static int getTitleLv( int iStars )
	{
		if( null == m_liRankTitleStars )
		{
			return 0;
		}
		
		// Scans from the last title down and returns the first index whose threshold is at most
		// iStars. For example, thresholds {0, 10, 30} with 15 stars give 1, and fewer stars than
		// every threshold give 0.
		for( int i = m_liRankTitleStars.Length-1; i >= 0; i -- )
		{
			if( iStars >= m_liRankTitleStars[i] )
			{
				return i;
			}
		}
		
		return 0;
	}
	
	public static WeaponUpgrade getWeaponItem( PlayerWeapon.EType eWeaponType, int iLv )
	{
		// Weapon level rows use the id 1000 + type*100 + level, so a type value of 2 at level 5
		// looks up id 1205.
		int id = (int)eWeaponType*100 + 1000 + iLv;
		if( m_dItemInfos.ContainsKey( id ) )
		{
			return (WeaponUpgrade)m_dItemInfos[id];
		}
		
		return null;
	}
	
	public static float getMaxShield( int iLv )
	{
		// Shield rows use the id 200 + level. With no matching row the result is 30 plus 30 per
		// level, so level 3 gives 120.
		int id = 200 + iLv;
		if( m_dItemInfos.ContainsKey( id ) )
		{
			AbilityShield kTmp = (AbilityShield)m_dItemInfos[id];
			return 30.0f + kTmp.iExtraMp;
		}
		
		return 30.0f + iLv*30.0f;
	}

	public static float getMaxHp( int iLv )
	{
		// Hp rows use the id 100 + level. A matching row gives 50 + iExtraHp; with no row the
		// result is 50 plus 50 per level, so level 2 gives 150.
		int id = 100 + iLv;
		if( m_dItemInfos.ContainsKey( id ) )
		{
			AbilityEquip kTmp = (AbilityEquip)m_dItemInfos[id];
			return 50.0f + kTmp.iExtraHp;
		}
		
		return 50.0f + iLv*50.0f;
	}
	
	public static string getRankTitleStr( eRankTitleStr eType )
	{
		if( null == m_lRankTitleDatas )
		{
			return string.Empty;
		}
		
		// Built once, on the first call; later calls return the cached text even if the title list
		// has changed.
		if( null == m_lzNames )
		{
			m_lzNames = new string[(int)eRankTitleStr.eNum];
			
			m_lzNames[(int)eRankTitleStr.eName] = string.Empty;
			m_lzNames[(int)eRankTitleStr.eStar] = string.Empty;
			m_lzNames[(int)eRankTitleStr.eArmor] = string.Empty;
			m_lzNames[(int)eRankTitleStr.eShield] = string.Empty;
			m_lzNames[(int)eRankTitleStr.ePower] = string.Empty;

			RankTitleInfo kTmp = null;
			// Loops over the threshold array's length, which equals the title count once loading
			// has finished.
			for( int i = 0; i < m_liRankTitleStars.Length; i ++ )
			{
				kTmp = (RankTitleInfo)m_lRankTitleDatas[i];
				
				// Each column gets one line per title, and the armor, shield and power lines get a
				// leading '+', as in "+50\n".
				m_lzNames[(int)eRankTitleStr.eName] += kTmp.m_iName + "\n";
				m_lzNames[(int)eRankTitleStr.eStar] += kTmp.m_iStar + "\n";
				m_lzNames[(int)eRankTitleStr.eArmor] += "+" + kTmp.m_iHP + "\n";
				m_lzNames[(int)eRankTitleStr.eShield] += "+" + kTmp.m_iMP+ "\n";
				m_lzNames[(int)eRankTitleStr.ePower] += "+" + kTmp.m_iPower + "\n";
			}			
		}
		
		return m_lzNames[(int)eType];
	}
}
