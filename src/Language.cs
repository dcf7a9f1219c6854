/*
 * Loads a tab-separated text table of UI strings for one language into a static dictionary, then
 * looks strings up by integer id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class Language : MonoBehaviour 
{
	/// <summary>
	/// Static, so entries from every load and every instance are shared and add up over time;
	/// nothing here clears it.
	/// </summary>
	private static Dictionary<int, string> m_dWords = new Dictionary<int, string>();
	
	/// <summary>
	/// 載入文字
	/// </summary>
	/// <returns>
	/// The load.
	/// </returns>
	public IEnumerator load(eLanguageType eType)
	{
		// Runs as a coroutine: it yields false while the download is running and true once it has
		// finished, including on an error or empty text, so callers can poll until they get true.
		string szWWWPath = WWWManager.getWWWLoadingPath( eResourceType.LANGUAGE, "UIText_"+eType.ToString(), eAssetType.TEXT );
		
		// 從 www 中段
		WWW www = new WWW(szWWWPath);
		Debug.Log("[Language] loading data path = " + szWWWPath);
		if (www == null)
		{
			Debug.LogWarning("[Language] null www");
			yield return true;
			yield break;
		}
		while(www.isDone == false)
		{
			yield return false;
		}
		
		if (www.error != null)
		{
			Debug.LogWarning("[Language] loading data " + eType + " error = " + www.error);
			yield return true;
			yield break;
		}
		
		// 取得文字
		string szContext = www.text;
		if (szContext == null || szContext.Length == 0)
		{
			Debug.Log("[Language] loaded text empty " + szContext);
			yield return true;
			yield break;
		}
		
		// 以換行符號斷行
		string[] szLines = szContext.Split('\n');
		
		foreach(string szLine in szLines)
		{
			// 以 tab　切割
			string[] szSplit = szLine.Split('\t');
			
			// 轉數值
			int   iParse = 0;
			// A line counts only if it has at least two tab-separated fields and a numeric first
			// field. For example, "12<tab>A\nB", where \n is the two characters backslash and n,
			// stores id 12 as A, a newline, then B. Any other line is skipped without a message.
			if (szSplit != null && szSplit.Length >= 2 && int.TryParse(szSplit[0], out iParse))
			{
				// 替換符號
				string szLined = szSplit[1].Replace("\\n", "\n");
				
				// 若已存在則顯示錯誤
				if (m_dWords.ContainsKey(iParse))
				{
					// A duplicate id keeps the first text and only logs the second one.
					Debug.LogError("[!!] text repeated: " + iParse + " " + szLined);
				}
				else
				{
					// 加入列表
					m_dWords.Add(iParse, szLined);
				}
			} // end parsing
			
		} // end lines
		
		yield return true;
	}
	
	
	
	/// <summary>
	/// Gets the string.根據文字編號找出文字內容
	/// </summary>
	public static string getString(int id)
	{
		// A negative id gives an empty string; an unknown id gives a visible error marker that
		// includes the id.
		if(id<0)
		{
			return string.Empty;
		}
		
		if (m_dWords.ContainsKey(id))
		{
			return m_dWords[id];
		}
		return "[!] getString error " + id;
	}
	
	public static string getString(int id, string zStr)
	{
		// Same lookup as above, but a negative id returns the fallback unchanged, and an unknown
		// id returns the fallback prefixed with [!].
		if(id<0)
		{
			return zStr;;
		}
		
		// 若有找到快取文字
		if (m_dWords.ContainsKey(id))
		{
			return m_dWords[id];
		}
		return "[!]" + zStr;
	}
	
}
