/*
 * Loads one accessory model for an avatar and attaches it to a named bone of the AvatarAssembler
 * on the same GameObject. load starts a WWWManager job and enables the component. Update first
 * waits for that job, instantiates the asset, and reads its StringComponent to pick the bone and
 * start one MeshMaterialLoader per sub-mesh. On later frames it waits until every material has
 * loaded and assigns them to the matching child renderers. isDone turns true once that finishes or
 * when there is nothing to load, and clear releases the instance, the job and all loaders.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarAccessory : MonoBehaviour
{
    /// <summary>
    /// Found in Awake on the same GameObject; when it is absent, setLinkBone skips the bone lookup
    /// and m_linkBone keeps its current value.
    /// </summary>
    private AvatarAssembler m_assembler = null;

    private string m_szAccessoryName = string.Empty;
    private bool m_bIsDone = false;
    private WWWLoadingJob m_job = null;
    
    /// <summary>
    /// Instance made from the loaded asset; once it is set, Update stops waiting on the job and
    /// starts waiting on materials.
    /// </summary>
    private GameObject m_accessoryGO = null;
    private string[] m_szAccessoryInfos = null;
    private MeshMaterialLoader[] m_meshMatLoaders = null;

    private Transform m_linkBone = null;

    /// <summary>
    /// Calls clear first so a previous instance, job and loaders are released before the new name
    /// is stored. A null or empty name, or a null job, finishes at once with the component
    /// disabled.
    /// </summary>
    public void load(string szName)
    {
		
        clear();
        m_szAccessoryName = szName;
        if (null != szName && szName.Length > 0)
        {

	        Debug.Log(szName);
            m_job = WWWManager.getWWWLoadingJob(eResourceType.AVATAR, eAssetType.ACCESSORY, m_szAccessoryName);

        }

        if (null == m_job)
        {
            m_bIsDone = true;
            enabled = false;
        }
        else
        {
            m_bIsDone = false;
            enabled = true;
        }
    }

    void Update()
    {
        if (m_accessoryGO)
        {
            if (null == m_meshMatLoaders)
            {
                return;
            }

            // Any loader still pending ends this frame early. Null entries are skipped, and an
            // empty array passes straight through to assignment.
            foreach (MeshMaterialLoader mmLoader in m_meshMatLoaders)
            {
                if (null != mmLoader && !mmLoader.isDone())
                {
                    return;
                }
            }

            foreach (MeshMaterialLoader mmLoader in m_meshMatLoaders)
            {
                if (null != mmLoader)
                {
                    // The mesh name from the info string is matched against child object names, so
                    // a name with no matching child is ignored.
                    GameObject go = getSubGameObject(mmLoader.m_szMeshName);
                    
                    if (go)
                    {
                        go.renderer.sharedMaterials = mmLoader.getMaterials();
                    }
                }
            }

            enabled = false;
            m_bIsDone = true;
        }
        else
        {
            // m_job is non-null here because load only enables the component when a job was
            // returned, and Awake starts it disabled.
            if (m_job.isDone())
            {
                // A finished job with no asset ends loading with nothing attached.
                if (null == m_job.getAsset())
                {
                    enabled = false;
                    m_bIsDone = true;
                    return;
                }
                m_accessoryGO = Instantiate(m_job.getAsset()) as GameObject;
                m_accessoryGO.name = m_szAccessoryName;
                StringComponent StrComp = m_accessoryGO.GetComponent<StringComponent>();
                // Sub-meshes are set up only when the string component holds at least two entries:
                // entry 0 is the bone name, every later entry describes one sub-mesh.
                if (StrComp && null != StrComp.m_content && StrComp.m_content.Length >= 2)
                {
                    m_szAccessoryInfos = StrComp.m_content;
                    // Runs after m_accessoryGO is set, so the new instance is reparented to the
                    // bone straight away.
                    setLinkBone(m_szAccessoryInfos[0]);

                    m_meshMatLoaders = new MeshMaterialLoader[m_szAccessoryInfos.Length - 1];
                    string[] szSplit = null;
                    for(int j = 1 ; j < m_szAccessoryInfos.Length ; ++j)
                    {
                        // For example, the entry meshA\tmat1\tmat2 gives a loader for child meshA
                        // with two MaterialLoaders loading mat1 and mat2; an entry with no tab
                        // gives zero materials.
                        szSplit = m_szAccessoryInfos[j].Split('\t');
                        m_meshMatLoaders[j-1] = new MeshMaterialLoader(szSplit[0], szSplit.Length - 1);
                        for(int i = 1 ; i < szSplit.Length ; ++i)
                        {
                            m_meshMatLoaders[j-1].m_matLoaders[i-1] = new MaterialLoader();
                            m_meshMatLoaders[j-1].m_matLoaders[i-1].load(szSplit[i], eResourceType.AVATAR);
                        }
                    }
                }
                else
                {
                    if (StrComp && null != StrComp.m_content && StrComp.m_content.Length == 1)
                    {
                        setLinkBone(StrComp.m_content[0]);
                    }
                    // An empty array lets the next Update skip both loops and mark the accessory
                    // done.
                    m_meshMatLoaders = new MeshMaterialLoader[0];
                }
            }
        }
    }

    public bool isDone()
    {
        return m_bIsDone;
    }

    /// <summary>
    /// Leaves m_bIsDone and m_linkBone untouched; load sets the done flag again.
    /// </summary>
    public void clear()
    {
        if (m_accessoryGO)
        {
            Destroy(m_accessoryGO);
        }

        if (null != m_job)
        {
            WWWManager.delWWWLoadingJob(ref m_job);
        }

        if (null != m_meshMatLoaders)
        {
            for (int i = m_meshMatLoaders.Length - 1; i >= 0 ; --i)
            {
                if (null != m_meshMatLoaders[i])
                {
                    m_meshMatLoaders[i].clear();
                    m_meshMatLoaders[i] = null;
                }
            }
            m_meshMatLoaders = null;
        }
        
        m_szAccessoryInfos = null;
        m_szAccessoryName = null;
    }

    /// <summary>
    /// Searches the instance and its active descendants, the root included, and returns the first
    /// one whose name matches exactly, or null.
    /// </summary>
    private GameObject getSubGameObject(string szName)
    {
        Transform[] children = m_accessoryGO.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (szName == child.name)
            {
                return child.gameObject;
            }
        }

        return null;
    }

    void OnDestroy()
    {
        clear();
    }

    /// <summary>
    /// Resolves the bone by name from the assembler's bone dictionary, then parents the instance to
    /// it with zero local position and rotation so it sits on the bone pivot. With a null bone the
    /// parent becomes null and the instance lands at the world origin.
    /// </summary>
    private void setLinkBone(string szName)
    {
        if (m_assembler)
        {
            m_linkBone = m_assembler.getSkeleton(szName);
        }

        if (m_accessoryGO)
        {
            m_accessoryGO.transform.parent = m_linkBone;
            m_accessoryGO.transform.localPosition = Vector3.zero;
            m_accessoryGO.transform.localEulerAngles =  Vector3.zero;
        }

        Debug.Log(szName + " " + m_assembler  + " " + m_linkBone + " " + m_accessoryGO);
    }

    void Awake()
    {
        enabled = false;
        m_assembler = gameObject.GetComponent<AvatarAssembler>();
    }

    /// <summary>
    /// Holds the material loaders for one named sub-mesh; the array length is the number of
    /// tab-separated material names.
    /// </summary>
    private class MeshMaterialLoader
    {
        public MaterialLoader[] m_matLoaders = null;
        public string m_szMeshName = string.Empty;

        public MeshMaterialLoader(string szName, int iMatCount)
        {
            m_szMeshName = szName;
            m_matLoaders = new MaterialLoader[iMatCount];
        }

        /// <summary>
        /// True only when every MaterialLoader reports done, and true at once with zero materials.
        /// Update fills every slot before this is polled.
        /// </summary>
        public bool isDone()
        {
            foreach (MaterialLoader matLoader in m_matLoaders)
            {
                if (!matLoader.isDone())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Materials that come back null are dropped, so the result can be shorter than the loader
        /// count and later materials move up a slot.
        /// </summary>
        public Material[] getMaterials()
        {
            List<Material> lMats = new List<Material>();

            Material tmpMaterial = null;
            foreach (MaterialLoader matLoader in m_matLoaders)
            {
                tmpMaterial = matLoader.getMaterial();
                if (tmpMaterial)
                {
                    lMats.Add(tmpMaterial);
                }
            }

            return lMats.ToArray();
        }

        public void clear()
        {
            if (null != m_matLoaders)
            {
                for (int i = m_matLoaders.Length - 1; i >= 0 ; --i)
                {
                    m_matLoaders[i].clear();
                    m_matLoaders[i] = null;
                }
                m_matLoaders = null;
            }
        }

    };
};
