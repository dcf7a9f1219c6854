/*
 * Defines the client's network message classes and keeps one shared instance of each. Every class
 * derives from MsgBase and sets its own numeric m_sType code in its parameterless constructor.
 * Each class exposes its payload as public fields, and most override Log to print those fields to
 * the Unity console. InitProtocol hands a subset of the shared instances to
 * NetBase.RegisterClientMessage. logErrorCode recognises a message by code 1, stores it as the
 * shared Res_ErrCode and logs it.
 */
using System;
using UnityEngine;

public class NetProtocol
{
    #region /////// netProtocolInstance ///////
    /// <summary>
    /// The static field initializers create one object per message class. InitProtocol registers
    /// these same objects rather than new ones. All of these fields are public and writable, and
    /// logErrorCode reassigns kRes_ErrCode, so later code may see a different object in a field
    /// than the one created here.
    /// </summary>
    public static ResAccState kResAccState = new ResAccState();
    public static L2C_SecKey kL2C_SecKey = new L2C_SecKey();
    public static C2L_ReqAcc kC2L_ReqAcc = new C2L_ReqAcc();
    public static L2C_ResAcc kL2C_ResAcc = new L2C_ResAcc();
    public static C2L_ReqAuth kC2L_ReqAuth = new C2L_ReqAuth();

    public static Res_ErrCode kRes_ErrCode = new Res_ErrCode();
    public static Res_Success kRes_Success = new Res_Success();
    public static Req_Quit kReq_Quit = new Req_Quit();
    public static C2L_Login kC2L_Login = new C2L_Login();
    public static L2C_Login kL2C_Login = new L2C_Login();

    public static C2S_Login kC2S_Login = new C2S_Login();
    public static C2S_ReqEnter kC2S_ReqEnter = new C2S_ReqEnter();
    public static C2S_CreateChar kC2S_CreateChar = new C2S_CreateChar();
    public static S2C_Login kS2C_Login = new S2C_Login();
    public static S2C_CharList kS2C_CharList = new S2C_CharList();
    public static S2C_ResEnter kS2C_ResEnter = new S2C_ResEnter();

    public static C2G_Speech kC2G_Speech = new C2G_Speech();
    public static C2G_Login kC2G_Login = new C2G_Login();
    public static C2G_ReqEnterMap kC2G_ReqEnterMap = new C2G_ReqEnterMap();
    public static C2G_GameOver kC2G_GameOver = new C2G_GameOver();
    public static G2C_GameResult kG2C_GameResult = new G2C_GameResult();
    public static C2G_GetItem kC2G_GetItem = new C2G_GetItem();
    public static C2G_Signal kC2G_Signal = new C2G_Signal();

    public static G2C_Login kG2C_Login = new G2C_Login();
    public static G2C_CharProp kG2C_CharProp = new G2C_CharProp();
    public static G2C_State kG2C_State = new G2C_State();
    public static G2C_Move kG2C_Move = new G2C_Move();

    public static G2C_PopupUI kG2C_PopupUI = new G2C_PopupUI();
    public static G2C_Channel kG2C_Channel = new G2C_Channel();
    public static G2C_EnterMap kG2C_EnterMap = new G2C_EnterMap();
    public static G2C_QuitMap kG2C_QuitMap = new G2C_QuitMap();

    public static C2G_EnterRoom kC2G_EnterRoom = new C2G_EnterRoom();
    public static G2C_Ability kG2C_Ability = new G2C_Ability();
    public static C2G_Upgrade kC2G_Upgrade = new C2G_Upgrade();
    public static C2G_SetWeapon kC2G_SetWeapon = new C2G_SetWeapon();
    public static G2C_QList kG2C_QList = new G2C_QList();
    public static G2C_MemInfo kG2C_MemInfo = new G2C_MemInfo();
    public static G2C_FriendState kG2C_FriendState = new G2C_FriendState();
    public static G2C_ReadyRoom kG2C_ReadyRoom = new G2C_ReadyRoom();
    public static G2C_ReadyMap kG2C_ReadyMap = new G2C_ReadyMap();

    public static C2G_ReqRoomInvite kC2G_ReqRoomInvite = new C2G_ReqRoomInvite();
    public static G2C_AskRoomInvite kG2C_AskRoomInvite = new G2C_AskRoomInvite();
    public static C2G_ResRoomInvite kC2G_ResRoomInvite = new C2G_ResRoomInvite();

    public static C2G_ReqInvite kC2G_ReqInvite = new C2G_ReqInvite();
    public static G2C_AskInvite kG2C_AskInvite = new G2C_AskInvite();
    public static C2G_ResInvite kC2G_ResInvite = new C2G_ResInvite();

    public static C2G_DelFriend kC2G_DelFriend = new C2G_DelFriend();
    public static C2G_Buy kC2G_Buy = new C2G_Buy();
    public static G2C_Item kG2C_Item = new G2C_Item();
    public static C2G_MakeUp kC2G_MakeUp = new C2G_MakeUp();
    public static C2G_FaceOff kC2G_FaceOff = new C2G_FaceOff();
    public static G2C_Speech kG2C_Speech = new G2C_Speech();
    public static C2G_SearchFriend kC2G_SearchFriend = new C2G_SearchFriend();
    public static G2C_InviteList kG2C_InviteList = new G2C_InviteList();
    #endregion /////// netProtocolInstance ///////

    /////////////////
    // inner class //
    /////////////////
    public class ResAccState : MsgBase
    {
        /// <summary>
        /// Raw state byte. Log casts it to eLoginState, so the console shows the enum member name,
        /// or just the number when no member has that value.
        /// </summary>
        public Byte btState;

        public ResAccState()
        {
            // m_sType is the numeric code that tells message types apart. Every code assigned in
            // this file is distinct, so a new message class needs one that is not already taken.
            m_sType = 20;
        }

        public override void Log()
        {
            eLoginState state = (eLoginState)btState;
            Debug.LogWarning("[ResAccState]  " + state);
        }
    }
    public class L2C_SecKey : MsgBase
    {
        public UInt16 usNum;

        public L2C_SecKey()
        {
            m_sType = 21;
        }

        public override void Log()
        {
            Debug.LogWarning("[L2C_SecKey]  " + usNum);
        }
    }
    public class C2L_ReqAcc : MsgBase
    {
        public short sGameId = 2;
        public string szMacID = string.Empty;
		public string szSession = string.Empty;

        public C2L_ReqAcc()
        {
            m_sType = 22;
        }

        public override void Log()
        {
            // The session value is never printed. A non-empty szSession shows as ***, and an empty
            // or null one shows as nothing. C2S_Login and C2G_Login use the same masking for their
            // session fields.
            Debug.Log("---------- C2L_ReqAcc ----------\n sGameId " + sGameId + "\n szMacID " + szMacID + "\n szSession " + (string.IsNullOrEmpty(szSession) ? string.Empty : "***") + "\n---------- C2L_ReqAcc ----------");
        }
    }
    public class L2C_ResAcc : MsgBase
    {
        /// <summary>
        /// Same two string fields as C2L_ReqAuth, which uses code 26 instead of 23. Log prints both
        /// values unmasked.
        /// </summary>
        public string zAppID = string.Empty;
        public string zSimID = string.Empty;

        public L2C_ResAcc()
        {
            m_sType = 23;
        }

        public override void Log()
        {
            Debug.LogWarning("---------- L2C_ResAcc ----------\n zAppID " + zAppID + "\n zSimID " + zSimID + "\n---------- L2C_ResAcc ----------");
        }
    }
    public class C2L_ReqAuth : MsgBase
    {
        public string zAppID = string.Empty;
        public string zSimID = string.Empty;

        public C2L_ReqAuth()
        {
            m_sType = 26;
        }

        public override void Log()
        {
            Debug.LogWarning("---------- C2L_ReqAuth ----------\n zAppID " + zAppID + "\n zSimID " + zSimID + "\n---------- C2L_ReqAuth ----------");
        }
    }
    public class Res_ErrCode : MsgBase
    {
        public short sErrorId;

        public Res_ErrCode()
        {
            m_sType = 1;
        }

        public override void Log()
        {
            // The short is cast to eErrCode so the log shows a member name. An id with no matching
            // member prints as its number, for example 999 logs as "[ERROR_MSG]  999".
            eErrCode eError = (eErrCode)sErrorId;
            Debug.LogWarning("[ERROR_MSG]  " + eError);
        }
    }
    public class Res_Success : MsgBase
    {
        /// <summary>
        /// There is no Log override in this class, so calls to Log run MsgBase's version.
        /// </summary>
        public short sStatusId;

        public Res_Success()
        {
            m_sType = 2;
        }
    }
    public class Req_Quit : MsgBase
    {
        public byte btState;

        public Req_Quit()
        {
            m_sType = 3;
        }

        public override void Log()
        {
            // Prints the raw byte and its eQuitOpt name side by side. A value with no enum member
            // repeats the number, as "btState 7 7".
            Debug.Log("[Req_Quit]\tbtState " + btState + " " + (eQuitOpt)btState);
        }
    }
    public class L2C_Login : MsgBase
    {
        public int iSlavePort;
        public string zSlaveIp = string.Empty;
        public L2C_Login()
        {
            m_sType = 25;
        }
        public override void Log()
        {
            // These are four separate Debug.Log calls, so the block appears as four console
            // entries rather than one multi-line entry.
            Debug.Log("---------- L2C_Login ----------");
            Debug.Log("zSlaveIp " + zSlaveIp);
            Debug.Log("iSlavePort " + iSlavePort);
            Debug.Log("---------- L2C_Login ----------");
        }
    }
    public class C2L_Login : MsgBase
    {
        public string szBikeId = "szBikeId";

        public C2L_Login()
        {
            m_sType = 24;
        }

        public override void Log()
        {
            Debug.Log("[C2L_Login] szBikeId " + szBikeId);
        }
    }
    public class C2S_Login : MsgBase
    {
        public string zSession = string.Empty;
        
        public C2S_Login()
        {
            m_sType = 100;
        }

        public override void Log()
        {
            // Same masking as C2L_ReqAcc: only *** or an empty string reaches the log, never the
            // session text.
            Debug.Log("[C2S_Login] zSession " + (string.IsNullOrEmpty(zSession) ? string.Empty : "***"));
        }
    }
    public class C2S_ReqEnter : MsgBase
    {
        /// <summary>
        /// There is no Log override, so MsgBase's Log applies.
        /// </summary>
        public byte btNo;

        public C2S_ReqEnter()
        {
            m_sType = 104;
        }
    }
    public class C2S_CreateChar : MsgBase
    {
        public byte btCamp;
        public UInt16 usModel;
        public string zCharName = string.Empty;
        
        public C2S_CreateChar()
        {
            m_sType = 107;
        }

        public override void Log()
        {
            Debug.Log("---------- C2S_CreateChar-------------");
            // Underscores wrap the name so leading or trailing spaces are visible in the log; a
            // name " A" prints as "_ A_".
            Debug.Log(" zCharName = _" + zCharName + "_");
            Debug.Log(" btCamp = " + btCamp);
            Debug.Log(" usModel = " + usModel);
            Debug.Log("---------- C2S_CreateChar-------------");
        }
    }
    public class S2C_Login : MsgBase
    {
        /// <summary>
        /// Single byte payload with no Log override, so MsgBase's Log is used.
        /// </summary>
        public byte btChars;

        public S2C_Login()
        {
            m_sType = 102;
        }
    }
    public class S2C_CharList : MsgBase
    {
        public Byte btCamp;
        public string zCharName = String.Empty;
        /// <summary>
        /// usModel starts at 11 and usLv at 1 until overwritten, while btCamp starts at 0.
        /// </summary>
        public UInt16 usModel = 11;		
        public UInt16 usLv = 1;

        public S2C_CharList()
        {
            m_sType = 103;
        }

        /// <summary>
        /// Overwrites zCharName, btCamp and usModel with tmp's values, leaving m_sType untouched.
        /// Strings are immutable, so sharing the name reference does not tie the two objects
        /// together. A null tmp throws NullReferenceException on the first read.
        /// </summary>
        public void copy(S2C_CharList tmp)
        {
            zCharName = tmp.zCharName;
            btCamp = tmp.btCamp;
            usModel = tmp.usModel;
        }

        public override void Log()
        {
            Debug.Log("---------- S2C_CharList-------------");
            Debug.Log(" zCharName = " + zCharName + "\n btCamp = " + btCamp + "\n usModel = " + usModel + "\n usLv = " + usLv);
            Debug.Log("---------- S2C_CharList-------------");
        }
    }
    public class S2C_ResEnter : MsgBase
    {
        /// <summary>
        /// zGateIp, iGatePort and zSession are plain public fields. With no Log override here,
        /// zSession gets none of the *** masking that C2S_Login and C2G_Login apply.
        /// </summary>
        public int iGatePort;
        public string zGateIp = string.Empty;
        public string zSession = string.Empty;

        public S2C_ResEnter()
        {
            m_sType = 105;
        }
    }
    public class C2G_Login : MsgBase
    {
        public byte btNo;
        public string zSession = string.Empty;
        public string zAccount = string.Empty;

        public C2G_Login()
        {
            m_sType = 106;
        }

        /// <summary>
        /// Fills the session, account and number fields and then logs them in one call. The int is
        /// narrowed with checked, which throws regardless of project settings. An iNo outside 0 to
        /// 255 throws OverflowException instead of wrapping: 5 stores 5, while 256 throws rather
        /// than storing 0. If it throws, zSession and zAccount are already assigned.
        /// </summary>
        public void setData(string szSession, string szAccount, int iNo)
        {
            zSession = szSession;
            zAccount = szAccount;
            btNo = checked((byte)iNo);
            Log();
        }

        /// <summary>
        /// A byte argument already fits, so no range check is needed. A call with an integer
        /// literal such as setData(s, a, 3) resolves to the int overload, because the literal's
        /// type is int.
        /// </summary>
        public void setData(string szSession, string szAccount, byte bNo)
        {
            zSession = szSession;
            zAccount = szAccount;
            btNo = bNo;
            Log();
        }

        public override void Log()
        {
            // Account and number are printed in clear, but the session is masked to *** or empty.
            Debug.Log("[C2G_Login] set session " + (string.IsNullOrEmpty(zSession) ? string.Empty : "***") + " account " + zAccount + " no " + btNo);
        }
    }
    public class C2G_Signal : MsgBase
    {
        /// <summary>
        /// Carries no payload fields, only its type code.
        /// </summary>
        public C2G_Signal()
        {
            m_sType = 292;
        }
    }
    public class C2G_Speech : MsgBase
    {
        public byte btSrvIdx;
        public string zFile = string.Empty;

        public C2G_Speech()
        {
            m_sType = 282;
        }

        public override void Log()
        {
            Debug.Log("[C2G_Speech] btSrvIdx " + btSrvIdx);
            Debug.Log("[C2G_Speech] zFile " + zFile);
        }
    }
    public class G2C_Login : MsgBase
    {
        /// <summary>
        /// Starts from MsgBase.Long6's explicit conversion of 0. G2C_Move, G2C_EnterMap,
        /// G2C_QuitMap and G2C_Speech initialise their iID the same way.
        /// </summary>
        public MsgBase.Long6 iID = (MsgBase.Long6)0;
        public int iGold;
        public UInt32 uiTotalTime;
        public UInt32 uiTotalDist;
        public UInt32 uiTotalKCal;
        public UInt16 usHDoor;
        public UInt16 usStar;
        /// <summary>
        /// btBOMB and the three btATT level fields start at 1. Every other numeric field here
        /// starts at 0 until overwritten.
        /// </summary>
        public byte btBOMB = 1;
        public byte btWEAPON;
        public byte btGADGET;
        public byte btEQUIP;
        public byte btSHIELD;
        public byte btENGINE;
        public byte btATT1_LV = 1;
        public byte btATT2_LV = 1;
        public byte btATT3_LV = 1;
        public byte btDOUBLE_SHIELD;
        public byte btDOUBLE_FIX;
        public byte btGOLD_SUCTUIN;

        public G2C_Login()
        {
            m_sType = 201;
        }

        public override void Log()
        {
            Debug.LogWarning("[G2C_Login] get G2C_Login\n iGold  " + iGold + "\n iID  " + iID + "\n usHDoor  " + usHDoor + "\n usStar  " + usStar + "\n uiTotalTime  " + uiTotalTime + "\n uiTotalKCal  " + uiTotalKCal + "\n uiTotalDist  " + uiTotalDist + " \nbtWEAPON = " + btWEAPON + " \nbtGADGET = " + btGADGET + " \nbtEQUIP = " + btEQUIP + " \nbtSHIELD = " + btSHIELD + " \nbtENGINE = " + btENGINE + " \nbtBOMB = " + btBOMB + " \nbtDOUBLE_SHIELD = " + btDOUBLE_SHIELD + " \nbtDOUBLE_FIX = " + btDOUBLE_FIX + " \nbtGOLD_SUCTUIN = " + btGOLD_SUCTUIN + " \nbtATT1_LV = " + btATT1_LV + " \nbtATT2_LV = " + btATT2_LV + " \nbtATT3_LV = " + btATT3_LV);
        }
    }
    public class G2C_CharProp : MsgBase
    {
        public byte btType;
        public int iValue;

        public G2C_CharProp()
        {
            m_sType = 202;
        }

        public override void Log()
        {
            // The number is followed by its eCharProp name in parentheses. A value with no member
            // prints the number twice, as "btType 3(3)".
            Debug.Log("[G2C_CharProp] btType " + btType + "(" + (eCharProp)btType + ")");
            Debug.Log("[G2C_CharProp] iValue " + iValue);
        }
    }
    public class G2C_State : MsgBase
    {
        /// <summary>
        /// Unlike ResAccState, this state byte is logged as a raw number with no enum cast.
        /// </summary>
        public byte btState;

        public G2C_State()
        {
            m_sType = 203;
        }

        public override void Log()
        {
            Debug.Log("[G2C_State] btState " + btState);
        }
    }
    public class G2C_Move : MsgBase
    {
        public byte btCmd;
        public MsgBase.Long6 iID = (MsgBase.Long6)0;
        public float fPosX;
        public float fPosY;
        public float fPosZ;
        public float fAz;
        public float fPitch;
        public float fTiltAngle;
        public float fSpeed;

        public G2C_Move()
        {
            m_sType = 204;
        }

        public override void Log()
        {
			// Each field is a separate Debug.Log call. The padding after the first line lines the
			// values up beneath the iID entry in the console.
			Debug.Log("[G2C_Move] iID " + iID);
            Debug.Log("                     btCmd " + btCmd);
            Debug.Log("                     fPosX " + fPosX);
            Debug.Log("                     fPosY " + fPosY);
            Debug.Log("                     fPosZ " + fPosZ);
            Debug.Log("                     fAz " + fAz);
            Debug.Log("                     fPitch " + fPitch);
            Debug.Log("                     fTiltAngle " + fTiltAngle);
            Debug.Log("                     fSpeed " + fSpeed);
        }
    }
    public class G2C_PopupUI : MsgBase
    {
        /// <summary>
        /// No Log override, so MsgBase's Log applies to this popup message.
        /// </summary>
        public byte btType;
        public string zUiMsg = string.Empty;

        public G2C_PopupUI()
        {
            m_sType = 205;
        }
    }
    public class G2C_Channel : MsgBase
    {
        public Int16 sType;
        public string zMsg = string.Empty;

        public G2C_Channel()
        {
            m_sType = 206;
        }

        /// <summary>
        /// Returns exactly the text that Log prints, so concatenating or formatting the message
        /// yields the same line.
        /// </summary>
        public override string ToString()
        {
            return "[G2C_Channel] sType " + sType + " zMsg " + zMsg;
        }

        public override void Log()
        {
            Debug.Log("[G2C_Channel] sType " + sType + " zMsg " + zMsg);
        }
    }
    public class G2C_EnterMap : MsgBase
    {
        public MsgBase.Long6 iID = (MsgBase.Long6)0;
        public string zCharName = string.Empty;
        public Byte btCamp;
		public UInt16 usModel;

        /// <summary>
        /// Copies the four payload fields from data into a new object. A null data throws on the
        /// first read. Only the parameterless constructor below assigns m_sType.
        /// </summary>
        public G2C_EnterMap(G2C_EnterMap data)
        {
            iID = data.iID;
            zCharName = data.zCharName;
            btCamp = data.btCamp;
            usModel = data.usModel;
        }

        public G2C_EnterMap()
        {
            m_sType = 208;
        }

        public override void Log()
        {
            Debug.Log("---------- G2C_EnterMap-------------\n iID = " + iID + "\n zCharName = " + zCharName + "\n btCamp = " + btCamp + "\n usModel = " + usModel + "\n ---------- G2C_EnterMap-------------");
        }
    }
    public class G2C_QuitMap : MsgBase
    {
        public MsgBase.Long6 iID = (MsgBase.Long6)0;

        public G2C_QuitMap()
        {
            m_sType = 209;
        }

        public override void Log()
        {
            Debug.Log("[G2C_QuitMap] iID " + iID);
        }
    }
    public class C2G_ReqEnterMap : MsgBase
    {
        public UInt16 usMapId;

        public C2G_ReqEnterMap()
        {
            m_sType = 210;
        }

        /// <summary>
        /// Narrows with checked: iId 12 stores 12 and then logs it, while 70000 or -1 throws
        /// OverflowException before usMapId changes.
        /// </summary>
        public void setData(int iId)
        {
            usMapId = checked((UInt16)iId);
            Log();
        }

        public override void Log()
        {
            Debug.Log("[C2G_ReqEnterMap] usMapId " + usMapId);
        }
    }
    public class C2G_GameOver : MsgBase
    {
        public byte btFinished;
        public UInt16 usKills;
        public UInt32 uiScore;
        public UInt32 uiDist;
        public UInt32 uiKCal;

        public C2G_GameOver()
        {
            m_sType = 212;
        }

        public override void Log()
        {
            // Counters are logged on separate lines within one console entry, in an order that
            // differs from their declaration.
            Debug.Log("[C2G_GameOver] usKills :" + usKills + "\n bFinished :" + btFinished + "\n uiDist :" + uiDist + "\n uiKCal :" + uiKCal + "\n uiScore :" + uiScore);
        }
    }
    public class G2C_GameResult : MsgBase
    {
        public byte bOK;
        public UInt32 uiTotalScore;
        public UInt16 usGold;
        public byte btMedal;

        public G2C_GameResult()
        {
            m_sType = 213;
        }

        public override void Log()
        {
            Debug.Log("[G2C_GameResult] bOK :" + bOK + "\n uiTotalScore :" + uiTotalScore + "\n usGold :" + usGold + "\n btMedal :" + btMedal);
        }
    }
    public class C2G_GetItem : MsgBase
    {
        public byte btItemType;

        public C2G_GetItem()
        {
            m_sType = 214;
        }

        public override void Log()
        {
            Debug.Log("[C2G_GetItem] btItemType :" + btItemType);
        }
    }
    public class C2G_EnterRoom : MsgBase
    {
        public byte btRoomType;

        public C2G_EnterRoom()
        {
            m_sType = 230;
        }

        public override void Log()
        {
            Debug.Log("[C2G_EnterRoom] btRoomType " + btRoomType);
        }
    }
    public class G2C_Ability : MsgBase
    {
        /// <summary>
        /// These are the same twelve byte fields as the end of G2C_Login. Here all of them default
        /// to 0, whereas G2C_Login starts btBOMB and the btATT levels at 1.
        /// </summary>
        public byte btWEAPON;
        public byte btGADGET;
        public byte btEQUIP;
        public byte btSHIELD;
        public byte btENGINE;
        public byte btBOMB;
        public byte btDOUBLE_SHIELD;
        public byte btDOUBLE_FIX;
        public byte btGOLD_SUCTUIN;
        public byte btATT1_LV;
        public byte btATT2_LV;
        public byte btATT3_LV;

        public G2C_Ability()
        {
            m_sType = 233;
        }

        public override void Log()
        {
            Debug.Log("[G2C_Ability]  btWEAPON = " + btWEAPON + " \nbtGADGET = " + btGADGET + " \nbtEQUIP = " + btEQUIP + " \nbtSHIELD = " + btSHIELD + " \nbtENGINE = " + btENGINE + " \nbtBOMB = " + btBOMB + " \nbtDOUBLE_SHIELD = " + btDOUBLE_SHIELD + " \nbtDOUBLE_FIX = " + btDOUBLE_FIX + " \nbtGOLD_SUCTUIN = " + btGOLD_SUCTUIN + " \nbtATT1_LV = " + btATT1_LV + " \nbtATT2_LV = " + btATT2_LV + " \nbtATT3_LV = " + btATT3_LV);
        }
    }
    public class C2G_Upgrade : MsgBase
    {
        public byte btLv;
        public UInt16 usItem;

        public C2G_Upgrade()
        {
            m_sType = 231;
        }

        public override void Log()
        {
            Debug.Log("[C2G_Upgrade]  btLv = " + btLv + " \n usItem = " + usItem);
        }
    }
    public class C2G_SetWeapon : MsgBase
    {
        public UInt16 usModel;

        public C2G_SetWeapon()
        {
            m_sType = 232;
        }

        public override void Log()
        {
            Debug.Log("[C2G_SetWeapon]  usModel = " + usModel);
        }
    }
    public class G2C_QList : MsgBase
    {
        public UInt16 usStartMap;
        public string szMedals = string.Empty;
        public string szHScores = string.Empty;

        public G2C_QList()
        {
            m_sType = 234;
        }

        public override void Log()
        {
            Debug.Log("[G2C_QList] usStartNum " + usStartMap + " szMedals " + szMedals + " szHScores " + szHScores);
        }
    }
    public class G2C_MemInfo : MsgBase
    {
        public int iUID = 0;
        public string zName = string.Empty;
        public byte btGender;
        public UInt16 usM_hair;
        public byte btM_emote;
        public byte btM_face;
        public UInt16 usA_head;
        public byte btC_skin;
        public byte btC_hair;
        public UInt16 usM_ubody;
        public UInt16 usM_lbody;
        public UInt16 usA_hand;
        public UInt16 usA_back;
        public byte btState;

        public G2C_MemInfo()
        {
            m_sType = 236;
        }

        public override void Log()
        {
            // Logs the byte fields first and then the UInt16 ones, so the output order differs
            // from the declaration order.
            Debug.Log("-------- G2C_MemInfo ---------");
            Debug.Log(" iUID " + iUID);
            Debug.Log(" zName = " + zName);
            Debug.Log(" btGender " + btGender);
            Debug.Log(" btC_skin " + btC_skin);
            Debug.Log(" btC_hair " + btC_hair);
            Debug.Log(" btM_face " + btM_face);
            Debug.Log(" btM_emote " + btM_emote);
            Debug.Log(" btState " + btState);
            Debug.Log(" usM_hair " + usM_hair);
            Debug.Log(" usA_head " + usA_head);
            Debug.Log(" usM_ubody " + usM_ubody);
            Debug.Log(" usM_lbody " + usM_lbody);
            Debug.Log(" usA_hand " + usA_hand);
            Debug.Log(" usA_back " + usA_back);
            Debug.Log("-------- G2C_MemInfo ---------");
        }
    }
    public class G2C_FriendState : MsgBase
    {
        public int iUID;
        public byte btState;

        public G2C_FriendState()
        {
            m_sType = 237;
        }

        public override void Log()
        {
            Debug.Log("[G2C_FriendState] iUID " + iUID + " btState " + btState);
        }
    }
    public class G2C_ReadyRoom : MsgBase
    {
        /// <summary>
        /// Carries no payload, so Log prints only the class tag.
        /// </summary>
        public G2C_ReadyRoom()
        {
            m_sType = 238;
        }

        public override void Log()
        {
            Debug.Log("[G2C_ReadyRoom]");
        }
    }
    public class G2C_ReadyMap : MsgBase
    {
        /// <summary>
        /// uiSysTime plus six fixed string slots, zPlay0 to zPlay5. One message therefore holds at
        /// most six of these values.
        /// </summary>
        public UInt32 uiSysTime = 0;
        public string zPlay0 = string.Empty;
        public string zPlay1 = string.Empty;
        public string zPlay2 = string.Empty;
        public string zPlay3 = string.Empty;
        public string zPlay4 = string.Empty;
        public string zPlay5 = string.Empty;

        public G2C_ReadyMap()
        {
            m_sType = 239;
        }

        public override void Log()
        {
            Debug.Log("----- [G2C_ReadyMap] -----");
            Debug.Log("uiSysTime " + uiSysTime);
            Debug.Log("zPlay0 " + zPlay0);
            Debug.Log("zPlay1 " + zPlay1);
            Debug.Log("zPlay2 " + zPlay2);
            Debug.Log("zPlay3 " + zPlay3);
            Debug.Log("zPlay4 " + zPlay4);
            Debug.Log("zPlay5 " + zPlay5);
            Debug.Log("----- [G2C_ReadyMap] -----");
        }
    }
    public class C2G_ReqRoomInvite : MsgBase
    {
        public int iTID;

        public C2G_ReqRoomInvite()
        {
            m_sType = 240;
        }

        public override void Log()
        {
            Debug.Log("[C2G_ReqRoomInvite] iTID " + iTID);
        }
    }
    public class G2C_AskRoomInvite : MsgBase
    {
        /// <summary>
        /// Starts at 0, as iFID does; copy overwrites both.
        /// </summary>
        public Int16 sMapId = 0;
        public int iFID = 0;

        public G2C_AskRoomInvite()
        {
            m_sType = 241;
        }

        public override void Log()
        {
            Debug.Log("[G2C_AskRoomInvite] sMapId " + sMapId + " iFID " + iFID);
        }

        /// <summary>
        /// Copies sMapId and iFID from data and leaves m_sType unchanged. A null data throws
        /// NullReferenceException.
        /// </summary>
        public void copy(G2C_AskRoomInvite data)
        {
            sMapId = data.sMapId;
            iFID = data.iFID;
        }
    }
    public class C2G_ResRoomInvite : MsgBase
    {
        public int iFID;
        public Int16 sAns;

        public C2G_ResRoomInvite()
        {
            m_sType = 242;
        }

        public override void Log()
        {
            Debug.Log("[C2G_ResRoomInvite] iFID " + iFID + " sAns " + sAns);
        }
    }
    public class C2G_ReqInvite : MsgBase
    {
        /// <summary>
        /// Same single int iTID field as C2G_ReqRoomInvite and C2G_DelFriend; only the codes 243,
        /// 240 and 246 tell them apart.
        /// </summary>
        public int iTID;

        public C2G_ReqInvite()
        {
            m_sType = 243;
        }

        public override void Log()
        {
            Debug.Log("[C2G_ReqInvite] iTID " + iTID);
        }
    }
    public class G2C_AskInvite : MsgBase
    {
        public Int32 iFID = 0;

        public G2C_AskInvite()
        {
            m_sType = 244;
        }

        public override void Log()
        {
            Debug.Log("[G2C_AskInvite] iFID " + iFID);
        }
    }
    public class C2G_ResInvite : MsgBase
    {
        /// <summary>
        /// Mirrors C2G_ResRoomInvite, with an Int32 id and an Int16 sAns, under code 245 instead of
        /// 242.
        /// </summary>
        public Int32 iFID;
        public Int16 sAns;

        public C2G_ResInvite()
        {
            m_sType = 245;
        }

        public override void Log()
        {
            Debug.Log("[C2G_ResInvite] iFID " + iFID + " sAns " + sAns);
        }
    }
    public class C2G_DelFriend : MsgBase
    {
        public int iTID;

        public C2G_DelFriend()
        {
            m_sType = 246;
        }

        public override void Log()
        {
            Debug.Log("[C2G_DelFriend] iTID " + iTID);
        }
    }
    public class C2G_Buy : MsgBase
    {
        public UInt16 usItem;
        public byte btNum;

        public C2G_Buy()
        {
            m_sType = 260;
        }

        public override void Log()
        {
            // btNum is logged as a second console entry without the class prefix.
            Debug.Log("[C2G_Buy] usItem " + usItem);
            Debug.Log("btNum " + btNum);
        }
    }
    public class G2C_Item : MsgBase
    {
        public string zItem = string.Empty;

        public G2C_Item()
        {
            m_sType = 261;
        }

        public override void Log()
        {
            Debug.Log("[G2C_Item] zItem " + zItem);
        }
    }
    public class C2G_MakeUp : MsgBase
    {
        public string zList = string.Empty;

        public C2G_MakeUp()
        {
            m_sType = 271;
        }

        public override void Log()
        {
            Debug.Log("[C2G_MakeUp] zList " + zList);
        }
    }
    public class C2G_FaceOff : MsgBase
    {
        /// <summary>
        /// These four byte fields share names and types with the matching fields of G2C_MemInfo.
        /// </summary>
        public byte btM_emote;
        public byte btM_face;
        public byte btC_skin;
        public byte btC_hair;

        public C2G_FaceOff()
        {
            m_sType = 286;
        }

        public override void Log()
        {
            Debug.Log("[C2G_FaceOff] btM_emote " + btM_emote);
            Debug.Log("[C2G_FaceOff] btM_face " + btM_face);
            Debug.Log("[C2G_FaceOff] btC_skin " + btC_skin);
            Debug.Log("[C2G_FaceOff] btC_hair " + btC_hair);
        }
    }
    public class G2C_Speech : MsgBase
    {
        /// <summary>
        /// Has C2G_Speech's btSrvIdx and zFile fields plus an iID, and uses code 281 where
        /// C2G_Speech uses 282.
        /// </summary>
        public byte btSrvIdx;
        public string zFile = string.Empty;
        public MsgBase.Long6 iID = (MsgBase.Long6)0;

        public G2C_Speech()
        {
            m_sType = 281;
        }

        public override void Log()
        {
            Debug.Log("[G2C_Speech] btSrvIdx " + btSrvIdx);
            Debug.Log("[G2C_Speech] zFile " + zFile);
        }
    }
    public class C2G_SearchFriend : MsgBase
    {
        public string zName = string.Empty;

        public C2G_SearchFriend()
        {
            m_sType = 287;
        }

        public override void Log()
        {
            Debug.Log("[C2G_SearchFriend] zName " + zName);
        }
    }
    public class G2C_InviteList : MsgBase
    {
        public string zIDs = string.Empty;
        public string zName = string.Empty;
        public string zState = string.Empty;

        public G2C_InviteList()
        {
            m_sType = 289;
        }

        public override void Log()
        {
            Debug.Log("[G2C_InviteList] zIDs " + zIDs);
            Debug.Log("[G2C_InviteList] zName " + zName);
            Debug.Log("[G2C_InviteList] zState " + zState);
        }
    }

	/// <summary>
	/// Registers the shared instances with NetBase one call at a time. Calls are grouped by message
	/// family and do not follow m_sType order. A message class declared in this file reaches
	/// NetBase only through a call here, so a new class needs its own line. Each call passes the
	/// object held in the static field at the moment InitProtocol runs.
	/// </summary>
	public static void InitProtocol()
	{
		NetBase.RegisterClientMessage(kL2C_Login);
		NetBase.RegisterClientMessage(kC2L_Login);

		NetBase.RegisterClientMessage(kRes_ErrCode);
		NetBase.RegisterClientMessage(kRes_Success);
		NetBase.RegisterClientMessage(kReq_Quit);

		NetBase.RegisterClientMessage(kResAccState);
		NetBase.RegisterClientMessage(kL2C_SecKey);
		NetBase.RegisterClientMessage(kC2L_ReqAcc);
		NetBase.RegisterClientMessage(kL2C_ResAcc);
		NetBase.RegisterClientMessage(kC2L_ReqAuth);


		NetBase.RegisterClientMessage(kC2S_Login);
		NetBase.RegisterClientMessage(kC2S_ReqEnter);
		NetBase.RegisterClientMessage(kC2S_CreateChar);
		NetBase.RegisterClientMessage(kS2C_Login);
		NetBase.RegisterClientMessage(kS2C_CharList);
		NetBase.RegisterClientMessage(kS2C_ResEnter);

		NetBase.RegisterClientMessage(kC2G_Login);
		NetBase.RegisterClientMessage(kC2G_ReqEnterMap);
		NetBase.RegisterClientMessage(kC2G_GameOver);
		NetBase.RegisterClientMessage(kG2C_GameResult);
		NetBase.RegisterClientMessage(kC2G_GetItem);
		NetBase.RegisterClientMessage(kC2G_Signal);

		NetBase.RegisterClientMessage(kG2C_Login);
		NetBase.RegisterClientMessage(kG2C_State);
		NetBase.RegisterClientMessage(kG2C_Move);

		NetBase.RegisterClientMessage(kG2C_PopupUI);
		NetBase.RegisterClientMessage(kG2C_Channel);
		NetBase.RegisterClientMessage(kG2C_EnterMap);
		NetBase.RegisterClientMessage(kG2C_QuitMap);

		NetBase.RegisterClientMessage(kG2C_CharProp);

		NetBase.RegisterClientMessage(kC2G_EnterRoom);
		NetBase.RegisterClientMessage(kG2C_Ability);
		NetBase.RegisterClientMessage(kC2G_Upgrade);
		NetBase.RegisterClientMessage(kC2G_SetWeapon);
		NetBase.RegisterClientMessage(kG2C_QList);
		NetBase.RegisterClientMessage(kG2C_MemInfo);
		NetBase.RegisterClientMessage(kG2C_FriendState);
		NetBase.RegisterClientMessage(kG2C_ReadyRoom);
        NetBase.RegisterClientMessage(kG2C_ReadyMap);

        NetBase.RegisterClientMessage(kC2G_Buy);
		NetBase.RegisterClientMessage(kG2C_Item);

        NetBase.RegisterClientMessage(kC2G_Speech);
        NetBase.RegisterClientMessage(kG2C_Speech);
	}

	public static void logErrorCode(MsgBase msg)
	{
		// msg must not be null, because reading m_sType would throw. Code 1 is the one
		// Res_ErrCode's constructor sets, and any other code makes this method do nothing.
		if(msg.m_sType == 1)
		{
			// Replaces the shared kRes_ErrCode with the received object. After this line the field
			// no longer refers to the instance created by the static initializer.
			kRes_ErrCode = msg as Res_ErrCode;
			// The check covers a message with code 1 whose class is not Res_ErrCode. The as-cast
			// yields null for such a message, and nothing is logged.
			if(kRes_ErrCode != null)
			{
				kRes_ErrCode.Log();
			}
		}
	}
}
