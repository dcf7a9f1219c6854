/*
 * Shows a short string of digits and a few symbols as images in a row centered on screen, fading
 * it out over about five seconds. Awake requests one glyph texture for each character in m_cList
 * and disables the component. setData lays out the chosen glyphs scaled to the screen size and
 * enables the component. OnGUI draws them until fEndTime and then disables the component again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GUITextPic : MonoBehaviour
{
    char[] m_cList = new char[] { '$', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '~' };
    public List<Texture2D> m_textures;
    private Dictionary<char, int> textIndexes;
    private TextureLoader texLoader;

    public Rect[] m_rects;
    public List<Texture2D> m_currents;

    public float fEndTime = 0f;

    public void Awake()
    {
        textIndexes = new Dictionary<char,int>();
        m_textures = new List<Texture2D>();
        for (int i = 0; i < m_cList.Length; i++)
        {
            // Loads may finish in any order. setTexture records each glyph at its arrival
            // position, and a character whose texture never arrives stays unmapped.
            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, "num_1_" + m_cList[i], setTexture, i);
        }
        enabled = false;
    }

    public void setData(string szText)
    {
        if (null != szText && 0 < szText.Length)
        {
            // Characters without a glyph are logged and skipped.
            szText = szText.ToLower();
            if (null == m_currents)
            {
                m_currents = new List<Texture2D>();
            }
            else
            {
                m_currents.Clear();
            }
            float fWidthTex = 0f;            
            for (int i = 0; i < szText.Length; i++)
            {
                if (textIndexes.ContainsKey(szText[i]))
                {
                    int iIndex = textIndexes[szText[i]];
                    if (null != m_textures[iIndex])
                    {
                        m_currents.Add(m_textures[iIndex]);
                        fWidthTex += m_textures[iIndex].width;
                    }
                    else Debug.Log("tex null "+szText[i]+" "+iIndex);
                }
                else Debug.Log("textIndexes not contains "+szText[i]);
            }            
            if (0 < m_currents.Count)
            {
                // Sizes scale with the screen: on 1280 by 720 a 100 by 140 glyph becomes 80.64
                // wide and 72.576 tall. Every glyph takes the first glyph's height.
                float fHeight = Screen.height * 0.00072f * m_currents[0].height;
                float fTop = (Screen.height - fHeight) * 0.5f;
                // Centers the row: three 100-pixel glyphs use 300 × 0.00063 = 0.189 of the width,
                // so on a 1280-wide screen drawing starts at 1280 × 0.4055 = 519.04.
                float fPosiX = Screen.width * ((1f - fWidthTex * 0.00063f) * 0.5f);
                float fPointW = Screen.width * 0.00063f;
                float fWidth;
                m_rects = new Rect[m_currents.Count];                
                for (int i=0; i<m_currents.Count; i++)
                {
                    fWidth = m_currents[i].width * fPointW;                    
                    m_rects[i] = new Rect(fPosiX, fTop, fWidth, fHeight);
                    
                    fPosiX += fWidth;
                }
                fEndTime = Time.time + 5f;
                enabled = true;
            }
            else enabled = false;
        }
    }

    public void OnGUI()
    {
        if(Time.time<fEndTime)
        {
            if (null != m_currents)
            {
                if (null != m_rects)
                {
                    GUI.depth = 0;
                    Color col = GUI.color;
                    // Alpha is the remaining time divided by 4, so it stays at or above 1 for the
                    // first second and then falls linearly: 2 seconds left gives 0.5.
                    GUI.color = new Color(1f, 1f, 1f, (fEndTime - Time.time) / 4f);
                    for (int i = 0; i < m_currents.Count; i++)
                    {
                        GUI.DrawTexture(m_rects[i], m_currents[i]);
                    }
                    GUI.color = col;
                }
            }
        }
        else enabled = false;
    }

    public void OnDestroy()
    {
        enabled = false;
        fEndTime = 0f;
        if (null != m_textures)
        {
            m_textures.Clear();
        }
        if (null != m_currents)
        {
            m_currents.Clear();
        }
        if (null != textIndexes)
            textIndexes.Clear();

        Destroy(texLoader);
    }

    public void setTexture(Texture2D tex, int iIndex)
    {
        if (null != tex)
        {
            // The key is the character at the requested index; the value is the texture's position
            // in m_textures, which can differ from that index.
            textIndexes.Add(m_cList[iIndex], m_textures.Count);
            m_textures.Add(tex);
        }
    }

    public Texture2D getCharTex(char cChar)
    {
        // Returns null for a character whose glyph has not loaded.
        if (textIndexes.ContainsKey(cChar))
        {
            return m_textures[textIndexes[cChar]];
        }
        return null;
    }
}
