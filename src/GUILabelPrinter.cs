/*
 * Prints queued text into the label one character at a time, like a typewriter. addText and
 * addLineText append to m_zAddStr, and each draw call adds the next character once m_fPrintSpeed
 * seconds have passed since the previous one. When the number of lines goes over LineSize, the
 * oldest line is dropped.
 */
using UnityEngine;

public class GUILabelPrinter : GUILabel
{
    private int m_iTotalSize = 0;
    private int m_iAddSize = 0;
    private float m_fNextTime = 0;
    private int m_iLineSize = 1;
    private int m_iNowLineSize = 1;
    private string m_zAddStr = string.Empty;
    private float m_fPrintSpeed = 0.2f;

    public GUILabelPrinter(GUIData data, eGUIType eType = eGUIType.NUM)
        : base(data, eType)
    {

    }

    public override void draw()
    {
        base.draw();

        // m_iAddSize counts the characters printed so far; when it equals the queued total, there
        // is nothing left to print.
        if (m_iTotalSize == m_iAddSize)
        {
            return;
        }

        if (Time.time > m_fNextTime)
        {
            m_fNextTime = Time.time + m_fPrintSpeed;
            char c = m_zAddStr[m_iAddSize];
            Text += c;
            if (c == '\n')
            {
                m_iNowLineSize++;
                if (m_iNowLineSize > m_iLineSize)
                {
                    // The first line is dropped. For example, with LineSize 2 and the text
                    // "a\nb\n", the split gives ["a","b",""] and the text is rebuilt as "b\n".
                    string[] sz = Text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
                    Text = sz[1];
                    for (int i = 2; i < m_iNowLineSize; i++)
                    {
                        Text += "\n" + sz[i];
                    }
                    m_iNowLineSize = m_iLineSize;
                }
            }
            m_iAddSize++;
        }
    }

    public int LineSize
    {
        set { m_iLineSize = value; }
        get { return m_iLineSize; }
    }

    public void addText(string zTmp, float fSpeed = 0.2f)
    {
        m_zAddStr += zTmp;
        m_iTotalSize += zTmp.Length;
        // The speed applies to the whole queue, including any characters queued earlier that have
        // not printed yet.
        m_fPrintSpeed = fSpeed;
    }

    public void addLineText(string zTmp, float fSpeed = 0.2f)
    {
        m_zAddStr += "\n" + zTmp;
        // The leading newline is counted so that the total stays equal to the length of m_zAddStr.
        m_iTotalSize += zTmp.Length + 1;
        m_fPrintSpeed = fSpeed;
    }
}
