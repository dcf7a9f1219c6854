/*
 * Draws a clickable rectangle that can show a background image and a line of text. The text is
 * rendered into its own texture instead of through the GUI skin. Each constructor stores layout
 * and content and then calls repaint, which rebuilds the text texture and its material and lets
 * setRect place it inside the button by the anchor. draw runs on each GUI pass: it hit-tests an
 * invisible button only when a click handler is set, overlays the image and the text, and then
 * invokes the handler and the click sound. Text, Rect, SpaceX and setFontSize repaint again, so
 * change those rather than the fields; Destroy releases the text texture and the material.
 */
using System;

using UnityEngine;

public class GUIButton : GUIUtilityBase
{
    protected Texture m_texture;
    /// <summary>
    /// Rendered text, rebuilt on every repaint after the old one is destroyed. It is drawn at
    /// m_fontTextureRect, not at the button rectangle.
    /// </summary>
    private SysFontTexture_GUI m_fontTexture;
    /// <summary>
    /// Where the text texture is drawn, computed by setRect from the button rectangle, the anchor
    /// and the texture's text and full sizes.
    /// </summary>
    private Rect m_fontTextureRect;
    private TextAnchor m_textAnchor = TextAnchor.MiddleCenter;
    /// <summary>
    /// Tint applied through the text material, since the text texture itself is rendered in black.
    /// </summary>
    private Color m_color = Color.white;    
    private string m_szText = string.Empty;
    private float m_fSpaceX = 0f;
    private int m_iFontSize = 40;
    /// <summary>
    /// Created by the first repaint with non-empty text and reused after that; released in Destroy.
    /// </summary>
    private Material m_sysFontMaterial = null;

    public GUIButton(Rect rect, string text)
    {
        m_rect = rect;
        m_szText = text;        
        // Constructors that set only a texture still call repaint, but with empty text it creates
        // no text texture or material.
        repaint();
    }

    public GUIButton(Rect rect, Texture2D tex)
    {
        m_rect = rect;
        m_texture = tex;
        repaint();
    }

    public GUIButton(Rect rect, string text, TextAnchor anchor)
    {
        m_rect = rect;
        m_textAnchor = anchor;
        m_szText = text;
        repaint();
    }

    /// <summary>
    /// The text is drawn in the given color.
    /// </summary>
    public GUIButton(Rect rect, string text, Color color)
    {
        m_rect = rect;
        m_color = color;
        m_szText = text;        
        repaint();
    }

    public GUIButton(Rect rect, string text, string szStyleName, TextAnchor anchor)
    {
        m_rect = rect;
        m_textAnchor = anchor;
        m_szText = text;
        // The style lookup is skipped when no GUIManager instance exists, leaving m_style null so
        // draw falls back to GUI.Button's default skin.
        if (GUIManager.getInstance)
        {
            m_style = GUIManager.getInstance.getStyle(szStyleName);
        }
        repaint();
    }

    public GUIButton(int iControlName, Rect rect, string text)
    {
        m_iControlIndex = iControlName;
        m_rect = rect;
        m_szText = text;
        repaint();
    }

    public GUIButton(int iControlName, Rect rect, string text, TextAnchor anchor)
    {
        m_iControlIndex = iControlName;
        m_rect = rect;
        m_textAnchor = anchor;
        m_szText = text;
        repaint();
    }

    public GUIButton(GUIData data, eGUIType eType = eGUIType.NUM)
    {
        m_rect = data.rect;
        m_szText = Language.getString(data.iTextIndex);

        

        m_textAnchor = data.eTextAnchor;
        // Font size comes from the layout data here, while the other constructors keep the default
        // of 40.
        m_iFontSize = GUIManager.getFontSize(data.eSize);
        if (!GUIManager.getInstance)
        {
            Debug.LogWarning("[GUILabel] get guiManager null ");
        }
        else
        {
            if (null != data.szStyleName && 0 < data.szStyleName.Length)
            {
                m_style = GUIManager.getInstance.getStyle(data.szStyleName);
                if (null == m_style)
                {
                    Debug.LogWarning("[GUILabel] get style null " + data.szStyleName);
                }
            }
            if (null != data.szImageName && 0 < data.szImageName.Length)
            {
                // The image arrives through the SetIndexedTexture callback, possibly after this
                // constructor returns, so m_texture can stay null for the first frames.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, data.szImageName, SetIndexedTexture, 0, eType);
            }
        }
        repaint();
    }

    public override Rect Rect
    {
        get
        {
            return m_rect;
        }
        set
        {
            // Only a real change repaints, because repaint destroys and re-renders the text
            // texture.
            if (value != m_rect)
            {
                m_rect = value;
                repaint();
            }
        }
    }

    public void SetIndexedTexture(Texture2D tex, int iIndex)
    {
        m_texture = tex;
        // An image button with no style gets the "transparent" style so the clickable area is not
        // drawn with GUI.Button's default skin under the image. The index argument is not used.
        if (null == m_style && null != m_texture)
        {
            m_style = GUIManager.getInstance.getStyle("transparent");
        }
    }

    public void setFontSize( eFontSize eSize )
    {
        m_iFontSize = GUIManager.getFontSize(eSize);        
        repaint();
    }

    public Texture Texture
    {
        get
        {
            return m_texture;
        }
        set
        {
            // Unlike Text and Rect, setting the image needs no repaint because draw reads
            // m_texture directly on each pass.
            m_texture = value;
        }
    }

    public string Text
    {
        get
        {
            return m_szText;
        }
        set
        {
            if (m_szText != value)
            {
                m_szText = value;
                repaint();
            }
        }
    }  

    public float SpaceX
    {
        get
        {
            return m_fSpaceX;
        }
        set
        {
            if ( m_fSpaceX != value )
            {
                m_fSpaceX = value;
                repaint();
            }
        }
    }
    
    public virtual bool draw()
    {
        bool bRetClick = false;
        // Without a click handler no button control is created, so the control only draws its
        // image and text and never reports a click.
        if (null != m_onClick)
        {
            if (null != m_style)
            {
                GUI.SetNextControlName(m_iControlIndex.ToString());
                // The button has an empty label; its caption is the separately drawn text texture
                // layered on top.
                bRetClick = GUI.Button(m_rect, string.Empty, m_style);
            }
            else
            {
                GUI.SetNextControlName(m_iControlIndex.ToString());
                bRetClick = GUI.Button(m_rect, string.Empty);
            }
        }        
        if (m_texture)
        {
            GUI.DrawTexture(m_rect, m_texture);
        }

        if (null != m_fontTexture && null != m_fontTexture.Texture)
        {
            // repaint creates the material whenever the text is non-empty, so this untinted draw
            // is taken only when no material exists.
            if (m_sysFontMaterial == null)
            {
                GUI.DrawTexture(m_fontTextureRect, m_fontTexture.Texture);
            }
            else if (Event.current.type.Equals(EventType.Repaint))
            {
                Graphics.DrawTexture(m_fontTextureRect, m_fontTexture.Texture, m_sysFontMaterial);
            }
        }

        // The handler runs after drawing, and the sound plays only when a click sound ID is set.
        if (bRetClick)
        {            
            m_onClick(m_iControlIndex);
            if (eSoundID.NONE != m_clickSoundID)
            {
                Main.g_soundManager.PlayOneShot(m_clickSoundID, 1f);
            }
        }
        return false;
    }

    public void repaint()
    {
        if (0 < m_szText.Length)
        {            
            if (null != m_fontTexture)
            {
                m_fontTexture.Destroy();
            }
            // The text area is the button size minus 10 pixels each way, clamped at zero: a 200 by
            // 60 button gives a 190 by 50 area.
            m_fontTexture = new SysFontTexture_GUI(m_iFontSize, m_szText, GUIManager.g_szNormalFontName, Color.black,
                (int)Mathf.Max(0f, m_rect.width - 10f), (int)Mathf.Max(0f, m_rect.height - 10f), true, m_fSpaceX);
            setRect();
            if (m_sysFontMaterial == null)
            {
                Shader shader = Shader.Find("SysFont/Unlit Transparent");     
                m_sysFontMaterial = new Material(shader);
            }
            // Applied on every repaint, so a changed m_color takes effect at the next rebuild.
            m_sysFontMaterial.color = m_color;
        }
        else
        {
            if (null != m_fontTexture)
            {
                m_fontTexture.Destroy();
            }
        }
    }

    public bool containsPosition(Vector2 posi)
    {        
        return m_rect.Contains(posi);
    }

    private void setRect()
    {
        if (null != m_fontTexture)
        {
            // Inner margin capped at 5 pixels and shrinking to 0 when the text leaves little room.
            // Height 60 with text height 30 gives min(5, 20) = 5; height 38 gives max(0, -2) = 0.
            int iTextOffsetY = (int)Mathf.Min(5f, Mathf.Max(0f, m_rect.height - m_fontTexture.TextHeightPixels - 10f));
            int iTextOffsetX = (int)Mathf.Min(5f, Mathf.Max(0f, m_rect.width - m_fontTexture.TextWidthPixels - 10f));
            // The default keeps the left edge at the margin. The left anchors below change only y;
            // the center and right anchors also replace x.
            m_fontTextureRect = new Rect(m_rect.x + iTextOffsetX, m_rect.y - iTextOffsetY,
            m_fontTexture.WidthPixels, m_fontTexture.HeightPixels);

            // Each vertical formula puts the texture's bottom edge where a TextHeightPixels-tall
            // line should end, so the text is treated as filling the texture's lowest rows. For
            // UpperLeft that edge lands at rect.y + TextHeightPixels + margin.
            if (m_textAnchor == TextAnchor.UpperLeft)
            {
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iTextOffsetY;
            }
            else if (m_textAnchor == TextAnchor.UpperCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2f;
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iTextOffsetY;
            }
            else if (m_textAnchor == TextAnchor.UpperRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iTextOffsetX);
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iTextOffsetY;
            }
            else if (m_textAnchor == TextAnchor.MiddleLeft)
            {
                m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels) / 2f - m_fontTexture.HeightPixels;
            }
            else if (m_textAnchor == TextAnchor.MiddleCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2f;
                // Example: rect y 100, height 60, text height 30 and texture height 50 give 100 +
                // 45 - 50 = 95. The texture bottom is then at 145, the bottom of a centered
                // 30-pixel line.
                m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels) / 2f - m_fontTexture.HeightPixels;
            }
            else if (m_textAnchor == TextAnchor.MiddleRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iTextOffsetX);
                m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels) / 2f - m_fontTexture.HeightPixels;
            }
            else if (m_textAnchor == TextAnchor.LowerLeft)
            {
                // Bottom anchors put the texture bottom one margin above the button's bottom edge.
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iTextOffsetY;

            }
            else if (m_textAnchor == TextAnchor.LowerCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2f;
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iTextOffsetY;
            }
            else if (m_textAnchor == TextAnchor.LowerRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iTextOffsetX);
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iTextOffsetY;
            }
        }        
    }   

    public override void Destroy()
    {
        // Releases the text texture and the material this button created. The image is only
        // dropped, since it was handed in or loaded elsewhere.
        m_texture = null;
        if (null != m_fontTexture)
        {
            m_fontTexture.Destroy();
        }
        if (null != m_sysFontMaterial)
        {
            UnityEngine.Object.Destroy(m_sysFontMaterial);
        }
    }
}
