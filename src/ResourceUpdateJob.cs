/*
 * Brings one resource type's files up to date with the patch server. StartPatch starts a coroutine
 * chain: the server version list is fetched, and the local list is loaded from the type's
 * persistent folder. Then either every server entry or only the caller's named files are compared
 * and re-downloaded where versions differ. Callers poll GetProgress, GetMessage, IsDone and
 * IsSucceed, and IsDone turns true once at the end of whichever path ran. The local list is saved
 * only after a run with no failure.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class ResourceUpdateJob : MonoBehaviour
{
	private	int			m_iProgress = 0;
	private	bool		m_bIsDone = false;
	private	bool		m_bIsSucceed = false;
	private string		m_szMessage = "Connecting patch server...";
	
	public	string		m_szURL = string.Empty;
	private eResourceType 		m_eResType;
	private string				m_szResFolderName;
	
	private List<string>		m_resourceNameList;		
	
	private VersionInfoSet 		m_pkServerInfoSet = new VersionInfoSet();
	private VersionInfoSet 		m_pkLocalInfoSet = new VersionInfoSet();
	
	/// <summary>
	/// A null name list means a full patch over every entry in the server list.
	/// </summary>
	public void StartPatch(string szURL, eResourceType eResType, List<string> resourceNameList = null)
	{
		m_iProgress = 0;		
		
		m_szURL = szURL;
		m_eResType = eResType;
		m_szResFolderName = Util.ExtractFolderName(WWWManager.getResourceDirPath(eResType));
		m_resourceNameList = resourceNameList;
		
		StartCoroutine(LoadPatchServerInfoSet(m_szURL + "/" + m_szResFolderName + "/" + m_szResFolderName + "VersionInfo.txt"));
	}
	
	public int GetProgress()
	{
		return m_iProgress;
	}
	
	/// <summary>
	/// Tells whether the folder plus the file name still resolves inside the folder. With folder
	/// "/data/res/", "a/b.bin" gives true, "../x.bin" resolves to "/data/x.bin" and gives false,
	/// and "." resolves to the folder itself, which the length check rejects. Folder and name are
	/// joined without a separator here and when saving, so the folder must end with one.
	/// </summary>
	private static bool IsPathInFolder(string szFolder, string szFileName)
	{
		if (string.IsNullOrEmpty(szFileName)) return false;
		
		try
		{
			// Giving the base a trailing separator stops a sibling such as "/data/resX/f" from
			// matching "/data/res".
			string szBase = Path.GetFullPath(string.IsNullOrEmpty(szFolder) ? "." : szFolder);
			if (!szBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !szBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				szBase += Path.DirectorySeparatorChar;
			}
			
			string szFull = Path.GetFullPath((szFolder ?? string.Empty) + szFileName);
			return szFull.StartsWith(szBase, System.StringComparison.Ordinal) && szFull.Length > szBase.Length;
		}
		catch (System.Exception)
		{
			return false;
		}
	}
	
	public string GetMessage()
	{
		return m_szMessage;
	}
	
	public bool IsDone()
	{
		return m_bIsDone;
	}
	
	public bool IsSucceed()
	{
		return m_bIsSucceed;
	}
	
	/// <summary>
	/// If the server list cannot be fetched, the job ends at once as failed and the manager is
	/// flagged with a patch error.
	/// </summary>
	private IEnumerator LoadPatchServerInfoSet(string szURL)
	{
        yield return StartCoroutine(m_pkServerInfoSet.LoadFromURL(szURL));

		if (m_pkServerInfoSet.IsLoadFromURLSucceeded())
		{
			string szDestPath = WWWManager.getResourcePersistentFullPath(m_eResType);
			
			// Created before the local list is loaded from it and before any file is written
			// there.
			Directory.CreateDirectory(szDestPath);
			
			m_pkLocalInfoSet.UseCustomPath(szDestPath);
			m_pkLocalInfoSet.Load(m_szResFolderName + "VersionInfo.txt");
			
			if (m_resourceNameList != null)
			{
				StartCoroutine(ProcessPatchFromNameList());
			}
			else
			{
			    StartCoroutine(ProcessPatch());
			}
		}
		else
		{
			WWWManager.SetPatchError();
			m_bIsDone = true;
			m_bIsSucceed = false;
			m_szMessage = "Cannot connect to patch server";
		}
	}
	
	private IEnumerator ProcessPatch()
	{
		// The first 10 percent is reserved for fetching the lists; the remaining 90 is spread over
		// server entries.
		int iProgress = 10;
		
		m_iProgress = iProgress;
		
		int iServerVersion = 0;
		string szServerFileName = m_pkServerInfoSet.GetFirstItem(ref iServerVersion);
		
		int iTotalCount = m_pkServerInfoSet.GetCount();
		int iCurrentIndex = 0;
		
		bool bSucceed = true;
		
		// The walk stops when the iterator yields version 0, so an entry with version 0 also ends
		// it.
		while (iServerVersion != 0)
		{
			iCurrentIndex++;
			
			int iLocalVersionNo = m_pkLocalInfoSet.GetVersionNo(szServerFileName);
			if (iLocalVersionNo != iServerVersion)
			{
				// A name that would escape the folder aborts the whole patch instead of being
				// skipped.
				if (!IsPathInFolder(WWWManager.getResourcePersistentFullPath(m_eResType), szServerFileName))
				{
					Debug.Log("Invalid file name : " + szServerFileName);
					bSucceed = false;
					break;
				}
				
				m_szMessage = "Downloading file : " + szServerFileName;
				
				WWW www = new WWW(m_szURL + "/" + m_szResFolderName + "/" + szServerFileName);
				
				yield return www;
				
				if (!Util.WWWError(www))
				{					
					string szFilePath = WWWManager.getResourcePersistentFullPath(m_eResType) + szServerFileName;
					
					try
					{
						using (FileStream fs = new FileStream(szFilePath, FileMode.Create))
						{
							fs.Write(www.bytes, 0, www.bytes.Length);
						}
						
						// Updated in memory only. If a later entry fails, the list is not saved,
						// so files fetched in this run are fetched again next time.
						m_pkLocalInfoSet.SetVersionNo(szServerFileName, iServerVersion);
					}
					catch (System.Exception Exception)
					{
						Debug.Log(Exception.Message);
						bSucceed = false;
						break;
					}
				}
				else
				{
					Debug.Log("Download file error : " + szServerFileName);
					bSucceed = false;
					break;
				}
			}
			
			// Example: with 4 entries, after the second one 10 + 2/4 * 90 = 55.
			m_iProgress = (int)(iProgress + ((float)iCurrentIndex / (float)iTotalCount) * (100 - iProgress));
			
			yield return 1;
			
			szServerFileName = m_pkServerInfoSet.GetNextItem(ref iServerVersion);
		}
		
		if (bSucceed)
		{
			// The primary version is copied only when every entry succeeded.
			m_pkLocalInfoSet.SetPrimaryVersion(m_pkServerInfoSet.GetPrimaryVersion());
			m_pkLocalInfoSet.Save(m_szResFolderName + "VersionInfo.txt");
			
			m_bIsSucceed = true;
			m_szMessage = "Patch done";
		}
		else
		{
			m_bIsSucceed = false;
			
			m_szMessage = "Patch failed.";
		}
		
		m_bIsDone = true;
		m_iProgress = 100;
	}
	
	private IEnumerator ProcessPatchFromNameList()
	{
		bool bNeedUpdateLocalInfoSet = false;
		bool bSucceed = true;
		
		for (int i = 0; i < m_resourceNameList.Count; i++)
		{
			string szResourceName = m_resourceNameList[i];
			
			int iServerFileVersion = m_pkServerInfoSet.GetVersionNo(szResourceName);
			int iLocalFileVersion = m_pkLocalInfoSet.GetVersionNo(szResourceName);
			
			if (iLocalFileVersion != iServerFileVersion)
			{
				if (!IsPathInFolder(WWWManager.getResourcePersistentFullPath(m_eResType), szResourceName))
				{
					Debug.Log("Invalid file name : " + szResourceName);
					bSucceed = false;
					break;
				}
				
				m_szMessage = "Downloading file : " + szResourceName;
				
				WWW www = new WWW(m_szURL + "/" + m_szResFolderName + "/" + szResourceName);
				
				yield return www;
				
				if (!Util.WWWError(www))
				{
					string szFilePath = WWWManager.getResourcePersistentFullPath(m_eResType) + szResourceName;
					
					try
					{
						using (FileStream fs = new FileStream(szFilePath, FileMode.Create))
						{
							fs.Write(www.bytes, 0, www.bytes.Length);
						}
						
						m_pkLocalInfoSet.SetVersionNo(szResourceName, iServerFileVersion);
						bNeedUpdateLocalInfoSet = true;
					}				
					catch (System.Exception Exception)
					{
						Debug.Log(Exception.Message);
						bSucceed = false;
						break;
					}
				}
				else
				{
					Debug.Log("Download file error : " + szResourceName);
					bSucceed = false;
					break;
				}
			}
			
			// Uses i before it counts the finished item: with 4 names the values are 0, 25, 50 and
			// 75, and the final 100 is set after the loop.
			m_iProgress = 100 * i / m_resourceNameList.Count;
			yield return null;
		}

		if (bSucceed)
		{
			// Skips the write when nothing was downloaded; the primary version is not touched on
			// this path.
			if (bNeedUpdateLocalInfoSet)
			{
				m_pkLocalInfoSet.Save(m_szResFolderName + "VersionInfo.txt");
			}
			
			m_bIsSucceed = true;
			m_szMessage = "Patch done";
		}
		else
		{
			m_bIsSucceed = false;
			m_szMessage = "Patch failed";
		}
		
		m_bIsDone = true;
		m_iProgress = 100;
	}
}
