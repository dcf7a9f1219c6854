/*
 * Builds a single skinned mesh for an avatar from separately loaded body parts and owns the
 * accessory components attached to it. Awake prepares a hidden SkinnedMeshRenderer and a
 * name-to-transform map of the skeleton. setAvatarPart records a part and either starts a
 * SkinnedLoader or hands the model to an AvatarAccessory, then enables the component. Update waits
 * for all skinned loaders, combines their meshes, bones and materials into the renderer, reapplies
 * the stored hair and skin colors and shows the result. IsDone reports that Update has switched
 * itself off.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarAssembler : MonoBehaviour
{
    /// <summary>
    /// Also true before any part is set, since Awake disables the component.
    /// </summary>
    public bool IsDone
    {
        get { return !enabled; }
    }

    private int m_iSkinColorIndex;
    private int m_iHairColorIndex;

    AvatarPartInfo[] m_avatarPartInfos = null;
    SkinnedLoader[] m_skinnedLoaders = null;
    AvatarAccessory[] m_accessories = null;

    private eAvatarPart[] m_eSkinnedPart = new eAvatarPart[] {
        eAvatarPart.HAIR, eAvatarPart.FACE, eAvatarPart.UBODY, eAvatarPart.LBODY
    };
    private eAvatarPart[] m_eAccessoryPart = new eAvatarPart[] {
        eAvatarPart.A_BACK, eAvatarPart.A_HAND, eAvatarPart.A_HEAD
    };

    public bool isAccessoryPart(eAvatarPart ePart)
    {
        switch (ePart)
        {
            case eAvatarPart.A_BACK:
            case eAvatarPart.A_HAND:
            case eAvatarPart.A_HEAD: return true;
        }
        return false;
    }

    public int getAccessoryIndex(eAvatarPart ePart)
    {
        // Maps accessory parts onto the three-slot m_accessories array by subtracting 4 from the
        // enum value.
        return ((int)(ePart) - 4);
    }

    private SkinnedMeshRenderer m_renderer = null;

    /// <summary>
    /// Filled in Awake from every transform under this object, keyed by name; AvatarAccessory looks
    /// bones up here through getSkeleton.
    /// </summary>
    private Dictionary<string, Transform> m_boneDictionary = null;

    public Transform getSkeleton(string szName)
    {
        if (null != m_boneDictionary && m_boneDictionary.ContainsKey(szName))
        {
            return m_boneDictionary[szName];
        }

        return null;
    }

    public void setAvatarPart(eAvatarPart ePart, string szModelName, string szMatName)
    {
        int point = (int)ePart;
        // The raw enum value indexes the seven-slot info array.
        m_avatarPartInfos[point] = null;

        m_avatarPartInfos[point] = new AvatarPartInfo(szModelName, szMatName);
        if (isAccessoryPart(ePart))
        {
            point = getAccessoryIndex(ePart);
            if (null == m_accessories[point])
            {
                // Added lazily on this GameObject; its Awake finds this assembler with
                // GetComponent, which setLinkBone depends on.
                m_accessories[point] = gameObject.AddComponent<AvatarAccessory>();
            }

            m_accessories[point].load(szModelName);
        }
        else
        {
            // A previous loader for the same slot is cleared before it is replaced.
            if (null != m_skinnedLoaders[point])
            {
                m_skinnedLoaders[point].clear();
                m_skinnedLoaders[point] = null;
            }

            m_skinnedLoaders[point] = new SkinnedLoader();
            m_skinnedLoaders[point].load(szModelName, szMatName);
        }
        // Enabling the component triggers a rebuild in Update, and the renderer stays hidden until
        // that completes.
        enabled = true;
        
        m_renderer.enabled = false;
    }

    public void setHairColor(int iIndex)
    {
        m_iHairColorIndex = iIndex;
        Color color = AvatarManager.getColor(eAvatarColorType.HAIR, m_iHairColorIndex);

        // Reading materials gives this renderer its own material instances, so the tint affects
        // only this avatar.
        Material[] materials = m_renderer.materials;
        foreach (Material mat in materials)
        {
            // Matched by substring, so any material whose name contains _HAIR is tinted.
            if (mat.name.Contains("_" + eAvatarPart.HAIR.ToString()))
            {
                mat.color = color;
            }
        }
    }

    public void setSkinColor(int iIndex)
    {
        m_iSkinColorIndex = iIndex;
        Color color = AvatarManager.getColor(eAvatarColorType.SKIN, m_iSkinColorIndex);

        Material[] materials = m_renderer.materials;
        foreach (Material mat in materials)
        {
            if (mat.name.Contains("_" + eAvatarPart.FACE.ToString()))
            {
                mat.color = color;
            }
            else if (mat.name.Contains("_" + eAvatarPart.UBODY.ToString()))
            {
                mat.color = color;
            }
            else if (mat.name.Contains("_" + eAvatarPart.LBODY.ToString()))
            {
                mat.color = color;
            }
        }
    }

    /// <summary>
    /// Needed after each rebuild because Update assigns freshly loaded materials. HAIR is checked
    /// first, so a name containing both _HAIR and a body tag gets the hair color.
    /// </summary>
    private void applyPlayerColor()
    {
        Color SkinColor = AvatarManager.getColor(eAvatarColorType.SKIN, m_iSkinColorIndex);
        Color HairColor = AvatarManager.getColor(eAvatarColorType.HAIR, m_iHairColorIndex);
        
        Material[] materials = m_renderer.materials;
        foreach (Material mat in materials)
        {
            if (mat.name.Contains("_" + eAvatarPart.HAIR.ToString()))
            {
                mat.color = HairColor;
            }
            else if (mat.name.Contains("_" + eAvatarPart.FACE.ToString()))
            {
                mat.color = SkinColor;
            }
            else if (mat.name.Contains("_" + eAvatarPart.UBODY.ToString()))
            {
                mat.color = SkinColor;
            }
            else if (mat.name.Contains("_" + eAvatarPart.LBODY.ToString()))
            {
                mat.color = SkinColor;
            }
        }
    }

    void Awake()
    {
        enabled = false;
        
        m_renderer = gameObject.GetComponent<SkinnedMeshRenderer>();
        if (!m_renderer)
        {
            m_renderer = gameObject.AddComponent<SkinnedMeshRenderer>();
        }
        m_renderer.enabled = false;
        
        m_avatarPartInfos = new AvatarPartInfo[7];
        m_skinnedLoaders = new SkinnedLoader[m_eSkinnedPart.Length];
        m_accessories = new AvatarAccessory[m_eAccessoryPart.Length];

        m_boneDictionary = new Dictionary<string, Transform>();

        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            // Dictionary.Add throws on a repeated key, so every transform under this object needs
            // a distinct name.
            m_boneDictionary.Add(child.name, child);
        }
    }

    void Update()
    {
        // Accessories are not polled here; they finish on their own components.
        foreach (SkinnedLoader loader in m_skinnedLoaders)
        {
            if (null != loader && !loader.isDone())
            {
                return;
            }
        }
        
        List<CombineInstance> combines = new List<CombineInstance>();
        List<Material> materials = new List<Material>();
        List<Transform> bones = new List<Transform>();

        foreach (SkinnedLoader loader in m_skinnedLoaders)
        {
            if (null != loader)
            {
                // Each loader appends its pieces to the shared lists and looks up its bones in the
                // dictionary.
                loader.generate(ref m_boneDictionary, combines, materials, bones);
            }
        }

        if (null != m_renderer.sharedMesh)
        {
            m_renderer.sharedMesh.Clear();
        }

        if (m_renderer)
        {
            m_renderer.sharedMesh = new Mesh();
            // Passing false for mergeSubMeshes keeps one sub-mesh per CombineInstance, so each
            // lines up with its material by index; passing false for useMatrices ignores the
            // instances' transforms.
            m_renderer.sharedMesh.CombineMeshes(combines.ToArray(), false, false);
            m_renderer.bones = bones.ToArray();

            m_renderer.materials = materials.ToArray();
        }
        
        combines.Clear();
        materials.Clear();
        bones.Clear();
        
        applyPlayerColor();
        m_renderer.enabled = true;
        enabled = false;
    }

    public void OnDestroy()
    {
        if (m_renderer)
        {
            Destroy(m_renderer);
            m_renderer = null;
        }
        
        if (null != m_skinnedLoaders)
        {
            for (int i = m_skinnedLoaders.Length - 1; i >= 0 ; --i)
            {
                if (null != m_skinnedLoaders[i])
                {
                    m_skinnedLoaders[i].clear();
                    m_skinnedLoaders[i] = null;
                }
            }
            m_skinnedLoaders = null;
        }

        if (null != m_avatarPartInfos)
        {
            for (int i = m_avatarPartInfos.Length - 1; i >= 0 ; --i)
            {
                m_avatarPartInfos[i] = null;
            }
            m_avatarPartInfos = null;
        }

        // Destroying the GameObject also destroys the AvatarAccessory components on it, and their
        // OnDestroy releases their own jobs and instances.
        Destroy(this.gameObject);
        
        Debug.Log(this.gameObject);
    }

    public class AvatarPartInfo
    {
        public string m_szModel = string.Empty;
        public string m_szMaterial = string.Empty;

        public AvatarPartInfo(string szModel, string szMat)
        {
            m_szModel = szModel;
            m_szMaterial = szMat;
        }
    }

};
