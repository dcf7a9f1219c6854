// Stand-in for the outside system-font text plug-in: it keeps the text and measures it, and its
// texture is a blank Texture2D that carries the text as its name, so a screen's text can be read.
using System.Collections.Generic;
using UnityEngine;

public class SysFontTexture_GUI
{
    private static readonly List<SysFontTexture_GUI> s_live = new List<SysFontTexture_GUI>();

    private readonly string m_text;
    private readonly int m_fontSize;
    private readonly int m_maxWidth;
    private readonly int m_maxHeight;
    private readonly bool m_wordWrap;
    private readonly float m_spaceX;
    private Texture2D m_texture;

    public SysFontTexture_GUI(int fontSize, string text, string fontName, Color color, int maxWidthPixels, int maxHeightPixels)
        : this(fontSize, text, fontName, color, maxWidthPixels, maxHeightPixels, false, 0f)
    {
    }

    public SysFontTexture_GUI(int fontSize, string text, string fontName, Color color, int maxWidthPixels, int maxHeightPixels, bool wordWrap, float spaceX)
    {
        m_text = text ?? string.Empty;
        m_fontSize = fontSize;
        m_maxWidth = maxWidthPixels;
        m_maxHeight = maxHeightPixels;
        m_wordWrap = wordWrap;
        m_spaceX = spaceX;
        Build();
        s_live.Add(this);
    }

    // Lays the text out: wide (CJK) characters take the font size, others six tenths of it; a
    // line breaks at a newline, or where it would pass the width when wrapping is on.
    private void Build()
    {
        int lines = 1;
        float lineWidth = 0f, widest = 0f;
        foreach (char c in m_text)
        {
            if (c == '\n')
            {
                lines++;
                lineWidth = 0f;
                continue;
            }
            float w = (c > 0x2E80 ? m_fontSize : m_fontSize * 0.6f) + m_spaceX;
            if (m_wordWrap && m_maxWidth > 0 && lineWidth + w > m_maxWidth && lineWidth > 0f)
            {
                lines++;
                lineWidth = 0f;
            }
            lineWidth += w;
            if (lineWidth > widest)
                widest = lineWidth;
        }
        TextWidthPixels = m_maxWidth > 0 ? Mathf.Min((int)widest, m_maxWidth) : (int)widest;
        TextHeightPixels = (int)(lines * m_fontSize * 1.2f);
        if (m_maxHeight > 0)
            TextHeightPixels = Mathf.Min(TextHeightPixels, m_maxHeight);
        m_texture = new Texture2D(TextWidthPixels, TextHeightPixels);
        m_texture.name = m_text;
    }

    public Texture2D Texture
    {
        get { return m_texture; }
    }

    public int TextWidthPixels { get; private set; }
    public int TextHeightPixels { get; private set; }

    public int WidthPixels
    {
        get { return TextWidthPixels; }
    }

    public int HeightPixels
    {
        get { return TextHeightPixels; }
    }

    public void Destroy()
    {
        s_live.Remove(this);
        if (m_texture != null)
            Object.Destroy(m_texture);
    }

    private static bool s_needUpdate;

    // Textures are lost while the player is paused; they are marked then and rebuilt on resume.
    public static void SetNeedUpdateTexture()
    {
        s_needUpdate = true;
    }

    public static void UpdateTextures()
    {
        if (!s_needUpdate)
            return;
        s_needUpdate = false;
        foreach (SysFontTexture_GUI t in s_live.ToArray())
            t.Build();
    }
}
