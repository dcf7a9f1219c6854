/*
 * Wraps one Unity WWW download and turns it into the bundle's main asset when polled through
 * isDone. On an error or a missing WWW, isDone reports done with no asset, so getAsset returning
 * null after isDone means failure. WWWManager calls the private clear through reflection.
 */
using UnityEngine;

public class WWWLoadingJob
{
	private WWW				m_www;
	private string			m_szAssetName;
	private UnityEngine.Object	m_object;
	private string			m_szUrl = "";

	public WWWLoadingJob( string szUrl, string szAssetName )
	{
		if( szUrl == null || szUrl.Length <= 0 )
			return;
		m_szUrl = szUrl;
		m_szAssetName = szAssetName;
		m_www = new WWW( szUrl );
	}

	public string AssetName
	{
		get{ return m_szAssetName; }
	}
	public bool isDone()
	{
		if( m_object != null )
			return true;

		if( m_www == null )
		{
			Debug.LogWarning("[WWWLoadingJob] www null " + m_szUrl );
			return true;
		}

		if( m_www.error != null )//异常在获取的时候捕获就好了
		{
			Debug.LogWarning( "[WWWLoadingJob] loading error " + m_szAssetName + "\n" + m_www.error + "\n" + m_szUrl );
			m_object = null;
			return true;			
		}

		// Unload(false) drops the bundle but keeps the loaded main asset, so m_object stays valid
		// after the WWW is disposed, and getProgress then reports 1.
		if( m_www.isDone )
		{
			AssetBundle bundle = m_www.assetBundle;
			if( bundle != null )
			{
				m_object = bundle.mainAsset;
				bundle.Unload(false);
			}
			m_www.Dispose();
			m_www = null;
			return true;
		}
		return false;
	}

	public float getProgress()
	{
		if( m_www == null )
			return 1f;
		return m_www.progress;
	}

	public UnityEngine.Object getAsset()
	{
		return m_object;
	}

	~WWWLoadingJob()
	{
	}

	private void clear()
	{
		if( m_www != null )
		{
			// error のときにunloadするとUnoityが落ちる。
			if( m_www.error == null && null != m_www.assetBundle )
				m_www.assetBundle.Unload( true );
			m_www = null;
		}
	}
}
