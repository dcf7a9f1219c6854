/*
 * Draws a full-screen loading screen with a background button, a spinner and an optional "Loading
 * ... N %" label. The spinner is a ring image with a highlight image stepped around it. Awake
 * loads the images and lays out every rectangle once from the screen size. Update moves the
 * highlight every 0.2 seconds, and OnGUI draws what the ShowRate and ShowTexLoading flags allow.
 */
using UnityEngine;

public class GUIEmptyLoading : GUIBase
{
	private const float m_cfNextUpdateLoadingTexInterval = 0.2f;
	private const string szLoading = "\n\n\n\n\n\nLoading ... {0} %";
	/// <summary>
	/// Eight 38x38 slots around the 170x171 ring, clockwise from top centre: index 0 is top, 2
	/// right, 4 bottom and 6 left.
	/// </summary>
	private Rect[] m_rRos;

	private GUIButton m_btnBg;
	private GUILabel m_lRate;
	private Texture2D m_texLoading;
	private Texture2D m_texRow;

	private Rect m_rLoadingTex;
	private int m_iCurrentLoadingIndex;
	private float m_fNextUpdateLoadingTexTime;
	private int m_iRate;
	private bool m_bShowRate;
	private bool m_bShowTexLoading = true;
	
	public GUIEmptyLoading() : base()
	{
	}

	public override void Awake ()
	{
		m_eType = eGUIType.EMPTY_LOADING;
		base.Awake ();
		
		m_texLoading = Resources.Load("Texture/loading_ro") as Texture2D;
		m_texRow = Resources.Load("Texture/loading_ro_w") as Texture2D;
		
		float yd = Screen.height;
		float xd = Screen.width;
		m_btnBg = new GUIButton(new Rect(0,0,xd,yd), string.Empty);
		LoadDefaultBGTexture();
			
		// Centres the ring horizontally and pushes it 200 pixels below centre, scaled to a
		// 768-pixel-tall reference; on 1024x768, x = 427 and y = 298.5 + 200 = 498.5.
		float y = (Screen.height - 171) * 0.5f + yd / 768f * 200f;
		float x = (Screen.width - 170f) * 0.5f;
		m_rLoadingTex = new Rect(x, y, 170f, 171f);
		m_rRos = new Rect[8];
		m_rRos[0] = new Rect(x + 66, y, 38, 38);
		m_rRos[1] = new Rect(x + 113, y + 20, 38, 38);
		m_rRos[2] = new Rect(x + 133, y + 67, 38, 38);
		m_rRos[3] = new Rect(x + 113, y + 115, 38, 38);
		m_rRos[4] = new Rect(x + 66, y + 134, 38, 38);
		m_rRos[5] = new Rect(x + 18, y + 115, 38, 38);
		m_rRos[6] = new Rect(x - 1, y + 67, 38, 38);
		m_rRos[7] = new Rect(x + 18, y + 20, 38, 38);
		
		m_lRate = new GUILabel(new Rect(0, yd/2, xd, 50), string.Empty, TextAnchor.MiddleCenter);
	}
	
	public void LoadDefaultBGTexture ()
	{
		if (m_btnBg != null)
			m_btnBg.Texture = Resources.Load("Texture/bkgnd") as Texture2D;
		m_bShowTexLoading = true;
	}
		
	public void setRateTex(Texture2D tex, int iIndex)
	{
		if(null != tex)
			m_lRate.Texture = tex;
	}

	public void setBgTex(Texture2D tex, int iIndex)
	{
		if (null != tex){
			m_btnBg.Texture = tex;
		}
	}
	
	void OnEnable()
	{
		if (null != Main.g_bikeInput)
			Main.g_bikeInput.enabledButtonInfo(false);
		// Each enable restarts progress at 0 and waits one interval before the first highlight
		// step.
		m_fNextUpdateLoadingTexTime = Time.time + m_cfNextUpdateLoadingTexInterval;
		m_iRate = 0;
	}

	void OnDisable() 
	{
		if (Main.g_bikeInput != null) {
			Main.g_bikeInput.resetBtnStyleEnum();
			Main.g_bikeInput.enabledButtonInfo(true);
		}
	}
	
	void Update() 
	{
		if(Time.time > m_fNextUpdateLoadingTexTime && m_rRos != null)
		{
			m_fNextUpdateLoadingTexTime = Time.time + m_cfNextUpdateLoadingTexInterval;
			// Wraps from slot 7 back to 0, so the highlight goes round once every 1.6 seconds.
			if(m_rRos.Length - 1 == m_iCurrentLoadingIndex)
			{
				m_iCurrentLoadingIndex = 0;
			}
			else
			{
				m_iCurrentLoadingIndex ++;
			}
		}	
	}
	
	private void OnGUI()
	{
		if (m_btnBg != null)
			m_btnBg.draw();

		if (m_bShowRate)
		{
			setRate(m_iRate);
			if (m_lRate != null)
				m_lRate.draw();
		}
		
		if (m_bShowTexLoading)
		{
			if(null != m_texLoading)
			{
				GUI.DrawTexture(m_rLoadingTex, m_texLoading);
			}
			
			if(null != m_texRow)
			{
				GUI.DrawTexture(m_rRos[m_iCurrentLoadingIndex], m_texRow);
			}
		}
	}
	
	public void setRate(int iRate)
	{
		// Only moves the value while it is below 100. An equal or higher argument is taken as is.
		// A lower one adds one on about half the calls: shown 40 and setRate(30) gives 41 on
		// roughly every second call. OnGUI passes the current value back, which takes the first
		// branch and changes nothing.
		if (100 > m_iRate)
		{
			if (m_iRate <= iRate)
        		m_iRate = iRate;
			else if (Random.Range(0, 2) == 1)
				m_iRate ++;
		}
		if (m_lRate != null)
			m_lRate.Text = string.Format(szLoading, m_iRate);
	}
	
	public int getRate()
	{
		return m_iRate;
	}

	public override void OnDestroy()
	{
		m_texLoading = null;
		m_texRow = null;
		if (m_btnBg != null)
			m_btnBg.Destroy();
		if (m_lRate != null)
			m_lRate.Destroy();
	}

	public bool ShowRate
	{
		get { return m_bShowRate; }
		set
		{
			// Requests a label texture through setRateTex only when none is set. The setRate(0)
			// that follows rewrites the text and, if the value is already above 0, may add one.
			m_bShowRate = value;
			if (m_bShowRate && m_lRate != null && m_lRate.Texture == null)
				GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "ui_char_create", new TextureLoader.SetIndexedTexture(setRateTex), 0, eGUIType.NUM);
			setRate(0);
		}
	}

	public bool ShowTexLoading
	{
		set { m_bShowTexLoading = value; }
	}
}
