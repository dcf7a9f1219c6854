/*
 * At startup, checks whether a newer build exists, then either hands off to the next startup step
 * or blocks with an update dialog. Start requests the server with the bundle ID and compares the
 * returned integer to GameBundleVersion.version. When no update is needed, it adds
 * BikeServiceChecker and removes itself. Otherwise the component stays, and OnGUI draws a window
 * whose button opens the lobby and quits the application.
 */
using UnityEngine;
using System.Collections;
using System;

public class VersionChecker : MonoBehaviour
{	
    public static string VERSION_CHECK_URL = "http://versioncheck.example:15890/letsgobikingv2/check_version.aspx?gameid=";
 
    public IEnumerator Start()
    {
		string szURL = VERSION_CHECK_URL + GameBundleVersion.BundleID;
		Debug.Log("CheckVersion URL:" + szURL);
		
        // Appending the current time in sortable format makes every request URL unique.
        szURL += "&" + DateTime.Now.ToString("s"); 
        var www = new WWW(szURL);
        yield return www;
		
		m_bNeedUpdate = false;
		// A failed request counts as no update needed, so startup goes on.
		if (Util.WWWError(www))
		{
			Debug.Log("WWW Error");
		}
		else
		{
			string szVer = www.text;
			int iNewVer = -1;
			Debug.Log("New Version:" + szVer);
			Debug.Log("Current Version:" + GameBundleVersion.version.ToString());
			
			// An update is needed only if the body parses as an integer greater than the build
			// number. "15" against 14 triggers it; "14" or "abc" does not.
			if (int.TryParse(szVer, out iNewVer) && (iNewVer > GameBundleVersion.version) && (iNewVer != -1))
			{
				Debug.Log("Need update");
				m_bNeedUpdate = true;
			}
		}
		
		if(!m_bNeedUpdate)
		{
			gameObject.AddComponent<BikeServiceChecker>();
			Destroy(this);
		}
    }
	
	static readonly int m_iDefaultWidth = 1200;
	static readonly int m_iDefaultHeight = 800;
	
	public void OnDestroy()
	{			
	}
	
	private GUIStyle m_kBoxStyle;
	
	private bool m_bNeedUpdate = false;
	
	public void OnGUI()
	{	
		// 轉成最小尺寸 1200x800
		Vector3 scale;
        // The GUI is laid out in 1200x800 units and scaled to the screen; at 1920x1080 the scale
        // is 1.6 by 1.35.
        scale.x = (float)Screen.width / m_iDefaultWidth;
        scale.y = (float)Screen.height / m_iDefaultHeight;
        scale.z = 1;
		
		Debug.Log(scale.x);
		Matrix4x4 svmat = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
		
		if(m_kBoxStyle == null)
		{
			InitGUIStyle();	
		}

		if(m_bNeedUpdate)
		{
			int iLeftMargin = 550;
			int iTopMargin = 250;
			// This centres the 550x250 window: x = (1200-550)/2 = 325 and y = (800-250)/2 = 275.
			int x = (m_iDefaultWidth - iLeftMargin) / 2;
			int y = (m_iDefaultHeight - iTopMargin) / 2;
			GUILayout.Window(0, new Rect(x, y, iLeftMargin, iTopMargin), DrawForm, "訊息視窗", m_kBoxStyle);
		}
		
		// Restoring the saved matrix leaves later GUI drawing unscaled.
		GUI.matrix = svmat;   
	}
	
	private void DrawForm(int iNo)
	{
		GUILayout.BeginVertical();

		int btnWidth = 120;
		int btnHeight = 60;
		int windowWidth = 550;
		int windowHeight= 250;
		
		// label
		int yMsg = (windowHeight - btnHeight) / 2 - 20;
		GUIStyle labelStyle = GUI.skin.GetStyle("Label");
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.fontSize = 22;
		GUI.Label(new Rect(0, yMsg, windowWidth, 60), "應用程式需要更新，將導引至大廳下載", labelStyle);
		
		int xBtn = (windowWidth - btnWidth)/2;
		int yBtn = windowHeight - btnHeight - 12;
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		buttonStyle.alignment = TextAnchor.MiddleCenter;
		buttonStyle.fontSize = 22;
		if(GUI.Button(new Rect(xBtn, yBtn, btnWidth, btnHeight), "確認", buttonStyle))
		{
			dorlaTroLoginAPI.StartLobby();
			Application.Quit();
		}
		
		GUILayout.EndVertical();
	}

	private void InitGUIStyle()
	{
		m_kBoxStyle = new GUIStyle(GUI.skin.window);
 		m_kBoxStyle.fontSize = 22;
	}
	
	private Texture2D MakeBkgndTexture()
    {
        Color[] pix = new Color[4];
        pix[0] = Color.blue;
		pix[1] = Color.blue;
		pix[2] = Color.blue;
		pix[3] = Color.blue;

        Texture2D bkgndTex = new Texture2D(2, 2);
        bkgndTex.SetPixels(pix);
        bkgndTex.Apply();
        return bkgndTex;
    }
}
