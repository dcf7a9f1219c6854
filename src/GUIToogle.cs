/*
 * Checkbox widget: a square toggle, as tall as its rect, sits at the left, and its label is
 * rendered with the system font into a texture filling the remaining width. repaint rebuilds that
 * layout and texture whenever the rect or text changes. draw reports a click through the onClick
 * callback but leaves the stored value alone, so the state changes only when IsChecked is set.
 * Destroy releases the image, text texture and material the widget holds.
 */
using UnityEngine;

public class GUIToogle : GUIUtilityBase
{
	private Texture m_texture = null;

	private SysFontTexture_GUI 	m_fontTexture 		= null;
	private Rect				m_fontTextureRect 	= new Rect(); 	

	// Create a unique texture # and material for the label_fontTexture.
	private Material 		m_sysFontMaterial 	= null;
	
	private Color m_color = Color.white;

	private string m_szText = string.Empty;
	private	Rect m_rToogleRect = new Rect();
	private	Rect m_rTextRect = new Rect();
	private	bool m_bValue;


	public GUIToogle(GUIData data, bool bIsToogle)
	{
		m_rect = data.rect;
		m_szText = Language.getString(data.iTextIndex);

		if (GUIManager.getInstance)
		{
			if(data.szStyleName != null && data.szStyleName.Length > 0)
			{
				// The style's normal text color also colors the rendered text.
				m_style = GUIManager.getInstance.getStyle(data.szStyleName);
				if(m_style != null)	//	if find one, set text color
				{
					m_color = m_style.normal.textColor;
				}
			}
		}
		
		m_bValue = bIsToogle;
		repaint();
	}
	public GUIToogle(Rect rect, bool bIsToogle, string text)
	{
		m_rect = rect;
		m_szText = text;
		m_bValue = bIsToogle;
		repaint();
	}
	public GUIToogle(Rect rect, bool bIsToogle, Texture2D tex)
	{
		m_rect = rect;
		m_texture = tex;
		m_bValue = bIsToogle;
		repaint();
	}

	public GUIToogle(Rect rect, bool bIsToogle, string text, string styleName)
	{
		m_rect = rect;
		m_szText = text;
		m_bValue = bIsToogle;

		if (GUIManager.getInstance)
		{
			m_style = GUIManager.getInstance.getStyle(styleName);
			if(m_style != null)	//	if find one, set text color
			{
				m_color = m_style.normal.textColor;
			}
		}
		repaint();
	}
	
	public GUIToogle(Rect rect, bool bIsToogle, Texture2D tex, string styleName)
	{
		m_rect = rect;
		m_texture = tex;
		m_bValue = bIsToogle;

		if (GUIManager.getInstance)
		{
			m_style = GUIManager.getInstance.getStyle(styleName);
			if(m_style != null)	//	if find one, set text color
			{
				m_color = m_style.normal.textColor;
			}
		}
		repaint();
	}

	public override Rect Rect
	{
		get{ return m_rect; }
		set
		{
			m_rect = value;
			repaint();
		}
	}

	public Texture Texture
	{
		// Unlike Text, setting the image does not call repaint.
		set{ m_texture = value; }
	}

	public string Text
	{
		set
		{
			m_szText = value;
			repaint();
		}
	}

	public bool IsChecked
	{
		get{ return m_bValue; }
		set{ m_bValue = value; }
	}

	public bool draw ()
	{

		// Toggle's result is compared with the stored value to detect a click.
		bool bValue = m_bValue;
		if(m_texture)
		{
			// An image toggle draws no text texture; without a style, a box outlines the whole
			// rect.
			if(m_style != null)
			{
				// Naming the control by its index matches ControlText, which GUIBase uses to focus
				// it.
				GUI.SetNextControlName (""+m_iControlIndex);
				bValue = GUI.Toggle(m_rToogleRect, m_bValue, m_texture, m_style);
			}
			else
			{
				GUI.SetNextControlName (""+m_iControlIndex);
				bValue = GUI.Toggle(m_rToogleRect, m_bValue, m_texture);
				GUI.Box(m_rect, string.Empty);
			}
		}
		else
		{

			if(m_style != null)
			{
				GUI.SetNextControlName (""+m_iControlIndex);
				bValue = GUI.Toggle(m_rToogleRect, m_bValue, string.Empty, m_style);
			}
			else
			{
				GUI.SetNextControlName (""+m_iControlIndex);
				bValue = GUI.Toggle(m_rToogleRect, m_bValue, string.Empty);
				GUI.Box(m_rect, string.Empty);
			}
			if(m_fontTexture != null && m_fontTexture.Texture)
			{
				// With a material, Graphics.DrawTexture is used only during Repaint events, as
				// Unity requires inside OnGUI.
				if (m_sysFontMaterial == null)
				{
					GUI.DrawTexture(m_fontTextureRect, m_fontTexture.Texture);
				}
				else if (Event.current.type.Equals(EventType.Repaint)) 
				{
					Graphics.DrawTexture(m_fontTextureRect, m_fontTexture.Texture, m_sysFontMaterial);
				}
			}
		}

		// The callback gets this control's index, and the returned value is still the stored state
		// from before the click.
		if (bValue != m_bValue) {
			if(m_onClick != null)
			{
				m_onClick(m_iControlIndex);
			}
		}
		return m_bValue;
	}

	public void repaint()
	{
		// Example: a 200×40 rect gives a 40×40 toggle and a text texture 160 wide and 40 high.
		m_rToogleRect = new Rect(m_rect.x, m_rect.y, m_rect.height, m_rect.height);
		// Text is rendered only when there is text and the rect's width exceeds its height; otherwise
		// an existing text texture is released.
		if(m_szText.Length > 0 && m_rect.width-m_rect.height > 0)
		{
			m_fontTexture = new SysFontTexture_GUI(
					GUIManager.getFontSize(eFontSize.NORMAL),
			                                      	m_szText, 
													GUIManager.g_szNormalFontName, 
													m_color, 
                                                    (int)(m_rect.width-m_rect.height), (int)m_rect.height, true, 0f);
            setRect();
			// The material is created once and reused; only its color is refreshed.
			if(null == m_sysFontMaterial)
			{
				Shader fontShader = Shader.Find("SysFont/Unlit Transparent");
				m_sysFontMaterial = new Material(fontShader);
			}
			m_sysFontMaterial.color = m_color;

		}
        else if (null != m_fontTexture)
        {
            m_fontTexture.Destroy();
        }
            

	}
	public bool containsPosition(Vector2 posi)
	{
		return m_rect.Contains(posi);
	}

	private void setRect()
	{
		m_fontTextureRect.width = m_fontTexture.WidthPixels;
		m_fontTextureRect.height = m_fontTexture.HeightPixels;
		// The text starts just right of the square toggle.
		m_fontTextureRect.x = m_rect.x + m_rect.height;
		m_fontTextureRect.y = m_rect.y;

		m_rToogleRect.x = m_rect.x;
		m_rToogleRect.y = m_rect.y;
		m_rToogleRect.width = m_rect.height;
		m_rToogleRect.height = m_rect.height;

		// Overrides the y set above to center the text height: a height of 40, texture height of
		// 40 and text height of 20 give y + 30 - 40, that is y - 10.
		m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels)/2 - m_fontTexture.HeightPixels;
	}


	public override void Destroy()
    {
		// The image is destroyed even when it was passed in from outside, so callers must not
		// share it.
		if( null != m_texture)
		{
			Object.Destroy(m_texture);
			m_texture = null;
		}
		if(null != m_fontTexture)
		{
			m_fontTexture.Destroy();
		}
		if(null != m_sysFontMaterial)
		{
			Object.Destroy(m_sysFontMaterial);
		}
	}
}
