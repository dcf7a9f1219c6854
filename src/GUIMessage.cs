/*
 * Shows a short-lived message box near the lower right of the screen. showMsg sets a 3 s deadline
 * and enables the component; Update disables it after the deadline, and OnDisable destroys the
 * label.
 */
using UnityEngine;

public class GUIMessage : GUIBase
{
    GUILabel m_lMsg;
    UnityEngine.Rect m_rMsgBg;

	private float m_fShowTime = 3.0f;
	private float m_fFadeTime = 2.0f;
    private float m_fStartTime = -1f;
    private float m_fDestroyTime = -1f;
	
	public GUIMessage()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}

	/// <summary>
	/// Left empty, so no base Awake setup runs for this component.
	/// </summary>
	public override void Awake ()
    {
    }
		
    public void showMsg(string szMsg)
    {
        m_fStartTime    = Time.time;
		m_fDestroyTime  = m_fStartTime+m_fShowTime;

        m_rMsgBg = new Rect(0.8f * Screen.width, 0.49f * Screen.height, 0.21f * Screen.width, 0.23f * Screen.height);


        // The first call creates the label and requests its background texture, applied by
        // set_texM when it loads; later calls replace the text while hidden or append a line while
        // visible.
        if (m_lMsg == null)
        {
            m_lMsg = new GUILabel(m_rMsgBg, szMsg,UnityEngine.Color.white,eFontSize.SMALL);
             
            GUIManager.GetTexture (eResourceType.GUI_TEXTURE, "ui_char_create",new TextureLoader.SetIndexedTexture( set_texM), 0, eGUIType.NUM);  
        }
        else if (!enabled)
        {
            m_lMsg.Text = szMsg;
        }
        
        else
        {
            m_lMsg.Text += "\n" + szMsg; 
        }
        Debug.Log(szMsg);
		enabled = true;
    }
    void set_texM(UnityEngine.Texture2D tex, int iIdx)
    {
		if(m_lMsg != null)
			m_lMsg.Texture = tex;
    }

	// Update is called once per frame
	void Update ()
	{
        if (m_fDestroyTime <= 0f)
            enabled = false;
		else if(m_fDestroyTime < Time.time)
			enabled = false;	
	}
	
	void OnGUI()
	{
        if (m_lMsg != null)
        {
            UnityEngine.GUI.depth = 0;
			UnityEngine.Color kOldGUIcolor = UnityEngine.GUI.color;
			// Remaining time over 2 s: with 1 s left alpha is 0.5, and during the first second it
			// is above 1.
			float fAlpha = (m_fDestroyTime-Time.time)/m_fFadeTime;
			UnityEngine.GUI.color = new UnityEngine.Color (  0, 0, 0,fAlpha);
			
			UnityEngine.GUI.Box (m_rMsgBg, string.Empty);  
            m_lMsg.draw();

			UnityEngine.GUI.color = kOldGUIcolor;
        }
	}
	
	public void OnDisable()
	{
        destroyGUILabel(ref m_lMsg);
        
	}
}
