/*
 * Keeps a primary version number and a name-to-version table, and moves both to and from a
 * line-based text form. Save and Load use that text under persistentDataPath or under the folder
 * given to UseCustomPath. LoadFromURL fetches the same text as a Unity coroutine and reports
 * success through IsLoadFromURLSucceeded. Both loads clear the table first and share one parser,
 * LoadFromByteArray. GetFirstItem must come before GetNextItem, because it creates the shared
 * enumerator that GetNextItem advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class VersionInfoSet
{
	public VersionInfoSet ()
	{		
	}
	
	/// <summary>
	/// Trailing slashes are trimmed because Save and Load append "/" themselves: "data//" becomes
	/// "data", giving "data/ver.txt". Backslashes are left as they are.
	/// </summary>
	public void UseCustomPath ( string szPath )
	{
		this.m_szCustomPath = szPath;
		
		char[] seperators = { '/' };
		m_szCustomPath = m_szCustomPath.TrimEnd( seperators );
	}
	

	
	public int GetVersionNo ( string szName )
	{
		if ( m_pkVersionDictionary.ContainsKey ( szName ) )
		{
			return m_pkVersionDictionary[ szName ];	
		}
		return 0;
	}
	
	public void SetVersionNo ( string szName, int iVersionNo )
	{
		if ( m_pkVersionDictionary.ContainsKey ( szName ) )
		{
			m_pkVersionDictionary[ szName ] = iVersionNo;
		}
		else
		{
			m_pkVersionDictionary.Add ( szName, iVersionNo );
		}
	}
	
	public void IncPrimaryVersion ()
	{
		this.m_iPrimaryVersionNo ++;
	}
	
	public void SetPrimaryVersion ( int iVersionNo )
	{
		m_iPrimaryVersionNo = iVersionNo;
	}
	
	public int GetPrimaryVersion ()
	{
		return this.m_iPrimaryVersionNo;
	}
	
	public void IncreaseOrAddVersion ( string szName )
	{
		if ( m_pkVersionDictionary.ContainsKey ( szName ) )
		{
			m_pkVersionDictionary[ szName ] = m_pkVersionDictionary[ szName ] + 1;
		}
		else
		{
			m_pkVersionDictionary.Add ( szName, 1 );
		}
	}
	
	public void Save ( string szFileName )
	{
		if ( string.Empty == szFileName )
		{
			return;
		}
		
		// create file path
		string szPath = Application.persistentDataPath;
		if ( string.Empty != m_szCustomPath )
		{
			szPath = m_szCustomPath;
		}
		
		string szFilePath = szPath + "/" + szFileName;
		string szText = string.Empty;
		int iCount = 0;
		
		//1st line: primary version
		//2nd line: number of record
		//the other lines: resource and its version
		foreach ( KeyValuePair<string,int> pair in m_pkVersionDictionary )
		{
			szText = szText + pair.Key + "," + pair.Value.ToString () + "\n";
			iCount ++;
		}
		// The two counts are put in front after the loop. Primary version 3 with records a=1 and
		// b=4 gives "3\n2\na,1\nb,4\n", in the dictionary's enumeration order.
		szText = m_iPrimaryVersionNo + "\n" + iCount.ToString () + "\n" + szText;


		try 
		{
			using ( FileStream fileStream = new FileStream ( szFilePath, FileMode.Create ) )
			{
				// GetBytes writes no byte order mark, whatever the constructor's argument, so Load
				// reads the first line as a plain number.
				UTF8Encoding pkEncode = new UTF8Encoding ( true );
				byte[] arBytes = pkEncode.GetBytes ( szText );
				fileStream.Write ( arBytes, 0, arBytes.Length );
			}
		}
		catch ( System.Exception pkException )
		{
			Debug.Log ( pkException.Message );
		}
	}
	
	public bool Load ( string szFileName )
	{
		bool bOutVal = false;
		if ( string.Empty == szFileName )
		{
			return bOutVal;
		}
		
		m_pkVersionDictionary.Clear ();
		
		// create file path
		string szPath = Application.persistentDataPath;
		if ( string.Empty != m_szCustomPath )
		{
			szPath = m_szCustomPath;
		}
		
		string szFilePath = szPath + "/" + szFileName;
		
		int iBytesReaded = 0;
		byte[] arBytes = FileLoader.Read ( szFilePath, ref iBytesReaded );
		// FileLoader.Read reports zero on failure, on a short read and on an empty file. So only a
		// fully read, non-empty file counts as loaded; otherwise the table stays empty and the
		// primary version keeps its old value.
		if ( 0 != iBytesReaded )
		{
			LoadFromByteArray ( arBytes );
			bOutVal = true;
		}
		
		return bOutVal;	
	}
	
	
	public IEnumerator LoadFromURL ( string szURL )
	{
		m_pkVersionDictionary.Clear ();
		
		// The current time in sortable form is added as a query string, so the URL changes every
		// second and a cached response is less likely to be reused.
		szURL = szURL + "?" + System.DateTime.Now.ToString("s"); 

		WWW pkWWW = new WWW( szURL );
		yield return pkWWW;

		if ( Util.WWWError ( pkWWW ) )
		{
			Debug.Log ( "www error" + szURL ); 
			yield break;
		}
		LoadFromByteArray ( pkWWW.bytes );
		m_bLoadSucceed = true;
	}
	
	public bool IsLoadFromURLSucceeded ()
	{
		return m_bLoadSucceed;
	}
	

	public int GetCount ()
	{
		return m_pkVersionDictionary.Count;
	}

	public string GetFirstItem ( ref int iOutVersionNo )
	{
		string szOutVal = string.Empty;
		
		// A fresh enumerator is stored here for GetNextItem to advance; an empty string with
		// version 0 marks the end. Changing the table between calls makes the next MoveNext throw.
		m_pkEnumerator = m_pkVersionDictionary.GetEnumerator ();
		if ( false == m_pkEnumerator.MoveNext () )
		{
			iOutVersionNo = 0;
		}
		else
		{
			iOutVersionNo = m_pkEnumerator.Current.Value;
			szOutVal = m_pkEnumerator.Current.Key;
		}
		return szOutVal;
	}
	
	public string GetNextItem ( ref int iOutVersionNo )
	{
		string szOutVal = string.Empty;
		if ( false == m_pkEnumerator.MoveNext () )
		{
			iOutVersionNo = 0;
		}
		else
		{
			iOutVersionNo = m_pkEnumerator.Current.Value;
			szOutVal = m_pkEnumerator.Current.Key;
		}
		return szOutVal;
	}
	
	
	private void LoadFromByteArray ( byte[] arBytes )
	{
		UTF8Encoding pkEncode = new UTF8Encoding ();
		string szText = pkEncode.GetString ( arBytes );
		string[] arLines = szText.Split ( '\n' );
		
		
		if ( arLines.Length > 0 )
		{
			// the 1st line is primary version, the 2nd line is the number of line that we are going to read
			m_iPrimaryVersionNo = System.Convert.ToInt32 ( arLines[ 0 ], 10 );
			int iRecordNum = System.Convert.ToInt32 ( arLines [ 1 ], 10 );
			
			char[] sep = { ',' };
			for ( int i = 2; i <= iRecordNum + 1; i++ )
			{
				string[] arParserResult = arLines[ i ].Split ( sep );
				m_pkVersionDictionary.Add( arParserResult[ 0 ], System.Convert.ToInt32 ( arParserResult[ 1 ], 10 ) );
			}
		}
	}
	
	
   
	private int m_iPrimaryVersionNo = 0;

	private string m_szCustomPath = string.Empty;

	private Dictionary<string, int> m_pkVersionDictionary = new Dictionary<string, int>();
	private bool m_bLoadSucceed = false;
	
	private IEnumerator<KeyValuePair<string,int>> m_pkEnumerator;
}
