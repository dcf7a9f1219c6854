/*
 * Scrolls two stacked background tiles, children named A and B, downward. Once a tile leaves the
 * bottom of the camera it is moved above the other one and given the next texture from a looping
 * list. Start caches the tiles, the tile height and the camera's lower edge; Update moves the
 * tiles using the game's player speed.
 */
using UnityEngine;

//! 背景
public class BackgroundLayer : MonoBehaviour
{
    //物件數 常數
    protected const int OBJECT_COUNT = 2; //A/B 兩片

    //! 物件矩陣陣列
    protected Transform[] m_transforms = new Transform[OBJECT_COUNT];
    //! 物件矩陣陣列
    protected MeshRenderer[] m_meshRenderes = new MeshRenderer[OBJECT_COUNT];

    //如果是多張背景
    private float m_fBoundHeight;
    private float m_fCameraMinY;
    private int m_iTextureIndex;

    //! 物件移動速度
    public float m_fMoveSpeed = 0.25F;
    public Texture2D[] m_textures;

    // Use this for initialization
    void Start()
    {
        Transform trans = null;
        MeshRenderer renderer = null;
        Texture2D texture = null;
        //Initialize Transform and MeshRenderer
        for (int i = 0; i < OBJECT_COUNT; i++)
        {
            switch (i)
            {
                case 0: // 上面
                    trans = transform.FindChild("A");
                    break;
                case 1: //下面
                    trans = transform.FindChild("B");
                    break;
            }
            if (null != trans)
            {
                m_transforms[i] = trans;
                renderer = trans.gameObject.GetComponent<MeshRenderer>();
                if (null != renderer)
                {
                    m_meshRenderes[i] = renderer;

                    //1.set texture
                    texture = GetNextTexture();
                    // With no textures configured, the tile is hidden rather than shown with its
                    // default material.
                    if (null != texture)
                        renderer.material.mainTexture = texture;
                    else
                        renderer.gameObject.SetActive(false);
                }
            }
        }

        //計算有效範圍
        //1.取得鏡頭區域
        if (null != m_meshRenderes[0])
        {
            // Only tile A's height is measured, so both tiles are treated as the same size.
            m_fBoundHeight = m_meshRenderes[0].bounds.size.y;
        }

        if (null != Camera.main)
        {
            // The camera's bottom edge is computed once here, so the wrap test assumes an
            // orthographic camera that does not move afterwards.
            m_fCameraMinY = Camera.main.transform.position.y - Camera.main.orthographicSize;
        }
    }

    //! 移動實作
    void Update()
    {
        GameManager pkGameManager = GameManager.GetInstance();
        //Translate GameObject
        for (int i = 0; i < OBJECT_COUNT; i++)
        {
            //1.檢查是否有值
            Transform pTransform = m_transforms[i];
            if (null == pTransform)
                continue;

            // Y軸移動
            Vector3 vPosition = pTransform.position;
            vPosition.y -= m_fMoveSpeed * Time.deltaTime;
            if (null != pkGameManager)
            {
                float fPlayerSpeed = GameManager.GetInstance().GetPlayerSpeed();
                if (1.0f != fPlayerSpeed)
                {
                    // Together with the base step, this makes the total speed m_fMoveSpeed times
                    // the player speed; at 0.25 and a player speed of 2, the tile moves 0.5 units
                    // per second.
                    vPosition.y -= (fPlayerSpeed - 1.0f) * m_fMoveSpeed * Time.deltaTime;
                }
            }

            //檢查看看 有沒有離開畫面範圍
            if (vPosition.y + m_fBoundHeight * 0.55f < m_fCameraMinY)
            {
                // Moving up by two tile heights puts this tile above the other one, keeping the
                // pair seamless.
                vPosition.y += m_fBoundHeight * 2;
                //切換貼圖
                m_meshRenderes[i].material.mainTexture = GetNextTexture();
            }

            pTransform.position = vPosition;
        }
    }

    //! 順序取得下一個貼圖
    private Texture2D GetNextTexture()
    {
        //1.檢查是否資料沒有
        if (null == m_textures || 0 == m_textures.Length)
            return null;

        //2.檢查是否有超過陣列範圍
        if (m_iTextureIndex >= m_textures.Length)
            return null;

        //3.取得
        Texture2D mpNextTexture = m_textures[m_iTextureIndex];
        m_iTextureIndex++;
        // The index wraps, so with three textures successive calls return 0, 1, 2, 0 and so on.
        if (m_iTextureIndex >= m_textures.Length)
        {
            //返回最初始
            m_iTextureIndex = 0;
        }

        return mpNextTexture;
    }

    //! 碎裂特效
    public virtual void ShowDissolveEffect()
    {
    }
}
