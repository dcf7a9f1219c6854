using UnityEngine;

public class Util {
	
	//
	// return true if the result of www.LoadFromCacheOrDownload is Not Found
	//
	public static bool WWWError ( WWW www )
	{
		if ( null == www )
		{
			return true;	
		}
		
		if ( null != www.error )
		{
			return true;	
		}
		
		// Encoding.Default depends on the platform, but the ASCII search text matches in common
		// encodings.
		string szText = System.Text.Encoding.Default.GetString ( www.bytes ); 
		if ( szText.Contains ( "404 Not Found" ) )
		{
			return true;	
		}
		return false;
	}
	
	//
	// To extract the folder name in szPath
	// the path name without trailing '/' or '\'
	//
	public static string ExtractFolderName ( string szPath )
    {
        char[] seperators = {'/', '\\'};
		string[] arResults = szPath.Split ( seperators );
		// For "a/b/" the last part is empty, so "b" is returned; for "/" the result is the empty
		// string.
		if ( string.Empty != arResults[ arResults.Length - 1 ] )
		{
			return arResults[ arResults.Length - 1 ];	
		}
		else
		{
			if ( ( arResults.Length - 2 ) > 0 )
			{
				return arResults[ arResults.Length - 2 ];
			}
		}
		return string.Empty;
	}
	
	//
	// change the file extension of szPath with the szExtName
	//
	public static string ChangeFileExtName ( string szPath, string szExtName )
	{
		// Every dot counts, so "dir.v2/file" has its last part replaced to give "dir.ext", and a
		// path with no dot is returned unchanged.
		char[] sep = { '.' };
		string[] arResults = szPath.Split ( sep );
		
		int iCount = arResults.Length;
		if ( iCount < 2 )
		{
			return szPath;
		}
		
		string szResult = arResults[ 0 ];
		for ( int i = 1; i < ( iCount - 1 ); i ++ )
		{
			szResult = szResult + '.' + arResults[ i ];
		}
		
		szResult = szResult + '.' + szExtName;
		return szResult;
	}
}
