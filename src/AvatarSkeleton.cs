/*
 * Loads the shared skeleton asset as a template that is kept across scene loads and hands out
 * copies of it. load starts the job for the female skeleton whatever name is given. Update
 * instantiates the asset, releases the job and attaches an AvatarAnimator to load the clips;
 * isDone becomes true once that animator is ready. GetSkeletonInstance clones the template under
 * the requested name and strips the animator from the clone.
 */
using UnityEngine;

public class AvatarSkeleton : MonoBehaviour
{
    private const string szShareSkeletonName = "female";

    private string m_szSkeletonName = string.Empty;
    private bool m_bIsDone = false;
    private WWWLoadingJob m_job = null;
    
    private GameObject m_skeletonGO = null;
    private AvatarAnimator m_animator = null;

    public void load(string szName)
    {
        Debug.Log(szName);
        m_szSkeletonName = szName;

        // The requested name only names the instance; the asset requested is always the shared
        // skeleton.
        m_job = WWWManager.getWWWLoadingJob(eResourceType.AVATAR, eAssetType.SKELETON, szShareSkeletonName);

        if (null == m_job)
        {
            enabled = false;
        }
        else
        {
            m_bIsDone = false;
            enabled = true;
        }
    }

    public GameObject GetSkeletonInstance()
    {
        if (m_skeletonGO)
        {
            GameObject iptGO = Instantiate(m_skeletonGO) as GameObject;
            iptGO.name = m_szSkeletonName;

            AvatarAnimator animator = iptGO.GetComponent<AvatarAnimator>();
            // Removes the copied AvatarAnimator from the clone; Unity carries out the Destroy at
            // the end of the frame.
            Destroy(animator);

            return iptGO;
        }

        return null;
    }

    public bool isDone()
    {
        return m_bIsDone;
    }

    void Update()
    {
        if (m_skeletonGO)
        {
            // m_animator is set in the same frame as m_skeletonGO, so it is present whenever this
            // branch runs.
            if (m_animator.isReady())
            {
                enabled = false;
                m_bIsDone = true;
            }
        }
        else
        {
            if (m_job.isDone())
            {
                Object obj = m_job.getAsset();
                if (null == obj)
                {
                    enabled = false;
                    return;
                }
                m_skeletonGO = Instantiate(m_job.getAsset()) as GameObject;
                m_skeletonGO.name = m_szSkeletonName;

                // Keeps the template alive across scene loads, after which the job is released.
                DontDestroyOnLoad(m_skeletonGO);
				WWWManager.delWWWLoadingJob(ref m_job);

                m_animator = m_skeletonGO.AddComponent<AvatarAnimator>();
                m_animator.load(AvatarSkeleton.szShareSkeletonName);
            }
        }
    }

    public void OnDestroy()
    {
        if (null != m_skeletonGO)
        {
            Destroy(m_skeletonGO);
        }

        if (null != m_job)
        {
            WWWManager.delWWWLoadingJob(ref m_job);
        }

        if (null != m_animator)
        {
            Destroy(m_animator);
            m_animator = null;
        }
    }

    void Awake()
    {
        enabled = false;
    }
};
