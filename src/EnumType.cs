/*
 * Declares the program's shared enumerations and three callback delegate types; nothing here runs.
 * Several enums end in a NUM member equal to the count of the members before it, for use as a size
 * or loop bound. WWWManager reads eResourceType and eAssetType: the first indexes its folder table
 * and the second picks a file extension, so their order and values matter there.
 */
using UnityEngine;

public enum ePlayerGender
{
	MALE = 0,
	FEMALE = 1,
	/// <summary>
	/// NUM is 2, a count rather than a gender.
	/// </summary>
	NUM = 2,
}

public enum eBikeButton
{
	STEM        =  0,
	WHEEL       =  1,
    L_BREAK     =  2,
    R_BREAK     =  3,
	BAR         =  4,
    L_UP		=  5,
    L_LEFT		=  6,
    L_RIGHT	    =  7,
    L_DOWN	    =  8,
	
    R_UP		=  9,
    R_LEFT		= 10,
    R_RIGHT		= 11,
    R_DOWN		= 12,
	/// <summary>
	/// NUM and NONE are both 13, one past R_DOWN. That puts them outside the button range 0 to 12,
	/// and code comparing against either one cannot tell them apart.
	/// </summary>
	NUM			= 13,
	NONE		= 13
}

public delegate void ShieldEnableChangedDelegate();
/// <summary>
/// ArmorHPChangedDelegate passes a ratio already formed, while IntPropertyChangedDelegate passes
/// the current value with its maximum so a handler can form the ratio itself.
/// </summary>
public delegate void ArmorHPChangedDelegate(float fHPRatio);
public delegate void IntPropertyChangedDelegate ( int iCurrentValue, int iMaxValue );

public enum ENetEventID
{
	eNE_None = 0,
	eNE_Connected = 1,
	eNE_Disconnected = 2,
	eNE_ConnectError = 3,
}

internal enum GUIUtilityType
{
	BUTTON = 0,
	CIRCULAR_LIST = 1,
}

public enum eLanguageType
{
	CHINESE = 0,
	ENGLISH = 1,
	NUM     = 2,
}



public enum eCharProp
{
	GoldProp  = 20,
	ModelProp = 21,
	StarProp  = 22,
	DoorProp  = 23
}

public enum eAbilityType {
    WEAPON = 1,
    GADGET = 2,
    EQUIP  = 3,
    SHIELD = 4,
    ENGINE = 5,
    BOMB   = 6,
    DOUBLE_SHIELD = 7,
    DOUBLE_FIX    = 8,
    GOLD_SUCTUIN  = 9,
    ATT1_LV = 10,
    ATT2_LV = 11,
    ATT3_LV = 12,
    DROP_ITEM = 13,
    /// <summary>
    /// Members start at 1, so NUM is 14, one past DROP_ITEM, and not a count of 13. An array
    /// indexed directly by these values needs 14 slots, with slot 0 unused.
    /// </summary>
    NUM = 14
};

public enum eGuiTurnType
{
    ARROW_RIGHT = 0,
    /// <summary>
    /// Members after ARROW_RIGHT take implicit values that run on by one, so DoorL is 5 and GO is
    /// 11. Inserting a member renumbers everything after it.
    /// </summary>
    ARROW_LEFT,
    ARROW_STAR_Y,
    ARROW_STAR_R,
    ARROW_STAR_RIGHT,
	
	//for door
	DoorL,
	DoorR,
    MainR,
    MainL,
    GOL,
    GOR,
    GO
};


public enum eErrCode
{
    /// <summary>
    /// NO_ERROR is the only zero and every other member is negative. Some values are left unused,
    /// such as -47 to -58, so an int cast to eErrCode may match no named member.
    /// </summary>
    NO_ERROR            = 0,
	EMPTY_ERROR			= -1,
	PWD_ERROR           = -2,
	ONLINE_ERROR        = -3,
	SERVER_MAINTAIN		= -4,
	DB_WAITED			= -5,
	PWD_TIME_OUT		= -6,
	
	DataError			= -7,
	QUERY_WAIT			= -8,
	MUCH_CHAR			= -9,
	ERROR_STATE			= -10,
	CREATE_FAIL			= -11,
	KICK_CON			= -12,
	ERROR_AUTH			= -13,
	LOGIN_ERROR			= -14,
	NO_AUTH				= -15,
	CREATE_ROOM			= -16,
	NO_ROOM				= -17,
	ROOM_OVER			= -18,
	NO_MAP				= -19,
	SAVE_LOCK			= -20,
	OFFLINE				= -21,
	INVITE_OVER			= -22,
	INVITE_NO_CREATE		= -23,
	IS_FRIEND			= -24,
	FRIEND_OVER			= -25,
	TA_FRIEND_OVER			= -26,
	INVITE_TIME			= -27,
	NOT_FRIEND			= -28,
	INVITE_NO_JOIN			= -29,
	ANS_NO				= -30,
	CoolTime				= -31,

	NoBike					= -32,
	NoSale					= -33,
	NoStar					= -34,
	NoGold					= -35,
	GenderError				= -36,
	MakeUpError				= -37,
	NoSkill					= -38,
	BuyError				= -39,
	NoItem					= -40,
	NoUpdate				= -41,
	ErrorItem				= -42,
	BikeExist				= -43,
	ErrorCombine			= -44,
	SkillFail				= -45,
	ErrorBox				= -46,
	AuthError				= -59,
	
	NoLaBarTime				= -60,
	ErrorLaBar				= -61,
	ErrSkillExist			= -62,
	NoSearchID				= -63,
	
	ErrorNumStr			= -96,
	ErrorEnNumStr			= -97,
	ErrorEnStr				= -98,
	ErrorSpcStr				= -99,
	
	SolrotixLoginError			= -100,
	SolrotixMaintain			= -101,
	DelCharFail			= -110,
	NoCharError			= -111
}

/// <summary>
/// Order must match WWWManager.m_szResourcePath, which is indexed by the cast int: MAP, value 2,
/// selects "/mapBundles/". NUM is 16, the table's length, so it is not a valid index there.
/// </summary>
public enum eResourceType
{
	AVATAR = 0,
	PET    = 1,
	MAP    = 2,
    BIKE   = 3,
    MUSIC  = 4,
    SOUND  = 5,
    GUI_DATA = 6,
    GUI_TEXTURE = 7,
    SKILL = 8,
    LANGUAGE = 9,
    EFFECT = 10,
    ITEM = 11,
    SKILL_ICON = 12,
    STATE_ICON = 13,
    PROP = 14,
    DATA = 15,
    NUM    = 16,
}

public enum eLoginState
{
	eNoAcc    = 1,
	eAuthOK   = 2,
	eNoChar   = 3
}

public enum eApplicationState
{
    START,
    ACTIVATED,
    LOADING,
    BREAK_LOADING,
    IN_GAME,
    DEACTIVATED
}



public enum eQuizType {
    eCollectQ = 1,//收集类
    eMobQ     = 2,//干掉一定数量的野怪类
    eKillQ    = 3,//PK类
    eSurvival = 4,//生存类
    eBoss     = 5,//干掉BOSS类
}

public enum eMemState
{
	STRANGER = 0,
	OFF_LINE = 1,
	ON_LINE  = 2,
	PLAY     = 3,
	ROOM     = 4,
	CREATE	 = 5,
}

/// <summary>
/// The two answer enums hold identical values but are distinct types, so passing one as the other
/// needs a cast through int.
/// </summary>
public enum eResFriendInviteAnswer {
	NO	= 0,
	YES	= 1
}
public enum eResRoomInviteAnswer {
	NO	= 0,
	YES	= 1
}

public enum eITEM_TYPE_BASE
{
	//----Ability------
	eABILITY_HP				= 100,
	eABILITY_MP				= 200,
	eABILITY_ENGER			= 300,
	//----Equip--------
	eEQUIP_BOMB				= 400,
	eEQUIP_SHUELD			= 500,
	eEQUIP_FIX				= 600,
	eEQUIP_GOLD				= 700,

	//----Weapon-------
	eWEAPON_ATT_BASE		= 1000,
	eWEAPON_ATT1			= 1100,
	eWEAPON_ATT2			= 1200,
	eWEAPON_ATT3			= 1300,
	eDROP_ITEM				= 1400,
}

public enum eAvatarPart
{
	HAIR = 0,
	FACE = 1,
	UBODY = 2,
	LBODY = 3,
	A_BACK = 4,
	A_HAND = 5,
	A_HEAD = 6,
	NUM    = 7,
}

public enum eAvatarColorType
{
	SKIN = 0,
	HAIR = 1,
	NUM  = 2
}

public enum eInfoType
{
	SKINNEDMESH_BONE = 0,
	ACCESSORY = 1,
	NUM  = 2
}

/// <summary>
/// WWWManager.getWWWLoadingPath gives TEXT the ".txt" extension and any other member
/// ".assetbundle". NUM is that method's default argument.
/// </summary>
public enum eAssetType
{
	SKINNEDMESH = 0,
	MESH	    = 1,
	MATERIAL    = 2,
	TEXTURE     = 3,
	SKELETON    = 4,
	ANIMATION   = 5,
	ACCESSORY   = 6,
	PARTICLE	= 7,
	MUSIC		= 8,
	SOUND		= 9,
	TEXT		= 10,
	BIKE		= 11,
	NUM			= 12,
}

public enum eAvatarAnimation
{
	idle = 0,
	ride = 1,
	LeftB = 2,
	LeftA = 3,
	MiddleA = 4,
	RightB = 5,
	RightA = 6,
	MiddleB = 7,
	Winner = 8,
	Loser = 9,
	NUM = 10
}

public enum eFontSize
{
	NORMAL = 0,
	BIG    = 1,
	SMALL  = 2,
	VERY_SMALL = 3,
	MIDDLE = 4,
	NUM    = 5
}



public enum eGUIType
{
    /// <summary>
    /// Values are implicit from 0, so NUM is 34. Inserting a member anywhere before NUM renumbers
    /// every later screen.
    /// </summary>
    EMPTY_LOADING = 0,
    LOGIN             ,
    MAIN              ,
    CREATE_AVATAR_NAME,
    MESSAGE           ,
    MESSAGE_CONFIRM   ,
    MESSAGE_ALERT     ,
    INPUT_CORRECTION_KEYBOARD,
	BIKE_INPUT        ,
	BIKE_CALIBRATE    ,
	SYS_OPTION        ,
    SYS_MANUAL        ,
	CIRCULAR_LIST     ,
    PROTOTYPE_GAME    ,
    ROOM_PRESTART     ,
	ROOM_HANGER       ,
    ROOM_ACHIEVE      ,
    PART_UP_WEAPON    ,
    PART_UP_EQUIP     ,
    PART_UP_ABILITY   ,
    MISSION_BRIEFING  ,
    PART_MISSION      ,
    PART_TITLE        ,
	PART_RANK_TITLE   ,
	PART_RESULT       ,
	PART_ALL_RANK     ,
	PART_LEVEL_RANK   ,
    PART_INGAME_PAUSE ,
    PART_MAP_BASE     ,
    PART_MAP_00       ,
    PART_MAP_01       ,
    PART_MAP_02       ,
    PART_MAP_03       ,
	DORLATRO_LOGIN   ,
    NUM
};

public enum eMusicName
{
    MUSIC02       = 0,
    MUSIC_MAIN    = 1,
	MUSIC_EASY_1  = 2,
	MUSIC_EASY_2  = 3,
	MUSIC_PK      = 4,
	MUSIC_RACE_1  = 5,
	MUSIC_RACE_2  = 6,
	MUSIC_LOSS    = 7,
	MUSIC_WIN     = 8,
	NUM
};

public enum eSoundID
{
    NONE               = 0,
	UI_SELECTITEM      = 1,
	UI_CONFIRM         = 2,
	GET_ITEM           = 11,
	WARNING            = 12,
	SEAL               = 13,
	MISSION_COMPLETED  = 14,
	MISSION_FAILED     = 15,
	
	SHOOT_LASER        = 21,
	SHOOT_BULLET1      = 22,
};

public enum eRoomType
{
	NONE   = 0,
	LOBBY  = 1,
	HANGER = 2,
	ACHIEVE = 3,
    /// <summary>
    /// Bank jumps to 12 after ACHIEVE at 3, leaving 4 to 11 unused.
    /// </summary>
    Bank   = 12,
};
/// <summary>
/// Values fall into ranges (under 10, the 20s, the 100s and the 200s) and are not listed in numeric
/// order: C2L_Login is 24 but follows C2L_ReqAuth at 26.
/// </summary>
public enum eNetProtocolType
{
// Share
    Res_ErrCode = 1,
    Res_Success = 2,
	Req_Quit    = 3,
	// Login
	ResAccState   = 20,
	L2C_SecKey    = 21,
	C2L_ReqAcc    = 22,
	L2C_ResAcc    = 23,
	C2L_ReqAuth   = 26,
	C2L_Login     = 24,
    L2C_Login     = 25,
	// Gate
	C2S_Login        = 100,
    S2C_Login        = 102,
	S2C_CharList  = 103,
	C2S_ReqEnter  = 104,
	S2C_ResEnter  = 105,
	C2G_Login        = 106,
	C2S_CreateChar   = 107,
	C2S_DelChar      = 108,
	S2C_CharDel      = 109,
	// Game
	G2C_Login     = 201,
	G2C_CharProp  = 202,
	G2C_State     = 203,
	G2C_Move      = 204,
	G2C_PopupUI   = 205,
	G2C_Channel   = 206,
	C2G_Signal    = 292,
	
	G2C_EnterMap  = 208, 
	G2C_QuitMap   = 209,
	C2G_ReqEnterMap = 210,
	
	C2G_GameOver  = 212,
	G2C_GameResult= 213,
	
	C2G_GetItem   = 214,
	C2G_EnterRoom = 230,
	C2G_Upgrade     = 231,
	C2G_SetWeapon       = 232,
	G2C_Ability     = 233,
	G2C_QList       = 234,
	C2G_CreateRoom        = 234,
	G2C_RoomMem = 235,
	G2C_MemInfo = 236,
	G2C_FriendState = 237,
	G2C_ReadyRoom = 238,
	G2C_ReadyMap 	= 239,
	C2G_ReqRoomInvite = 240,
	G2C_AskRoomInvite = 241,
	C2G_ResRoomInvite = 242,
	C2G_ReqInvite = 243,
	G2C_AskInvite = 244,
	C2G_ResInvite = 245,
	C2G_DelFriend = 246,

	
	C2G_Buy	= 260,
	G2C_Item = 261,
	C2G_MakeUp = 271,
	
	G2C_Speech = 281,
	C2G_Speech = 282,
	
	C2G_FaceOff	= 286,
	
	C2G_SearchFriend = 287,
	G2C_SearchFriend = 288,
	G2C_InviteList	= 289,
};

public enum eQuitOpt
{
	LOGIN = 0,
	CHAR  = 1,
	STOP_MAP = 2,
	RESUME_MAP = 3
};
