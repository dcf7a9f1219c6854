using UnityEngine;

public class Config {
	/// <summary>
	/// Returns the setting DOWNLOAD_SERVER_URL when it is set, else a fixed base URL; no path
	/// ending in a slash is added.
	/// </summary>
	public static string GetDownloadServerURL ()
	{
		string szURL = System.Environment.GetEnvironmentVariable ( "DOWNLOAD_SERVER_URL" );
		if ( !string.IsNullOrEmpty ( szURL ) )
		{
			return szURL;
		}
		return "http://download.patch-server.example:15890";
	}
}
