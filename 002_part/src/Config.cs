using UnityEngine;

public class Config {
	/// <summary>
	/// Returns a fixed base URL; no path ending in a slash is added.
	/// </summary>
	public static string GetDownloadServerURL ()
	{
		return "http://download.patch-server.example:15890";
	}
}
