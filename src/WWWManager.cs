/*
 * Builds local resource paths and hands out shared WWWLoadingJob objects, one per lowercased name,
 * counted by reference. When a name is already known, both getWWWLoadingJob overloads return the
 * existing job with its count raised; otherwise they create and register a new one. Each
 * successful call must be balanced by delWWWLoadingJob, which clears the job when its count
 * reaches zero. After SetPatchError, paths come from streamingAssetsPath instead of
 * persistentDataPath.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// リソースの管理を行います。
/// </summary>

public class WWWManager
{	
	/// <summary>
	/// Pairs a job with its count of holders. The count starts at 1 for the caller that created the
	/// job, and delRef reports true once it falls to zero or below.
	/// </summary>
	private class ReferenceJob
	{
		public ReferenceJob( WWWLoadingJob job )
		{
			m_job = job;
			m_iRefCount = 1;
		}

		public WWWLoadingJob addRef()
		{
			m_iRefCount ++;
			return m_job;
		}
	
		public bool delRef()
		{
			m_iRefCount --;
			if( m_iRefCount <= 0 )
				return true;
			return false;
		}
		public int   RefCount{ get{ return m_iRefCount;} }
		public WWWLoadingJob Job{ get{ return m_job;} }
		private WWWLoadingJob m_job;
		private int  m_iRefCount;
	}
	
    private static bool                         m_bPatchError = false;
    private static string[]						m_szResourcePath =
	{
		"/avatarBundles/",
		"/petBundles/",
		"/mapBundles/",
        "/bikeBundles/",
        "/musicBundles/",
        "/soundBundles/",
        "/gui/GUIData/",
        "/gui/image/",
        "/skillData/",
        "/Language/",
        "/EffectData/",
        "/item/",
        "/skillData/skillIcon/",
        "/skillData/stateIcon/",
        "/propData/",
        "/datas/",
	};

	/// <summary>
	/// Keyed by lowercased name alone, across all resource types. Asking for "town" as a MAP and
	/// then as a BIKE returns the first job, which still has its map URL.
	/// </summary>
	private static	Dictionary<string, ReferenceJob>	m_jobDictionary = new Dictionary<string, ReferenceJob>();

	//////////////
	//  接口部分
	/////////////
	// 获取一个www loading job
	public static WWWLoadingJob getWWWLoadingJob( eResourceType assetType, eAssetType eType, string szName )
	{
		if( szName != null && 0 < szName.Length )
		{
			szName = szName.ToLower();//名前はすべて小文字にする

			if( m_jobDictionary.ContainsKey( szName ) )//重複読み込みの管理
			{
				return m_jobDictionary[ szName ].addRef();
			}

            // eType is passed on, so TEXT assets get the ".txt" extension and others ".assetbundle".
            string szBundleUrl = getWWWLoadingPath( assetType, szName, eType );
            UnityEngine.Debug.Log( "[getWWWLoadingJob] " + szBundleUrl + " " + szName );
            WWWLoadingJob job = new WWWLoadingJob( szBundleUrl, szName);
            m_jobDictionary.Add( szName, new ReferenceJob( job ) );
            return job;
		}
		UnityEngine.Debug.LogWarning ( "[!] error loading " + assetType + " - " + eType + " - " + szName );

		return null;
	}
	public static WWWLoadingJob getWWWLoadingJob_File( string szFullPath, string szName )
	{
		if( 0 < szName.Length )
		{
			szName = szName.ToLower();//名前はすべて小文字にする
			
			if( m_jobDictionary.ContainsKey( szName ) )//重複読み込みの管理
			{
				return m_jobDictionary[ szName ].addRef();
			}
			// The file is checked first, so a missing file yields null and registers nothing,
			// rather than producing a job that fails later.
			if( File.Exists( szFullPath ) )
			{
				WWWLoadingJob job = new WWWLoadingJob( "file://" + szFullPath, szName);
				m_jobDictionary.Add( szName, new ReferenceJob( job ) );
				return job;
			}
			Debug.LogWarning("[!] file not exist " + szFullPath );
		}
		Debug.LogWarning ( "[!] error loading from file system: " + szName );
		
		return null;
	}

	public static void delWWWLoadingJob( ref WWWLoadingJob job )
	{
		if( job != null )
		{
			if( m_jobDictionary.ContainsKey( job.AssetName ) )
			{
				if( m_jobDictionary[ job.AssetName ].delRef() )
				{
					m_jobDictionary.Remove( job.AssetName );
					Type jobType = job.GetType();
					// clear is private on WWWLoadingJob, so it is found by reflection. Renaming it
					// makes GetMethod return null and the Invoke call throw.
					System.Reflection.MethodInfo method = jobType.GetMethod( "clear", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
					method.Invoke( job, null );
				}
			}
			else
				Debug.LogWarning ( "[!] not found ReferenceJob" );
			// The caller's variable is nulled through ref, so it no longer points at a released
			// job.
			job = null;
		}
	}

	public static string getResourceDirPath( eResourceType eType )
    {
		return m_szResourcePath[ (int)eType ];
	}


	public static string getResourceDirFullPath( eResourceType resourceType )
	{
		return m_szResourcePath[ (int)resourceType ];
	}
	public static string getResourcePersistentFullPath( eResourceType resourceType )
	{
		return Application.persistentDataPath + m_szResourcePath[ (int)resourceType ];
	}

	public static string getWWWLoadingPath( eResourceType resourceType, string szName, eAssetType assetType = eAssetType.NUM )
    {
        string szExt = null;

        if( assetType == eAssetType.TEXT )
        {
            szExt = ".txt";
        }
        else
        {
            szExt = ".assetbundle";
        }

        if( m_bPatchError )
        {
            return Application.streamingAssetsPath + m_szResourcePath[ (int)resourceType ]
                + szName + szExt;
        }
        else
        {
            return "file://" + Application.persistentDataPath + m_szResourcePath[ (int)resourceType ]
                + szName + szExt;
        }
    }
	
	
	public static string getPatchServerAddress()
	{
		return "ftp://127.0.0.1/Upload";
	}

    /// <summary>
    /// Nothing resets the flag. Jobs already created keep the URL they were built with; only paths
    /// built afterwards change.
    /// </summary>
    public static void SetPatchError()
    {
        m_bPatchError = true;
    }
}
