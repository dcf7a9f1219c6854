/*
 * Item that is first thrown upward at a random angle and speed, then curves down under half of
 * Physics.gravity. Awake caches the mesh half-width and the camera view rect. ResetData picks a
 * new launch vector on each reuse. UpdatePosition applies gravity, moves through the base class,
 * then clamps the item once at the left or right view edge and turns it straight down.
 */
using UnityEngine;
using System;


public class ItemDropDown : Item
{ 
    /// <summary>
    /// Half of the scene gravity; with Unity's default gravity this is about (0, -4.9, 0).
    /// </summary>
    private static Vector3 DROPDOWN_GRAVITY = Physics.gravity * 0.5f;

    protected Renderer    m_meshRenderer;

    protected float       m_fHalfBoundX;
    protected Rect        m_cameraViewRect;

    protected bool        m_bMovedToEdge;      // 좌우 경계에 도달 여부


    protected override void Awake()
    {
        base.Awake();

        // 아이템 중심에서 메쉬까지 오프셋이 있으므로 bounds 계산은 메쉬 정보를 가지고 해야 한다.
        Transform meshHolder = m_transform.Find("MeshHolder");          
        if (meshHolder != null)
        {
            m_meshRenderer = meshHolder.GetComponent<Renderer>();
            if (m_meshRenderer != null)
            {
                Bounds bounds = m_meshRenderer.bounds;
                // Half-width of the mesh in world units, used to keep the mesh edge inside the
                // view.
                m_fHalfBoundX = bounds.extents.x;
            }
        }

        m_cameraViewRect = GameManager.GetInstance().GetCameraViewRect();

    }


    protected override void ResetData()
    {
        base.ResetData();

        // -25 ~ 25도 범위에서 살짝 좌우로 휘어진다.
        float af = (UnityEngine.Random.value - 0.5f) * 50f * Mathf.Deg2Rad;
        Vector3 vDir = Vector3.up;
        float cos = Mathf.Cos(af);
        float sin = Mathf.Sin(af);
        float x = vDir.x;
        // Rotates the up vector by af: for 12.5 degrees it becomes about (-0.22, 0.98), tilting
        // left.
        vDir.x = x * cos - vDir.y * sin;
        vDir.y = x * sin + vDir.y * cos;
        // Length from 2 to 4: an angle roll of 0.5 gives 0 degrees, and a speed roll of 0.5 then
        // gives (0, 3, 0).
        m_vMoveDir = vDir * (2.0f + UnityEngine.Random.value * 2.0f);

        m_bMovedToEdge = false;
    }


    protected override void UpdatePosition()
    {
        // Gravity is added only while y is above gravity's y, so the downward velocity stops
        // growing at that value.
        if (m_vMoveDir.y > DROPDOWN_GRAVITY.y)
        {
            m_vMoveDir = m_vMoveDir + DROPDOWN_GRAVITY * Time.deltaTime;
        }

        base.UpdatePosition();


        // 좌우 카메라 경계에 도달하였을 때 꺾이도록 처리
        if (!m_bMovedToEdge)
        {
            Vector3 pos = m_transform.position;

            if (pos.x + m_fHalfBoundX > m_cameraViewRect.xMax)
            {
                pos.x = m_cameraViewRect.xMax - m_fHalfBoundX;
                m_transform.position = pos;
                // Keeps the current speed but drops the sideways motion; the flag limits this to
                // once per reuse.
                m_vMoveDir = Vector3.down * m_vMoveDir.magnitude;
                m_bMovedToEdge = true;
            }
            else if (pos.x - m_fHalfBoundX < m_cameraViewRect.xMin)
            {
                pos.x = m_cameraViewRect.xMin + m_fHalfBoundX;
                m_transform.position = pos;
                m_vMoveDir = Vector3.down * m_vMoveDir.magnitude;
                m_bMovedToEdge = true;
            }
        }

    }

}
