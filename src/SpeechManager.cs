/*
 * Forwards voice recording and playback to a static Java class on Android and polls it for
 * finished recordings to upload. The server URL and local folder are read once when the type
 * initializes and are passed with each call. ProcessSpeech asks the Java side for its latest
 * result and copies it into a SpeechUploadInfo, or returns null when the result is marked invalid.
 */
using UnityEngine;

public class SpeechManager : MonoBehaviour
{
    public static string m_szServerURL = Config.GetDownloadServerURL();
	public static string m_szLocalPath = Application.persistentDataPath;
    
    static AndroidJavaClass m_pkSpeechJavaClass = null;

    public class SpeechUploadInfo
    {
        public string m_szServerURL = string.Empty;
    	public string m_szFileName = string.Empty;
    	public string m_szAttachInfo = string.Empty;        
    }

    // Use this for initialization
    void Start ()
    {
        // Assigned only here, so any call made before Start runs would use a null class object.
        m_pkSpeechJavaClass = new AndroidJavaClass("focus.game.libbtandroid.SpeechTaskManager");
    }
    
    public void StartRecord(string szAttachInfo)
    {
        m_pkSpeechJavaClass.CallStatic("StartRecord", m_szServerURL, m_szLocalPath, szAttachInfo);
    }
    
    public void StopRecord()
    {
        m_pkSpeechJavaClass.CallStatic("StopRecord");
    }
    
    public void PlaySpeech(byte btServerIndex, string szFileName)
    {
        // The argument order differs from StartRecord: the file name comes before the local path.
        m_pkSpeechJavaClass.CallStatic("PlaySpeech", m_szServerURL,  szFileName, m_szLocalPath);
    }
    
    public void ClearAll()
    {
        m_pkSpeechJavaClass.CallStatic("ClearAll");
    }
    
    public SpeechUploadInfo ProcessSpeech()
    {
        SpeechUploadInfo pkSpeechUploadInfo = null;
        AndroidJavaObject pkSpeechReturnInfo = m_pkSpeechJavaClass.CallStatic<AndroidJavaObject>("Update");
        if(pkSpeechReturnInfo.Get<bool>("m_bValid") == true)
        {
            Debug.Log("Find Speech update function ~~~~~~~~~~~~~~~~~~");
            pkSpeechUploadInfo = new SpeechUploadInfo();
            pkSpeechUploadInfo.m_szServerURL = pkSpeechReturnInfo.Get<string>("m_szServerURL");
            Debug.Log("Finding m_szServerURL parameter ~~~~~~~~~~~~~~~~~~" + pkSpeechUploadInfo.m_szServerURL);
            pkSpeechUploadInfo.m_szFileName = pkSpeechReturnInfo.Get<string>("m_szFileName");
            Debug.Log("Finding m_szFileName parameter ~~~~~~~~~~~~~~~~~~" + pkSpeechUploadInfo.m_szFileName);
            pkSpeechUploadInfo.m_szAttachInfo = pkSpeechReturnInfo.Get<string>("m_szAttachInfo");
        }
        return pkSpeechUploadInfo;        
    }
}
