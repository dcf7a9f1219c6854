/*
 * Downloads single music asset bundles on demand. Init fetches the server version list from
 * <url>/<folder>/<folder>VersionInfo.txt and, only if that succeeds, loads the local list from
 * persistentDataPath. StartPatch opens one download at a time, and Update polls it each frame.
 * When it finishes, Update writes the file to persistentDataPath and copies the server version
 * into the local list. The local list is saved on quit only if a download changed it.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MusicUpdater : MonoBehaviour
{
	public string m_szURL = string.Empty;
	
	private string				m_szResFolderName;
	private VersionInfoSet 		m_pkServerInfoSet = new VersionInfoSet();
	private VersionInfoSet 		m_pkLocalInfoSet = new VersionInfoSet();
	private bool				m_bIsLocalInfoDirty = false;
	private bool				m_bInitSucceed = false;
	
	private WWW					m_pkWWW = null;
	private string				m_szCurrentAudioName = string.Empty;
	private string				m_szCurrentAudioFileName  = string.Empty;
	
	public enum EPatchState
	{
		eNone,
		ePatching,
		eSucceed,
		eFailed
	}
	
	private EPatchState			m_eState = EPatchState.eNone;
	
	
	/// <summary>
	/// Both version lists are filled here, so version checks only mean something after this
	/// finishes with IsInitSucceed true.
	/// </summary>
	public IEnumerator Init(string szURL)
	{
		m_szURL = szURL;
		m_szResFolderName = Util.ExtractFolderName(WWWManager.getResourceDirPath(eResourceType.MUSIC));
		
		Debug.Log("[Music Updater] Prepare loading music patch server info from : " + m_szURL + "/" + m_szResFolderName + "/" + m_szResFolderName + "VersionInfo.txt");
		yield return StartCoroutine(LoadPatchInfoSet(m_szURL + "/" + m_szResFolderName + "/" + m_szResFolderName + "VersionInfo.txt"));
		
		Debug.Log("[Music Updater] Initialize music updater done.");
		
		HasNewVersion("music_easy_1");
	}
	
	public bool IsInitSucceed()
	{
		return m_bInitSucceed;
	}
	
	/// <summary>
	/// Any difference counts as new, so an older server version also triggers a download. Names
	/// gain the ".assetbundle" suffix used as keys in both lists.
	/// </summary>
	public bool HasNewVersion(string szAudioName)
	{
		int iLocalVer =  m_pkLocalInfoSet.GetVersionNo(szAudioName + ".assetbundle");
		int iServerVer = m_pkServerInfoSet.GetVersionNo(szAudioName + ".assetbundle");
		
		Debug.Log("[Music Updater] Compare music " + szAudioName + " version localVer - " + iLocalVer + " serverVer - " + iServerVer);
		
		if (iLocalVer != iServerVer)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	
	public void OnApplicationQuit()
	{
		if(m_bIsLocalInfoDirty)
		{
			m_pkLocalInfoSet.Save(m_szResFolderName + "VersionInfo.txt");
			m_bIsLocalInfoDirty = false;
		}
	}

	/// <summary>
	/// Only drops the request reference; the state stays ePatching until the next StartPatch.
	/// </summary>
	public void StopPatch()
	{
		if(m_pkWWW == null) return;
		
		m_pkWWW = null;
	}
		
	/// <summary>
	/// A repeat call for the file already downloading is ignored; a different name abandons the
	/// current download.
	/// </summary>
	public void StartPatch(string szAudioName)
	{
		if(m_pkWWW != null)
		{
			if(m_szCurrentAudioName == szAudioName) return;
				
			StopPatch();
		}
		
		m_szCurrentAudioName		= szAudioName;
		m_szCurrentAudioFileName	= szAudioName + ".assetbundle";
		m_eState = EPatchState.ePatching;
		
		Debug.Log ("[Music Updater] Patch Music : " + m_szURL + "/" + m_szResFolderName + "/" + m_szCurrentAudioFileName);

		m_pkWWW = new WWW(m_szURL + "/" + m_szResFolderName + "/" + m_szCurrentAudioFileName);
	}
	
	/// <summary>
	/// Does nothing until the request finishes, then handles it exactly once because m_pkWWW is
	/// cleared at the end.
	/// </summary>
	private void Update()
	{
		if (m_pkWWW == null) return;
		
		if (!m_pkWWW.isDone) return;
		
		if (!Util.WWWError(m_pkWWW))
		{
			string szFilePath = Application.persistentDataPath + "/" + m_szCurrentAudioFileName;
			
			try
			{
				using (FileStream fs = new FileStream(szFilePath, FileMode.Create))
				{
					fs.Write(m_pkWWW.bytes, 0, m_pkWWW.bytes.Length);
				}
				
				// The local version is raised only after the write succeeded, so a failed write
				// leaves the file listed as outdated.
				m_pkLocalInfoSet.SetVersionNo(m_szCurrentAudioFileName, m_pkServerInfoSet.GetVersionNo(m_szCurrentAudioFileName));
				
				m_bIsLocalInfoDirty = true;
				m_eState = EPatchState.eSucceed;
				
				Debug.Log("[Music Updater] Download file succeed : " + m_szCurrentAudioFileName);
			}
			catch (System.Exception Exception)
			{
				Debug.Log(Exception.Message);
				m_eState = EPatchState.eFailed;
			}
		}
		else
		{
			Debug.Log("[Music Updater] Download file error : " + m_szCurrentAudioFileName);
			m_eState = EPatchState.eFailed;
		}
			
		m_pkWWW = null;
	}
	
	public EPatchState GetPatchState()
	{
		return m_eState;
	}
	
	/// <summary>
	/// m_bInitSucceed depends on the server list alone; the local list is loaded without checking
	/// the result.
	/// </summary>
	private IEnumerator LoadPatchInfoSet(string szURL)
	{
		Debug.Log("[Music Updater] Loading music patch server info " + szURL);
		
        yield return StartCoroutine(m_pkServerInfoSet.LoadFromURL(szURL));
		
		string szDestPath = Application.persistentDataPath;
		
		if (m_pkServerInfoSet.IsLoadFromURLSucceeded())
		{
			Debug.Log("[Music Updater] Succeed loading music patch server info");
			
			m_pkLocalInfoSet.UseCustomPath(szDestPath);
			m_pkLocalInfoSet.Load(m_szResFolderName + "VersionInfo.txt");
			
			Debug.Log("[Music Updater] Loading music patch client info from : " + szDestPath);
			
			m_bInitSucceed = true;
		}
		else
		{
			Debug.Log("[Music Updater] Failed loading music patch server info");
		}
	}
}
