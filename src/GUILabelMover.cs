/*
 * Slides a wrapped GUIButton from a start rect to a target rect m_rTaLab. Each draw call draws the
 * button, then moves x, y, width and height toward the target at fixed rates per second, and
 * returns true once the button has arrived. The setMoveShow methods put the button at a start
 * point with the current target size and arm the motion toward the existing target. goMoveShow
 * sets both the start and target rects, including sizes. Setting Rect jumps straight to a rect and
 * stops any motion.
 */
using UnityEngine;
public class GUILabelMover : GUIUtilityBase
{
    public enum eLabMoveType
    {
        FromBottomC,
        FromBottomL,
        FromBottomR,
        FromTopC,
        FromTopL,
        FromTopR,
    }
    private GUIButton m_labMe = null;
    /// <summary>
    /// The rect the button comes to rest at. The Rect property reads and writes this value, not the
    /// button's current position.
    /// </summary>
    private Rect m_rTaLab;
    private bool m_bRunOver = false;
    private const float m_cMoveTime = 0.1f;
    private float m_fXUnit = 1;
    private float m_fYUnit = 1;
    private float m_fWUnit = 1;
    private float m_fHUnit = 1;

    public GUILabelMover(GUIData data, eGUIType eType = eGUIType.NUM)
    {
        m_labMe = new GUIButton(data, eType);
        m_rTaLab = m_labMe.Rect;
        m_bRunOver = true;
    }

    /// <summary>
    /// The handler is stored on this object and also passed to the wrapped button, which is the one
    /// that gets clicked.
    /// </summary>
    public override void setOnClick(OnClick onClick, eSoundID clickSoundID = eSoundID.NONE)
    {
        base.setOnClick(onClick, clickSoundID);
        m_labMe.setOnClick(onClick, clickSoundID);
    }

    /// <summary>
    /// Start points are taken from the current screen size. "Bottom" starts at y = Screen.height,
    /// at the bottom edge of the screen, and "Top" starts at y = 0.
    /// </summary>
    public void setMoveShow(eLabMoveType eMoveType, float cMoveTime = 1f)
    {
        float fScreenX = Screen.width;
        float fScreenY = Screen.height;
        switch (eMoveType)
        {
            case eLabMoveType.FromBottomC:
                {
                    setMoveShow((fScreenX + m_rTaLab.width) / 2, fScreenY, cMoveTime);
                }
                break;
            case eLabMoveType.FromBottomL:
                {
                    setMoveShow(0, fScreenY, cMoveTime);
                }
                break;
            case eLabMoveType.FromBottomR:
                {
                    setMoveShow(fScreenX - m_rTaLab.width, fScreenY, cMoveTime);
                }
                break;
            case eLabMoveType.FromTopC:
                {
                    setMoveShow((fScreenX + m_rTaLab.width) / 2, 0, cMoveTime);
                }
                break;
            case eLabMoveType.FromTopL:
                {
                    setMoveShow(0, 0, cMoveTime);
                }
                break;
            case eLabMoveType.FromTopR:
                {
                    setMoveShow(fScreenX - m_rTaLab.width, 0, cMoveTime);
                }
                break;
            default:
                {
                    setMoveShow(0, 0, cMoveTime);
                }
                break;
        }
    }

    /// <summary>
    /// Rates are (start - target) / cMoveTime per second. For example, with target x 100, start x
    /// 400 and a time of 1, the rate is 300, so each frame takes 300 × deltaTime off x until it
    /// stops at 100.
    /// </summary>
    public void setMoveShow(float x = 0, float y = 0, float cMoveTime = 1f)
    {
        // If the start already equals the target position, the motion is not armed and m_bRunOver
        // keeps its value.
        if(x == m_rTaLab.x
            && y == m_rTaLab.y)
        {
            return;
        }
        m_labMe.Rect = new Rect(x, y, m_rTaLab.width, m_rTaLab.height);
        m_fXUnit = (x - m_rTaLab.x) / cMoveTime;
        m_fYUnit = (y - m_rTaLab.y) / cMoveTime;

        // The size already matches the target, so these rates only need to be nonzero. chk_postion
        // returns the target value when from equals to.
        m_fWUnit = 1;
        m_fHUnit = 1;
        m_bRunOver = false;
    }

    public void goMoveShow(Rect rFrom, Rect rTarget, float cMoveTime = 1f)
    {
        m_labMe.Rect = rFrom;
        m_rTaLab = rTarget;
        m_fXUnit = (rFrom.x - m_rTaLab.x) / cMoveTime;
        m_fYUnit = (rFrom.y - m_rTaLab.y) / cMoveTime;
        m_fWUnit = (rFrom.width - m_rTaLab.width) / cMoveTime;
        m_fHUnit = (rFrom.height - m_rTaLab.height) / cMoveTime;
        m_bRunOver = false;
    }

    /// <summary>
    /// Moves a value one step toward the target (subtracting unit) and clamps it at the target, so
    /// it never overshoots. A negative unit means the value is rising toward the target.
    /// </summary>
    private float chk_postion(float from_x, float to_x, float unit)
    {
        if (0 > unit)
            return Mathf.Min(from_x - unit, to_x);
        else
            return Mathf.Max(from_x - unit, to_x);
    }

    public bool draw()
    {
        if (m_labMe != null)
        {
            m_labMe.draw();
        }


        if (m_bRunOver)
            return m_bRunOver;

        float fDeltaTime = Time.deltaTime;
        float fNextX = chk_postion(m_labMe.Rect.x, m_rTaLab.x, m_fXUnit * fDeltaTime);
        float fNextY = chk_postion(m_labMe.Rect.y, m_rTaLab.y, m_fYUnit * fDeltaTime);
        float fNextW = chk_postion(m_labMe.Rect.width,m_rTaLab.width, m_fWUnit * fDeltaTime);
        float fNextH = chk_postion(m_labMe.Rect.height, m_rTaLab.height, m_fHUnit * fDeltaTime);
        m_labMe.Rect = new Rect(fNextX, fNextY, fNextW, fNextH);

        // Exact equality is reached because the clamping lands each component exactly on the
        // target value.
        if (m_labMe.Rect == m_rTaLab)
            m_bRunOver = true;
        return m_bRunOver;
    }

    public override void Destroy()
    {
        if(m_labMe != null)
        {
            m_labMe.Destroy();
        }
    }

    public float getToX()
    {
        return m_rTaLab.x;
    }

    public float getToY()
    {
        return m_rTaLab.y;
    }

    public void setText(string szText)
    {
        if (m_labMe != null)
        {
            m_labMe.Text = szText;
        }
    }

    /// <summary>
    /// Setting Rect moves both the target and the button and ends any motion, so draw returns true
    /// at once.
    /// </summary>
    public override Rect Rect
    {
        set
        {
            m_rTaLab = value;
            m_labMe.Rect = value;
            m_bRunOver = true;
        }
        get
        {
            return m_rTaLab;
        }
    }
}
