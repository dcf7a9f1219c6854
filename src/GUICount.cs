/*
 * Draws a whole number as a row of digit images centred in m_rect, with an optional decimal-point
 * image and an optional blinking alpha. The constructor requests the images style+"0" to style+"9"
 * and style+"point" from GUIManager; these arrive later through SetIndexedTexture and
 * SetPointTexture. It also divides the rect width into iDigit equal slots. update must be called
 * every frame: it drives the blinking and rebuilds the digit array and digit rects when the value
 * changes. draw then paints each digit tinted with m_color.
 */
using UnityEngine;

public class GUICount : GUIUtilityBase
{
    private Texture2D[] m_textures;

    private Texture2D m_pointTexture;//小数点图片!
    private Rect[] m_digitRects;

    private Rect m_pointRect;
    private int[] m_iCurrentNums;

    private int m_iCount;

    private bool m_bFlick;

    private float m_fWidth = 20;

    private bool m_bIsShowFloat = false;//是否显示小数点，特殊数据专用

    private Color m_color = Color.white;

    public GUICount(GUIData data, int iDigit)
    {
        string szStyle = data.szStyleName;

        if (szStyle != null
            && szStyle.Length > 0)
        {
            m_textures = new Texture2D[10];

            for (int i = 0; i < 10; i++)
            {
                // Each load passes i as the slot, so m_textures[d] ends up holding the image for
                // digit d. Slots stay null until their image arrives, and draw skips null slots.
                GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szStyle + i, SetIndexedTexture, i, eGUIType.NUM);
            }

            GUIManager.GetTexture(eResourceType.GUI_TEXTURE, szStyle + "point", SetPointTexture, 0, eGUIType.NUM);//加载小数点图片!

            m_rect = data.rect;

            m_digitRects = new Rect[iDigit];
            // For example, a rect 100 wide with iDigit 4 gives slots 25 wide.
            m_fWidth = m_rect.width / iDigit;

            // m_iCount is still its default 0 here, so the counter starts as a single "0" digit.
            if (0 <= m_iCount)
            {
                m_iCurrentNums = new int[1];
                m_iCurrentNums[0] = 0;

                // A single digit is centred: with width 100 and a slot width of 25, its x is
                // m_rect.x + 37.5.
                m_digitRects[0] = new Rect(m_rect.x + (m_rect.width - m_fWidth) * 0.5f, m_rect.y, m_fWidth, m_rect.height);
            }
            else
            {
                string szCount = m_iCount.ToString();

                m_iCurrentNums = new int[szCount.Length];

                int iCurrentNum = 0;

                Rect rect = new Rect(m_rect.x + (m_rect.width - m_fWidth * szCount.Length) * 0.5f, m_rect.y, m_fWidth, m_rect.height);
                for (int i = 0; i < szCount.Length; i++)
                {
                    if (int.TryParse(szCount[i].ToString(), out iCurrentNum))
                    {
                        m_iCurrentNums[i] = iCurrentNum;
                    }
                    else
                    {
                        m_iCurrentNums[i] = 0;
                    }
                    m_digitRects[i] = rect;
                    rect.x += m_fWidth;
                }

                m_pointRect = new Rect(0.5f * (m_digitRects[m_digitRects.Length - 1].x + m_digitRects[m_digitRects.Length - 2].x),
                                       0.5f * (m_digitRects[m_digitRects.Length - 1].y + m_digitRects[m_digitRects.Length - 2].y),
                                       m_fWidth,
                                       m_rect.height);
            }
        }
        else
        {
            Debug.LogWarning("[GUICount] szStyle error " + szStyle);
        }
    }

    public void SetIndexedTexture(Texture2D tex, int iIndex)
    {
        m_textures[iIndex] = tex;
    }

    public void SetPointTexture(Texture2D tex, int iIndex)
    {
        m_pointTexture = tex;
    }

    public int Count
    {
        get { return m_iCount; }
    }

    /// <summary>
    /// When flicking is on, alpha follows PingPong(Time.time, 0.5) + 0.5, so it swings between 0.5
    /// and 1.0 over each second.
    /// </summary>
    public void update(int iCurrent)
    {
        if (m_digitRects == null)
        {
            return;
        }

        if (m_bFlick)
        {
            m_color.a = Mathf.PingPong(Time.time, 0.5f) + 0.5f;
        }

        // The digits and their rects are rebuilt only when the value changes, not every frame.
        if (m_iCount != iCurrent)
        {
            m_iCount = iCurrent;

            // Zero and negative values are both shown as a single centred "0".
            if (0 >= m_iCount)
            {
                m_iCurrentNums = new int[1];
                m_iCurrentNums[0] = 0;
                m_digitRects[0] = new Rect(m_rect.x + (m_rect.width - m_fWidth) * 0.5f, m_rect.y, m_fWidth, m_rect.height);
            }
            else
            {
                string szCount = m_iCount.ToString();
                // In decimal mode, values under 10 get a leading zero so there are two digits for
                // the point to sit between. For example, 5 becomes "05".
                if (m_bIsShowFloat && m_iCount < 10) {
                     szCount = "0" + szCount;
                }
                m_iCurrentNums = new int[szCount.Length];

                int iCurrentNum = 0;
                // Only as many digits as there are slots get rects. draw ignores any digits beyond
                // the slot count, while the centring still uses the full digit count.
                int iDigitLen = Mathf.Min(szCount.Length, m_digitRects.Length);
                Rect rect = new Rect(m_rect.x + (m_rect.width - m_fWidth * szCount.Length) * 0.5f, m_rect.y, m_fWidth, m_rect.height);

                for (int i = 0; i < iDigitLen; i++)
                {
                    if (int.TryParse(szCount[i].ToString(), out iCurrentNum))
                    {
                        m_iCurrentNums[i] = iCurrentNum;
                    }
                    else
                    {
                        m_iCurrentNums[i] = 0;
                    }
                    m_digitRects[i] = rect;
                    rect.x += m_fWidth;
                }

                // The point is placed halfway between the last two digits. For "05" in a rect 100
                // wide at x 0 with 25-wide slots, the digits are at 25 and 50 and the point is at
                // 37.5.
                if (iDigitLen >= 2)
                {
                    m_pointRect = new Rect(0.5f * (m_digitRects[iDigitLen - 1].x + m_digitRects[iDigitLen - 2].x),
                                       0.5f * (m_digitRects[iDigitLen - 1].y + m_digitRects[iDigitLen - 2].y),
                                       m_fWidth,
                                       m_rect.height);
                }
                else
                {
                    m_pointRect = new Rect(0, 0, 0, 0);
                }
            }
        }
    }

    public void showFloat(bool bSwitch) {
        m_bIsShowFloat = bSwitch;
    }

    public Color Color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public void draw()
    {
        int iCurrentNum = 0;
        if (m_textures != null && m_iCurrentNums != null && m_digitRects != null)
        {
            for (int i = 0; i < m_iCurrentNums.Length; i++)
            {
                if (i < m_digitRects.Length)
                {
                    iCurrentNum = m_iCurrentNums[i];

                    // The tint is applied only while each digit is drawn, and then GUI.color is
                    // restored so other controls are not affected.
                    Color c = GUI.color;
                    GUI.color = m_color;
                    if (m_bIsShowFloat || (iCurrentNum >= 0 && iCurrentNum < m_textures.Length))
                    {
                        if (null != m_textures[iCurrentNum])
                        {
                            GUI.DrawTexture(m_digitRects[i], m_textures[iCurrentNum]);
                        }
                    }
                    GUI.color = c;
                }
            }
        }

        if (m_bIsShowFloat && null != m_pointTexture)//显示小数点!
        {
            GUI.DrawTexture(m_pointRect, m_pointTexture);
        }
    }

    /// <summary>
    /// Setting the flag in either direction resets alpha to 1, so turning blinking off leaves the
    /// digits fully opaque.
    /// </summary>
    public bool BFlick
    {
        get { return m_bFlick; }
        set
        {
            m_bFlick = value;
            m_color.a = 1;
        }
    }
}
