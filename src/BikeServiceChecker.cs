/*
 * Gatekeeper component run at start. If the bike service is present, it swaps itself for the Main
 * component at once. Otherwise OnGUI draws a centred dialog whose two buttons either open a
 * download page and quit, or carry on to Main without the service.
 */
using UnityEngine;
using System;

public class BikeServiceChecker : MonoBehaviour 
{
	/// <summary>
	/// Package id appended to the store link that SwitchToGooglePlay opens.
	/// </summary>
	public static string DORLATRO_LOBBY_PACKAGE = "dorlatros.game.lobbyv2plus";
	private GUIStyle		m_kBoxStyle = null;  
	/// <summary>
	/// Design resolution the GUI is laid out in; OnGUI scales it to the real screen size.
	/// </summary>
	private int				m_iDefaultWidth = 1200;
	private int				m_iDefaultHeight = 800;				
	private bool			m_bHasService = false;
	
	
	
	void Start()
	{
		m_bHasService = BikeSensorSystem2.CheckService();
		if( m_bHasService )
		{
			SwitchToMainScript();
			UnityEngine.Object.Destroy( this);
		}
	}
	
	public void OnGUI()
	{
		
		//for app resolution
		Vector3 scale;
		// Per-axis scale from design size to screen size; for example, a 1920×1080 screen gives
		// 1.6 by 1.35. The old GUI.matrix is saved and restored at the end, so other OnGUI code
		// keeps its own matrix.
		scale.x = (float)Screen.width/(float)m_iDefaultWidth;
		scale.y = (float)Screen.height/(float)m_iDefaultHeight;
		scale.z = 1.0f;
		
		Debug.Log( scale.x);
		
		Matrix4x4 svMatrix = GUI.matrix; 
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);  
		
		if( m_kBoxStyle == null )
		{
			InitGUIStyle();
		}
		if( ! m_bHasService )
		{
			int  iWidth =550, iHeight = 250;
			// Centres the 550×250 dialog in design space: (1200-550)/2 = 325 and (800-250)/2 =
			// 275.
			int iStartX =( m_iDefaultWidth- iWidth)/2;
			int iStartY =( m_iDefaultHeight- iHeight)/2;
			GUILayout.Window(0,  new Rect(iStartX,iStartY, iWidth, iHeight), DrawForm, "訊息視窗", m_kBoxStyle);	
		}
		//this has to be at the last line.
		GUI.matrix = svMatrix;  // restore matrix  
		
	}
	
	void DrawForm(int iNo)
	{
		GUILayout.BeginVertical();
		int iBtnWidth = 120, iBtnHeight=60;
		int iWidth =550, iHeight = 250;
		
		// Positions are in window space. The message label sits at y = (250-60)/2-30 = 65, and the
		// two buttons share y = 250-60-20 = 170, at x = 215-80 = 135 and x = 215+80 = 295.
		int iDistanceY = ( iHeight- iBtnHeight )/2 - 30;
		
		
		GUIStyle	kTxtStyle = GUI.skin.GetStyle("Label");
		kTxtStyle.alignment = TextAnchor.MiddleCenter;
		kTxtStyle.fontSize= 22;
		
		
		GUI.Label(new Rect(0,iDistanceY, iWidth, iBtnHeight), "需要安裝moLo Sport磁控版大廳App 才可用健身車進行遊戲", kTxtStyle);
		
		int iDistanceX = ( iWidth- iBtnWidth )/2-80;
		iDistanceY = iHeight-iBtnHeight - 20;
		
		GUIStyle  kStyle = GUI.skin.GetStyle("Button");
		kStyle.alignment = TextAnchor.MiddleCenter;
		kStyle.fontSize= 22;
		if( GUI.Button(new Rect(iDistanceX,iDistanceY, iBtnWidth, iBtnHeight), "安裝", kStyle) )
		{
			SwitchToOfficialWebsite();
		}
		
		iDistanceX = ( iWidth- iBtnWidth )/2+80;
		
		if( GUI.Button(new Rect(iDistanceX,iDistanceY, iBtnWidth, iBtnHeight), "忽略", kStyle) )
		{
			SwitchToMainScript();
		}
		
		GUILayout.EndVertical ();
		
	}
	
	
	private void InitGUIStyle()
	{
		//the Box Style for dialog
		m_kBoxStyle = new UnityEngine.GUIStyle(GUI.skin.window);
		m_kBoxStyle.fontSize= 22;
	}
	
	private Texture2D MakeBkgndTexture()
	{
		Color[] pixels = new Color[4];
		pixels[0] = Color.blue;
		pixels[1] = Color.blue;
		pixels[2] = Color.blue;
		pixels[3] = Color.blue;

		Texture2D tBackgroundImage = new Texture2D (2,2);
		tBackgroundImage.SetPixels(pixels);
		tBackgroundImage.Apply();
		return tBackgroundImage;
	}
	
	
	/// <summary>
	/// Adds Main to the same GameObject and removes this component, so the dialog stops drawing.
	/// </summary>
	void SwitchToMainScript( )
	{
		this.gameObject.AddComponent(typeof(Main) );
		UnityEngine.Object.Destroy( this);
	}
	
	void SwitchToGooglePlay( )
	{
		Application.OpenURL( "market://details?id=" + DORLATRO_LOBBY_PACKAGE);
		
		Application.Quit();
	}
	
	void SwitchToOfficialWebsite()
	{
		Application.OpenURL( "http://lobby.example/Download");
		
		Application.Quit();
	}
}
