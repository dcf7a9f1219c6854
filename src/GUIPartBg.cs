/*
 * Draws one background texture stretched over a rectangle sized to the screen at construction; the
 * texture loads asynchronously through GUIManager, is also published as GUIManager.BgTex, and draw
 * shows nothing until it arrives.
 */
using UnityEngine;

public class GUIPartBg
{
	private UnityEngine.Rect	m_rBg;
    private Texture2D m_tex = null;

    public GUIPartBg(GUIData kdata, eGUIType e_type = eGUIType.NUM)
    {
        m_rBg = new Rect(0, 0, Screen.width, Screen.height);
        GUIManager.GetTexture(eResourceType.GUI_TEXTURE, kdata.szImageName, setTex, 0, e_type);
    }

    public void setTex(Texture2D tex, int iIndex)
    {
        m_tex = tex;
        GUIManager.BgTex = tex;
    }

    public void draw()
    {
        if (null != m_tex)
            UnityEngine.GUI.DrawTexture(m_rBg, m_tex);
    }

    public void Destroy()
    {
        m_tex = null;
    }

    public Texture2D getTex()
    {
        return m_tex;
    }
    public Rect getRect()
    {
        return m_rBg;
    }
}
