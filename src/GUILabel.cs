/*
 * A label that draws an optional style background, an optional image and text that has been
 * rendered into a texture through SysFontTexture_GUI. The constructors set the rect, text, font
 * size, anchor and colour and then call init. init builds the text texture and a material on the
 * "SysFont/Unlit Transparent" shader that carries m_color. setRect places the text texture inside
 * m_rect according to the anchor. Changing Text or SpaceX rebuilds the texture, while changing
 * Rect or TextAnchor only moves it.
 */
using UnityEngine;

public class GUILabel : GUIUtilityBase
{
    private Texture2D m_texture;
    private bool m_bFlick = false;

    private SysFontTexture_GUI m_fontTexture;
    private Rect m_fontTextureRect;
    private int m_iFontSize = 30;
    private string m_szText = string.Empty;
    private TextAnchor m_textAnchor = TextAnchor.MiddleCenter;
    private Color m_color = Color.white;
    private float m_fSpaceX = 0f;

    private Material m_sysFontMaterial;

    /// <summary>
    /// A negative text index gives an empty label. The style and image are requested only when a
    /// GUIManager instance exists, and the image arrives later through SetIndexedTexture.
    /// </summary>
    public GUILabel(GUIData data, eGUIType eType = eGUIType.NUM)
    {
        m_rect = data.rect;

        if (data.iTextIndex < 0)
        {
            m_szText = string.Empty;
        }
        else
        {
            m_szText = Language.getString(data.iTextIndex);
        }

        m_textAnchor = data.eTextAnchor;
        m_iFontSize = GUIManager.getFontSize(data.eSize);

        if (!GUIManager.getInstance)
        {
            Debug.LogWarning("[GUILabel] get guiManager null ");
        }
        else
        {
            if (data.szStyleName != null && data.szStyleName.Length > 0)
            {
                m_style = GUIManager.getInstance.getStyle(data.szStyleName);

                if (m_style == null)
                {
                    Debug.LogWarning("[GUILabel] get style null " + data.szStyleName);
                }
            }

            if (data.szImageName != null && data.szImageName.Length > 0)
            {
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, data.szImageName, SetIndexedTexture, 0, eType);
            }
        }

        init();
    }

    public GUILabel(Rect rect, string text)
    {
        m_rect = rect;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
        init();
    }

    public GUILabel(Rect rect, string text, GUIStyle style)
    {
        m_rect = rect;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
        m_style = style;
        init();
    }

    public GUILabel(Rect rect, string text, eFontSize eSize, TextAnchor anchor)
    {
        m_rect = rect;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eSize);
        m_textAnchor = anchor;
        init();
    }

    public GUILabel(Rect rect, string text, Color color)
    {
        m_color = color;

        m_rect = rect;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
        init();
    }

    public GUILabel(Rect rect, string text, Color color, eFontSize eSize)
    {
        m_color = color;

        m_rect = rect;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eSize);
        init();
    }

    public GUILabel(Rect rect, string text, TextAnchor anchor)
    {
        m_rect = rect;
        m_textAnchor = anchor;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
        init();
    }

    public GUILabel(Rect rect, string text, Color color, TextAnchor anchor)
    {
        m_color = color;

        m_rect = rect;
        m_textAnchor = anchor;
        m_szText = text;
        m_iFontSize = GUIManager.getFontSize(eFontSize.NORMAL);
        init();
    }

    public void SetIndexedTexture(Texture2D tex, int iIndex)
    {
        m_texture = tex;
    }

    public Texture2D Texture
    {
        get { return m_texture; }
        set { m_texture = value; }
    }

    /// <summary>
    /// The method is virtual so that GUILabelPrinter can add work every frame after the base
    /// drawing. Flicking swings alpha between 0.5 and 1.0 once a second.
    /// </summary>
    public virtual void draw()
    {
        if (m_bFlick)
        {
            m_color.a = Mathf.PingPong(Time.time, 0.5f) + 0.5f;
        }

        // GUI.color tints only the style background and the image. It is restored before the text,
        // which takes its colour from the material when there is one.
        Color oldColor = GUI.color;
        GUI.color = m_color;
        if (m_style != null)
        {
            GUI.Label(m_rect, string.Empty, m_style);

        }
        
        if (null != m_texture)
        {
            GUI.DrawTexture(m_rect, m_texture);
        }
        GUI.color = oldColor;

        if (m_fontTexture != null
            && m_fontTexture.Texture != null)
        {
            if (m_sysFontMaterial == null)
            {
                GUI.DrawTexture(m_fontTextureRect, m_fontTexture.Texture);
            }
            else
            {
                // Inside OnGUI, Graphics.DrawTexture has to be limited to Repaint events, because
                // OnGUI runs several events in each frame; GUI.DrawTexture handles this itself.
                if (Event.current.type.Equals(EventType.Repaint))
                {
                    Graphics.DrawTexture(m_fontTextureRect, m_fontTexture.Texture, m_sysFontMaterial);
                }
            }
        }
    }

    private void init()
    {
        // Empty or null text creates no texture.
        if (m_szText == null || m_szText.Length <= 0)
        {
            return;
        }

        // The texture is sized from m_rect, drawn in black, and uses m_fSpaceX as its spacing. Any
        // tint comes from the material.
        m_fontTexture = new SysFontTexture_GUI(m_iFontSize, m_szText, GUIManager.g_szNormalFontName, Color.black, (int)m_rect.width, (int)m_rect.height, true, m_fSpaceX);

        setRect();

        // 创建材质
        if (m_sysFontMaterial == null)
        {
            Shader s = Shader.Find("SysFont/Unlit Transparent");
            m_sysFontMaterial = new Material(s);
        }

        // 设置颜色
        m_sysFontMaterial.color = m_color;
    }

    private void setRect()
    {
        if (m_fontTexture != null)
        {
            // The inset is half of the space left over after the text and a 10-pixel margin,
            // capped at 10. For example, a height of 60 with text 30 high gives 0.5 × 20 = 10; a
            // height of 40 gives 0. A width of 200 with text 100 wide gives 45, which is capped to
            // 10.
            int iAddY = (int)Mathf.Min(10, 0.5f * Mathf.Max(0, m_rect.height - m_fontTexture.TextHeightPixels - 10));
            int iAddX = (int)Mathf.Min(10, 0.5f * Mathf.Max(0, m_rect.width - m_fontTexture.TextWidthPixels - 10));

            // Left anchors keep this x, m_rect.x + iAddX. The y formulas below treat the text as
            // the bottom TextHeightPixels rows of a texture HeightPixels tall.
            m_fontTextureRect = new Rect(m_rect.x + iAddX, m_rect.y - iAddY, m_fontTexture.WidthPixels, m_fontTexture.HeightPixels);

            if (m_textAnchor == TextAnchor.UpperLeft)
            {
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iAddY;
            }

            if (m_textAnchor == TextAnchor.UpperCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2;
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iAddY;
            }

            if (m_textAnchor == TextAnchor.UpperRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iAddX);
                m_fontTextureRect.y = m_rect.y + m_fontTexture.TextHeightPixels - m_fontTexture.HeightPixels + iAddY;
            }

            if (m_textAnchor == TextAnchor.MiddleLeft)
            {
                // Middle anchors put the text's bottom at the vertical centre plus half the text
                // height. For example, with y 0, height 60, text 20 and texture 64, y is 40 - 64 =
                // -24, so the text spans 20 to 40.
                m_fontTextureRect.y = m_rect.y + ((m_rect.height + m_fontTexture.TextHeightPixels)) / 2 - m_fontTexture.HeightPixels;
            }

            if (m_textAnchor == TextAnchor.MiddleCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2;
                m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels) / 2 - m_fontTexture.HeightPixels;
            }

            if (m_textAnchor == TextAnchor.MiddleRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iAddX);
                m_fontTextureRect.y = m_rect.y + (m_rect.height + m_fontTexture.TextHeightPixels) / 2 - m_fontTexture.HeightPixels;
            }

            if (m_textAnchor == TextAnchor.LowerLeft)
            {
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iAddY;
            }

            if (m_textAnchor == TextAnchor.LowerCenter)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels) / 2;
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iAddY;
            }

            if (m_textAnchor == TextAnchor.LowerRight)
            {
                m_fontTextureRect.x = m_rect.x + (m_rect.width - m_fontTexture.TextWidthPixels - iAddX);
                m_fontTextureRect.y = m_rect.y + m_rect.height - m_fontTexture.HeightPixels - iAddY;
            }
        }
    }

    /// <summary>
    /// A new texture is built only when the text actually changes. The old texture is destroyed
    /// first, and init then builds one for the new string.
    /// </summary>
    public string Text
    {
        get { return m_szText; }
        set
        {
            if (value != m_szText)
            {
                m_szText = value;
                if (m_fontTexture != null)
                {
                    m_fontTexture.Destroy();
                }
                init();
            }
        }
    }

    public override void Destroy()
    {
        if (m_fontTexture != null)
        {
            m_fontTexture.Destroy();
        }

        if (null != m_sysFontMaterial)
        {
            Object.Destroy(m_sysFontMaterial);
        }
    }

    /// <summary>
    /// Only the position is recomputed. The text texture keeps the size it was created with.
    /// </summary>
    public override Rect Rect
    {
        get { return m_rect; }
        set
        {
            if (m_rect != value)
            {
                m_rect = value;
                setRect();
            }
        }
    }

    /// <summary>
    /// Updating the material as well keeps the text tint in step with the background and image
    /// tint.
    /// </summary>
    public Color Color
    {
        get { return m_color; }
        set
        {
            m_color = value;

            if (m_sysFontMaterial != null)
            {
                m_sysFontMaterial.color = m_color;
            }
        }
    }

    public bool BFlick
    {
        get { return m_bFlick; }
        set
        {
            m_bFlick = value;
            m_color.a = 1;
        }
    }

    public TextAnchor TextAnchor
    {
        get { return m_textAnchor; }
        set
        {
            m_textAnchor = value;
            setRect();
        }
    }

    /// <summary>
    /// A change in spacing alters the rendered text, so the texture is rebuilt.
    /// </summary>
    public float SpaceX
    {
        get { return m_fSpaceX; }
        set
        {
            if(m_fSpaceX != value)
            {
                m_fSpaceX = value;
                if (m_fontTexture != null)
                {
                    m_fontTexture.Destroy();
                }
                init();
            }
        }
    }

}
