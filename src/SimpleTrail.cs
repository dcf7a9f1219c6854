/*
 * Draws a fading ribbon behind a moving object. While enabled through the Update property,
 * LateUpdate samples two points fixed in the object's local space. It stores a new sample whenever
 * the object has moved at least m_fMinDistance, and otherwise slides the newest sample onto the
 * current points. Samples older than m_fLifeTime are recycled into a spare list. The rest are
 * rebuilt each frame into a mesh owned by a separate world-space GameObject, which OnDestroy
 * removes along with the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleTrail : MonoBehaviour
{
    public Material m_material;    
    public float m_fMinDistance = 0.25f;
    public float m_fLifeTime = 0.5f;

    private Vector3 m_vPoint1LocalPos = Vector3.zero;
    /// <summary>
    /// The default edge points span one unit down from the object's origin; the setters below
    /// replace them.
    /// </summary>
    private Vector3 m_vPoint2LocalPos = Vector3.down;

    private GameObject          m_gameObject;
    private Mesh                m_mesh;
    private MeshRenderer        m_meshRenderer;

    private Transform           m_transform;

    List<PositionInfo>          m_posInfos = new List<PositionInfo>();
    /// <summary>
    /// Holds retired samples for reuse, so steady movement need not allocate new ones.
    /// </summary>
    List<PositionInfo>          m_unusedPosInfos = new List<PositionInfo>();

    Vector3                     m_vLastPosition;
    /// <summary>
    /// Squared so the move check can compare sqrMagnitude without a square root; e.g. 0.25 gives
    /// 0.0625.
    /// </summary>
    float                       m_fMinDistanceSQ;

    bool                        m_bUpdate;

    void Start()
    {
        m_transform = transform;

        // The renderer lives on its own unparented object, so the world-space vertices from
        // TransformPoint draw where they were sampled even after the owner moves.
        m_gameObject = new GameObject("SimpleTrail");
        m_meshRenderer = m_gameObject.AddComponent<MeshRenderer>();
        m_meshRenderer.material = m_material;
        m_mesh = new Mesh();

        MeshFilter meshFilter = m_gameObject.AddComponent<MeshFilter>();

        if( meshFilter != null )
        {
            meshFilter.mesh = m_mesh;
        }

        m_fMinDistanceSQ = m_fMinDistance * m_fMinDistance;
    }

    void LateUpdate()
    {
        if( m_bUpdate )
        {
            Vector3 vNewPos1 = m_transform.TransformPoint(m_vPoint1LocalPos);
            Vector3 vNewPos2 = m_transform.TransformPoint(m_vPoint2LocalPos);

            // Distance is measured from where the last sample was stored; that position starts at
            // the world origin.
            float fDistanceSQ = (m_vLastPosition - m_transform.position).sqrMagnitude;

            if (fDistanceSQ >= m_fMinDistanceSQ)
            {
                PositionInfo posInfo;

                int iUnusedPosInfoCount = m_unusedPosInfos.Count;
                if (iUnusedPosInfoCount > 0)
                {
                    posInfo = m_unusedPosInfos[iUnusedPosInfoCount - 1];
                    m_unusedPosInfos.RemoveAt(iUnusedPosInfoCount - 1);
                }
                else
                {
                    posInfo = new PositionInfo();
                }

                posInfo.m_vPos1 = vNewPos1;
                posInfo.m_vPos2 = vNewPos2;
                posInfo.m_fSpawnTime = Time.time;

                m_posInfos.Add(posInfo);
                m_vLastPosition = m_transform.position;
            }
            else
            {
                int iPosInfoCount = m_posInfos.Count;

                if (iPosInfoCount > 0)
                {
                    // Between stored samples, the newest one tracks the object, so the ribbon's
                    // head stays attached to it.
                    m_posInfos[iPosInfoCount - 1].m_vPos1 = vNewPos1;
                    m_posInfos[iPosInfoCount - 1].m_vPos2 = vNewPos2;
                }
            }
        }

        int iResultPosInfoCount = m_posInfos.Count;

        // Starts from the oldest sample and stops at the first one checked that is still within
        // m_fLifeTime; expired ones move to the spare list. Expiry runs even while sampling is
        // off, so a stopped trail drains away.
        for (int i = 0; i < iResultPosInfoCount; iResultPosInfoCount--, i++)
        {
            PositionInfo posInfo = m_posInfos[i];

            if ((Time.time - posInfo.m_fSpawnTime) <= m_fLifeTime)
            {
                break;
            }

            m_unusedPosInfos.Add(posInfo);
            m_posInfos.RemoveAt(i);
        }

        int iFinalPosInfoCount = m_posInfos.Count;

        // At least two samples are needed for one quad; with fewer, the mesh is cleared.
        if (iFinalPosInfoCount >= 2)
        {
            Vector3[] vVertices = new Vector3[iFinalPosInfoCount * 2];
            Vector2[] vUvs = new Vector2[iFinalPosInfoCount * 2];
            int[] indices = new int[(iFinalPosInfoCount - 1) * 6];
            Color[] colors = new Color[iFinalPosInfoCount * 2];

            int iStart = 0;
            int iIndex = 0;

            float fUvX = 1.0f;
            // U runs from 1 at the oldest sample to 0 at the newest; e.g. 3 samples get 1, 0.5 and
            // 0.
            float fDeltaUvX = 1.0f / (iFinalPosInfoCount - 1);

            float fT;
            Color vColor;

            PositionInfo posInfo = m_posInfos[0];

            vVertices[iStart] = posInfo.m_vPos1;
            vUvs[iStart] = new Vector2(fUvX, 0.0f);
            // The oldest edge is always fully transparent, so the tail fades out.
            colors[iStart++] = Color.clear;
            
            vVertices[iStart] = posInfo.m_vPos2;
            vUvs[iStart] = new Vector2(fUvX, 1.0f);
            colors[iStart++] = Color.clear;

            for (int i = 1; i < iFinalPosInfoCount; i++)
            {
                posInfo = m_posInfos[i];

                fUvX -= fDeltaUvX;

                // Fades by age: a sample 0.25 s old with a 0.5 s lifetime gets t = 0.5, half-way
                // from white to clear.
                fT = (Time.time - posInfo.m_fSpawnTime) / m_fLifeTime;
                vColor = Color.Lerp(Color.white, Color.clear, fT);

                vVertices[iStart] = posInfo.m_vPos1;
                vUvs[iStart] = new Vector2(fUvX, 0.0f);
                colors[iStart++] = vColor;

                vVertices[iStart] = posInfo.m_vPos2;
                vUvs[iStart] = new Vector2(fUvX, 1.0f);
                colors[iStart++] = vColor;

                // Each sample i joins the previous pair with two triangles; for i = 1 these are
                // (0,1,2) and (1,3,2).
                indices[iIndex++] = i * 2 - 2;
                indices[iIndex++] = i * 2 - 1;
                indices[iIndex++] = i * 2 + 0;

                indices[iIndex++] = i * 2 - 1;
                indices[iIndex++] = i * 2 + 1;
                indices[iIndex++] = i * 2 + 0;
            }

            // Clearing first lets the vertex count shrink without the old triangle list pointing
            // past the new vertices.
            m_mesh.Clear();
            m_mesh.vertices = vVertices;
            m_mesh.colors = colors;
            m_mesh.uv = vUvs;
            m_mesh.triangles = indices;
        }
        else
        {
            m_mesh.Clear();
        }
    }

    public void SetPoint1LocalPos(Vector3 vPos)
    {
        m_vPoint1LocalPos = vPos;
    }

    void OnDestroy()
    {
        if( m_gameObject != null )
        {
            Destroy(m_gameObject);
        }

        if( m_mesh != null )
        {
            Destroy(m_mesh);
        }
    }

    public void SetPoint2LocalPos(Vector3 vPos)
    {
        m_vPoint2LocalPos = vPos;
    }

    /// <summary>
    /// Write-only switch for sampling. It is a property, not the Unity Update message.
    /// </summary>
    public bool Update
    {
        set
        {
            m_bUpdate = value;
        }
    }

    /// <summary>
    /// A class rather than a struct, so the newest entry can be edited in place in the list and
    /// instances can be recycled.
    /// </summary>
    class PositionInfo
    {
        public float m_fSpawnTime;
        public Vector3 m_vPos1;
        public Vector3 m_vPos2;
    }
}
