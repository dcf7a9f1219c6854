/*
 * Wraps a Java bike-sensor object reached through Unity's JNI bridge, so game code can read turn,
 * speed, resistance, status, button events and an ID from the bike. Awake asks the Java side
 * whether the service exists and, if it does, looks up the class and method IDs. InitDevice then
 * builds a Java object, holds it as a global reference and starts it with a name string. Every
 * other call goes through that object and is skipped, or returns a fixed default, when the service
 * is absent, and OnDestroy releases the global references and zeroes the cached IDs.
 */
using UnityEngine;
using System;


public class BikeSensorSystem2:MonoBehaviour
{

	/// <summary>
	/// One decoded button change from GetButtonEvent: BtnNo comes from the bits above the low byte
	/// and IsDown from bit 0.
	/// </summary>
	public class ButtonEvent
	{
		public int  BtnNo;
 		public bool IsDown;
	}
	
	/// <summary>
	/// Set once in Awake from CheckService. When false, every method returns early with a default,
	/// so the class still runs where the Java service is not installed.
	/// </summary>
	private bool m_bHasService = false;
	
	
	private IntPtr	m_pBikeAPI2 = IntPtr.Zero;
	/// <summary>
	/// Class reference and method IDs filled by FindFunction. They must be looked up before any
	/// call that uses them.
	/// </summary>
	private IntPtr m_pClassID = IntPtr.Zero;
	private IntPtr m_pFuncConstructor = IntPtr.Zero;
	private IntPtr m_pFuncStart = IntPtr.Zero;
	private IntPtr m_pFuncStop  = IntPtr.Zero;
	private IntPtr m_pFuncGetTurnValue=IntPtr.Zero;
	private IntPtr m_pFuncGetSpeedValue=IntPtr.Zero;
	private IntPtr m_pFuncGetHWMagnetResistValue=IntPtr.Zero;
	private IntPtr m_pFuncGetButtonEvent=IntPtr.Zero;
	private IntPtr m_pFuncGetBikeID=IntPtr.Zero;
	private IntPtr m_pFuncSetMagnetResist=IntPtr.Zero;
	private IntPtr m_pFuncGetStatus=IntPtr.Zero;
	private IntPtr m_pFuncClearAllButtonEvent=IntPtr.Zero;
	private IntPtr m_pFuncGetIAccountPersist=IntPtr.Zero;
	/// <summary>
	/// Global reference cached by GetIAccountPersist and released by both InitDevice and OnDestroy.
	/// </summary>
	private IntPtr m_pIAccountPersist=IntPtr.Zero;
	private IntPtr m_pFuncSWControlMagnetResist = IntPtr.Zero;

	/// <summary>
	/// Global reference to the Java object made in InitDevice, and zero until then. StopAll,
	/// ClearAllButtonEvent and GetIAccountPersist test it; the getters and setters do not, so they
	/// need InitDevice to have run first.
	/// </summary>
	private IntPtr m_pBikeAPI=IntPtr.Zero;
	/// <summary>
	/// One-element argument buffer reused by each single-argument call; each caller writes element
	/// 0 just before its call.
	/// </summary>
	private jvalue[] m_arkOneArg = new jvalue[1];
	/// <summary>
	/// Shared empty argument array for the Java methods that take no parameters.
	/// </summary>
	private static jvalue[] m_arkEmptyArg = new jvalue[0];

	
	/// <summary>
	/// Calls the Java class's static CheckService method (signature ()Z, no arguments, returns
	/// boolean) and passes its answer on. Awake uses it here, and BikeServiceChecker uses it before
	/// any instance of this class exists.
	/// </summary>
	public static bool CheckService()
	{
		IntPtr	pCls;
		IntPtr	pMethod;
		pCls = AndroidJNI.FindClass("dorlatro/bike/unity/BikeAPI");
		pMethod = AndroidJNI.GetStaticMethodID(pCls, "CheckService", "()Z");
		bool bHasService = AndroidJNI.CallStaticBooleanMethod(pCls, pMethod,m_arkEmptyArg);
		if( !bHasService )
		{
			return false;
		}
		return true;
		
	}
	
	void Awake()
	{
		m_bHasService = CheckService();
		Debug.LogError("BikeSensorSystem Awake()");
		// Attaches the current thread to the Java VM before the JNI lookups that follow.
		AndroidJNI.AttachCurrentThread();

		FindFunction();
	}
	
	/// <summary>
	/// Resolves the class and each method ID by name and JNI signature; for example (I)V means one
	/// int argument and a void return. InitDevice calls this again before it builds a new object.
	/// </summary>
	public void FindFunction()
	{
		if( !m_bHasService )
		{
			return;
		}	
		
		m_pClassID = AndroidJNI.FindClass("dorlatro/bike/unity/BikeAPI");  
		m_pFuncConstructor = AndroidJNI.GetMethodID(m_pClassID, "<init>", "()V"); 
		m_pFuncStart = AndroidJNI.GetMethodID(m_pClassID, "Start", "(Ljava/lang/String;)V");
		m_pFuncStop =  AndroidJNI.GetMethodID(m_pClassID, "Stop", "()V");
		m_pFuncGetTurnValue =  AndroidJNI.GetMethodID(m_pClassID, "GetTurnValue", "()I");
		m_pFuncGetSpeedValue =  AndroidJNI.GetMethodID(m_pClassID, "GetSpeedValue", "()I");
		m_pFuncGetHWMagnetResistValue =  AndroidJNI.GetMethodID(m_pClassID, "GetHWMagnetResist", "()I");
		m_pFuncGetButtonEvent =  AndroidJNI.GetMethodID(m_pClassID, "GetButtonEvent", "()I");
		m_pFuncGetBikeID =  AndroidJNI.GetMethodID(m_pClassID, "GetBikeID", "()Ljava/lang/String;");
		m_pFuncSetMagnetResist =  AndroidJNI.GetMethodID(m_pClassID, "SetMagnetResist", "(I)V");
		m_pFuncGetStatus =  AndroidJNI.GetMethodID(m_pClassID, "GetStatus", "()I");
		m_pFuncClearAllButtonEvent = AndroidJNI.GetMethodID(m_pClassID, "ClearAllButtonEvent", "()V");
		m_pFuncGetIAccountPersist = AndroidJNI.GetMethodID(m_pClassID, "GetIAccountPersist", "()Lmolonetwork/account/IAccountPersist;");
		m_pFuncSWControlMagnetResist = AndroidJNI.GetMethodID(m_pClassID, "SWControlMagnetResist", "(Z)V");
    }
	
	public void  InitDevice( string  szCompanyName)
	{
		if( !m_bHasService )
		{
			return;
		}	
		
		Debug.LogError("Start BikeSensor System: InitDevice");
		Debug.LogError("Start BikeSensor System: cancel Previous BikeAPI subscription first");
		// Stops any object left from an earlier InitDevice before its reference is dropped. On the
		// first call StopAll does nothing, because the reference is still zero.
		StopAll();
		Debug.LogError("BikeAPI subscription cancelled, Ready to remove BikeAPI object");
		
		if( ! m_pBikeAPI.Equals( IntPtr.Zero )  )
		{
			AndroidJNI.DeleteGlobalRef(m_pBikeAPI);
			m_pBikeAPI = IntPtr.Zero;
		}
		Debug.LogError("BikeAPI object removed");

		// The cached account object was obtained from the old BikeAPI, so it is dropped too and
		// GetIAccountPersist fetches it again later.
		if( ! m_pIAccountPersist.Equals( IntPtr.Zero )  )
		{
			AndroidJNI.DeleteGlobalRef(m_pIAccountPersist);
			m_pIAccountPersist = IntPtr.Zero;
		}

		FindFunction();

		Debug.LogError("New BikeAPI");

		m_pBikeAPI = AndroidJNI.NewObject( m_pClassID, m_pFuncConstructor, m_arkEmptyArg);  
		Debug.LogError("BikeAPI to Global Reference");
		// NewObject returns a local reference; promoting it to a global one keeps the object
		// usable in later frames and later calls.
		m_pBikeAPI = AndroidJNI.NewGlobalRef(m_pBikeAPI);
		Debug.LogError("BikeAPI Created");
		
		
		// The name is passed to Start as a Java string through the shared one-argument buffer, and
		// the local string reference is deleted once the call returns.
		IntPtr pCompanyname = AndroidJNI.NewStringUTF(szCompanyName);
		m_arkOneArg[0].l = pCompanyname;
		AndroidJNI.CallVoidMethod(m_pBikeAPI, m_pFuncStart, m_arkOneArg);
		Debug.LogError("call BikeAPI::Start()");
		AndroidJNI.DeleteLocalRef(pCompanyname);

		Debug.LogError("BikeSensorSystem2::InitDevice() Done");
		
    }

	public void SWControlMagnetResist(bool bEnable)
	{
		if( !m_bHasService )
		{
			return;
		}	
		
		// z is the boolean slot of the argument union, matching the (Z)V signature looked up for
		// this method.
		m_arkOneArg[0].z = bEnable;
		AndroidJNI.CallVoidMethod(m_pBikeAPI, m_pFuncSWControlMagnetResist, m_arkOneArg);
	}
	
	/// <summary>
	/// Skipped when there is no BikeAPI yet, as on the first InitDevice.
	/// </summary>
	public void  StopAll()
	{
		if( !m_bHasService || m_pBikeAPI.Equals( IntPtr.Zero ) )
		{
			return;
		}
		AndroidJNI.CallVoidMethod(m_pBikeAPI, m_pFuncStop,m_arkEmptyArg);
    }

	
	/// <summary>
	/// Reports connected only when the Java status is 2. Without the service it reports true, which
	/// matches GetStatus returning 2 in that case.
	/// </summary>
	public bool  IsInConnectedState()
	{
		if( !m_bHasService )
		{
			return true;
		}	
		
		int iStatus = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetStatus,m_arkEmptyArg);
		
		if( iStatus == 2 )   // gblBikeStatus_Connected
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Without the service this returns 2, the same value IsInConnectedState treats as connected.
	/// </summary>
	public int GetStatus()
	{
		int  iValue=0;
		if( !m_bHasService )
		{
			return  2;
		}
		
		iValue = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetStatus,m_arkEmptyArg);
		return iValue;
	}

	/// <summary>
	/// Returns the raw int from the Java side with no scaling, or 0 when the service is absent; the
	/// speed and hardware-resistance getters below work the same way.
	/// </summary>
	public int   GetTurnValue()
	{
		int  iValue=0;
		if( !m_bHasService )
		{
			return 0;
		}
		
		iValue = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetTurnValue,m_arkEmptyArg);
		return iValue;
	}
	
	public int   GetSpeedValue()
	{
		int  iValue=0;
		if( !m_bHasService )
		{
			return 0;
		}
		
		iValue = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetSpeedValue,m_arkEmptyArg);
		return iValue;
	}

	public int GetHWMagnetResistValue()
	{
		int  iValue=0;
		if( !m_bHasService )
		{
			return 0;
		}

		iValue = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetHWMagnetResistValue,m_arkEmptyArg);
		return iValue;
	}
	
	/// <summary>
	/// Returns the string from the Java GetBikeID method, or an empty string when the service is
	/// absent.
	/// </summary>
	public string  GetBikeID()
	{
		string szCopanyName=string.Empty;
		if( !m_bHasService )
		{
			return string.Empty;
		}
		szCopanyName = AndroidJNI.CallStringMethod(m_pBikeAPI, m_pFuncGetBikeID,m_arkEmptyArg);
		return szCopanyName;
	}
	
	/// <summary>
	/// Polls for one button event. The Java side returns 0 when there is no event, and that gives
	/// null here. Otherwise the button number is the value shifted right by 8, and bit 0 says
	/// whether it is pressed: 769 (0x301) gives button 3 down, and 768 (0x300) gives button 3 up.
	/// </summary>
	public ButtonEvent   GetButtonEvent()
	{
		ButtonEvent   	OnEvent = null;

		int iValue = 0;
		if( !m_bHasService )
		{
			return  null;
		}
		
		iValue = AndroidJNI.CallIntMethod(m_pBikeAPI, m_pFuncGetButtonEvent,m_arkEmptyArg);
		if( iValue == 0 )
		{
			return null;
		}

		Debug.LogError("BikeSensorSystem2::GetButtonEvent: " + iValue.ToString());

		OnEvent = new ButtonEvent();
		OnEvent.BtnNo = iValue >> 8;
		OnEvent.IsDown =	 ( iValue & 1) == 1 ? true:false;
		return OnEvent;
	}


	/// <summary>
	/// Skipped when there is no service or no BikeAPI yet.
	/// </summary>
	public void	ClearAllButtonEvent()
	{
		if( !m_bHasService || m_pBikeAPI.Equals( IntPtr.Zero ) )
		{
			return;
		}
		AndroidJNI.CallVoidMethod(m_pBikeAPI,m_pFuncClearAllButtonEvent, m_arkEmptyArg);
	}

	/// <summary>
	/// Releases the global references and clears the cached IDs, so no field points into the Java
	/// side after the component is gone. Without the service nothing was created, so it returns at
	/// once.
	/// </summary>
	void OnDestroy()
	{
		if( !m_bHasService )
		{
			return;
		}
		Debug.LogError("BikeSensorSystem2 Ondestroy()");
		
		if( ! m_pBikeAPI.Equals( IntPtr.Zero )  )
		{
			AndroidJNI.DeleteGlobalRef(m_pBikeAPI);
			m_pBikeAPI = IntPtr.Zero;
		}

		if( ! m_pIAccountPersist.Equals( IntPtr.Zero )  )
		{
			AndroidJNI.DeleteGlobalRef(m_pIAccountPersist);
			m_pIAccountPersist = IntPtr.Zero;
		}

		if( ! m_pClassID.Equals( IntPtr.Zero )  )
		{	
			AndroidJNI.DeleteLocalRef(m_pClassID);
			m_pClassID = IntPtr.Zero;
		}
		
		if( ! m_pFuncConstructor.Equals( IntPtr.Zero )  )
		{	
			m_pFuncConstructor = IntPtr.Zero;
		}
		
		if( ! m_pFuncStart.Equals( IntPtr.Zero )  )
		{	
			m_pFuncStart = IntPtr.Zero;
		}
		if( ! m_pFuncStop.Equals( IntPtr.Zero )  )
		{	
			m_pFuncStop = IntPtr.Zero;
		}
		
		if( ! m_pFuncGetTurnValue.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetTurnValue = IntPtr.Zero;
		}
		
		if( ! m_pFuncGetSpeedValue.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetSpeedValue = IntPtr.Zero;
		}
		
		if( ! m_pFuncGetHWMagnetResistValue.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetHWMagnetResistValue = IntPtr.Zero;
		}
		if( ! m_pFuncGetButtonEvent.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetButtonEvent = IntPtr.Zero;
		}
		if( ! m_pFuncGetBikeID.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetBikeID = IntPtr.Zero;
		}
		
		if( ! m_pFuncSetMagnetResist.Equals( IntPtr.Zero )  )
		{	
			m_pFuncSetMagnetResist = IntPtr.Zero;
		}
		
		if( ! m_pFuncGetStatus.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetStatus = IntPtr.Zero;
		}
		if( ! m_pFuncSWControlMagnetResist.Equals( IntPtr.Zero )  )
		{	
			m_pFuncGetStatus = IntPtr.Zero;
		}

	}
	
	/// <summary>
	/// Passes the value unchanged through the int slot of the shared buffer to the (I)V Java
	/// method.
	/// </summary>
	public void SetMagnetResist(int iValue)
	{
		if( !m_bHasService )
		{
			return;
		}
		
		m_arkOneArg[0].i = iValue;
		AndroidJNI.CallVoidMethod(m_pBikeAPI, m_pFuncSetMagnetResist, m_arkOneArg);

	}

	
	public int GetHWMagnetResist()
	{
		return 0;
		
	}
	
	/// <summary>
	/// Returns the cached account object when there is one. Otherwise it asks the BikeAPI and
	/// caches a global reference if the answer is non-null; a null answer is not cached, so the
	/// next call asks again. It returns zero without the service or before InitDevice has run.
	/// </summary>
	public IntPtr	GetIAccountPersist()
	{
		if( !m_bHasService )
		{
			return IntPtr.Zero;
		}	
		Debug.Log("GetIAccountPersist a");

		if( ! m_pBikeAPI.Equals( IntPtr.Zero )  )
		{
			Debug.Log("GetIAccountPersist b");
			if( ! m_pIAccountPersist.Equals( IntPtr.Zero ) )
			{
				return m_pIAccountPersist;
			}
			Debug.Log("GetIAccountPersist c");
			IntPtr objPersist = AndroidJNI.CallObjectMethod(m_pBikeAPI, m_pFuncGetIAccountPersist,m_arkEmptyArg);
			if( ! objPersist.Equals(IntPtr.Zero ))
			{
				Debug.Log("GetIAccountPersist non-zero");
				m_pIAccountPersist = AndroidJNI.NewGlobalRef(objPersist);
			}
			else
			{
				Debug.Log("GetIAccountPersist zero");
			}
			
			return m_pIAccountPersist;
		}
		return  IntPtr.Zero;

	}

}
