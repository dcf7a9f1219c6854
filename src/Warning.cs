/*
 * Shows a blinking warning whose blinks speed up, then replaces itself with a pooled asteroid
 * dropped from above the view at the warning's x. Awake snaps child parts named Up and Down to the
 * top and bottom of the camera view. OnEnable resets the blink state and starts DoBlink. While
 * SetTracePlayer is on, Update slides the warning sideways toward the player until the blink clock
 * passes 3.6.
 */
using UnityEngine;
using System.Collections;

public class Warning : MonoBehaviour
{
    
    float               m_fBlinkRate;
    float               m_fBlinkTime;
    Renderer[]          m_renderers;
    Transform           m_transform;
    bool                m_bTracePlayer;

    void                Awake()
    {
        m_transform = transform;
        m_renderers = gameObject.GetComponentsInChildren<Renderer>();

        Rect rectCameraView = GameManager.GetInstance().GetCameraViewRect();

        for( int i = 0; i < m_renderers.Length; i++ )
        {
            Transform tFather = m_renderers[i].transform.parent;

            // Only the renderer's parent is moved, and only its y, so the Up and Down parts keep
            // their x.
            if( tFather.name == "Up" )
            {
                Vector3 vPos = tFather.position;
                vPos.y = rectCameraView.yMax;
                tFather.position = vPos;
            }
            else if (m_renderers[i].transform.parent.name == "Down")
            {
                Vector3 vPos = tFather.position;
                vPos.y = rectCameraView.yMin;
                tFather.position = vPos;
            }
        }
    }

    public void OnEnable()
    {
        // Reset on every enable so a pooled warning starts its sequence fresh. OnEnable also turns
        // tracing off, so SetTracePlayer must be called after enabling.
        m_fBlinkTime = 0.0f;
        m_fBlinkRate = 0.3f;
        StartCoroutine(DoBlink());

        m_bTracePlayer = false;

        if( m_renderers != null )
        {
            for( int i = 0; i < m_renderers.Length; i++ )
            {
                m_renderers[i].enabled = true;
            }
        }
    }

    void Update()
    {
        if( m_bTracePlayer && m_fBlinkTime <= 3.6f )
        {
            Vector3 vPlayerPos = GameManager.GetInstance().GetPlayerPosition();
            Vector3 vCurPos = m_transform.position;

            if (vPlayerPos.x > vCurPos.x )
            {
                // Moves 1.5 units per second toward the player's x, and does not move when the two
                // match.
                vCurPos.x += 1.5f * Time.deltaTime;
            }
            else if( vPlayerPos.x < vCurPos.x  )
            {
                vCurPos.x -= 1.5f * Time.deltaTime;
            }

            m_transform.position = vCurPos;
        }
    }

    IEnumerator DoBlink()
    {
        while( true )
        {
            // The clock adds the planned wait rather than measured time: 0.3, then 0.585 after a
            // 0.285 s wait, and so on until it reaches 4.0.
            m_fBlinkTime += m_fBlinkRate;
            if (m_fBlinkTime >= 4.0f)
            {
                break;
            }

            for (int i = 0; i < m_renderers.Length; i++)
            {
                m_renderers[i].enabled = !m_renderers[i].enabled;
            }

            // The wait shrinks by 0.015 per toggle until it reaches 0.05 or less, after which it
            // is set to 0.05.
            if( m_fBlinkRate <= 0.05f )
            {
                m_fBlinkRate = 0.05f;
            }
            else
            {
                m_fBlinkRate -= 0.015f;
            }

            yield return new WaitForSeconds(m_fBlinkRate);
        }

        ObjectPoolManager.DestroyPooled(gameObject);

        GameObject asteroidrefab = Resources.Load("Others/Asteroid") as GameObject;
        if (asteroidrefab != null)
        {
            Vector3 vPos;
            vPos.x = m_transform.position.x;
            // The asteroid starts at the top of the larger view rect, with z at 0.
            vPos.y = GameManager.GetInstance().GetCamerViewBiggerRect().yMax;
            vPos.z = 0.0f;

            ObjectPoolManager.CreatePooled(asteroidrefab, vPos, Quaternion.identity);
        }
    }

    public void         SetTracePlayer(bool bTrace)
    {
        m_bTracePlayer = bTrace;
    }
}
