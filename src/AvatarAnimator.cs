/*
 * Loads the animation clips for one skeleton and installs them on an Animation component. load
 * adds that component and starts one WWWManager job per name in the static table, each asset named
 * as skeleton, two underscores, animation. Update polls every frame until all jobs have finished,
 * copies each clip in once, then sets the ready flag and disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarAnimator : MonoBehaviour
{
    /// <summary>
    /// getAnimationName indexes this table by the numeric value of eAvatarAnimation, so the order
    /// here has to follow that enum.
    /// </summary>
    private static string[] m_szAnimationName = 
    {
        "idle", "ride",
        "Left_B", "Left_A", "Middle_A", "Right_B", "Right_A", "Middle_B",
        "Winner", "Loser"
    };

    private string m_szSkeletonName = string.Empty;
    private bool m_isReady = false;

    private List<AnimationJob> m_jobList = null;
    private Animation m_animation = null;

    public static string getAnimationName(eAvatarAnimation eType)
    {
        return m_szAnimationName[(int)eType];
    }

    public void load(string name)
    {
        m_szSkeletonName = name;
        m_animation = gameObject.AddComponent<Animation>();
        
        m_jobList = new List<AnimationJob>();
        for (int i = 0; i < m_szAnimationName.Length; ++i)
        {
            // For the skeleton name female, the first job requests female__idle. Names for which
            // no job is returned are left out of the list.
            AnimationJob job = new AnimationJob(m_szSkeletonName + "__" + m_szAnimationName[i]);
            if (null != job.m_job)
            {
                m_jobList.Add(job);
            }
            Main.Log = m_szSkeletonName + "__" + m_szAnimationName[i] + "     job null = " + (null==job.m_job).ToString();
        }

        m_isReady = false;
        enabled = true;
    }

    public bool isReady()
    {
        return m_isReady;
    }

    void Awake()
    {
        enabled = false;
    }

    void Update()
    {
        // An empty or missing list falls through and marks the animator ready at once.
        if (null != m_jobList && 0 < m_jobList.Count)
        {
            foreach (AnimationJob job in m_jobList)
            {
                if (null != job && null != job.m_job)
                {
                    if (!job.m_job.isDone())
                    {
                        return ;
                    }

                    // The flag keeps a clip from being added twice, since jobs that finished in an
                    // earlier frame are visited again while later ones are still pending.
                    if (!job.m_bIsLoaded)
                    {
                        Object obj = job.m_job.getAsset();

                        if (obj)
                        {
                            GameObject go = obj as GameObject;
                            
                            if (null != go && go.animation && go.animation.clip)
                            {
                                // The clip is registered under its own clip name, not the table
                                // name.
                                m_animation.AddClip(go.animation.clip, go.animation.clip.name);
                            }
                        }
                        job.m_bIsLoaded = true;
                    }
                }
            }
        }

        m_isReady = true;
        enabled = false;
    }

    public void clear()
    {
        if (m_animation)
        {
            Destroy(m_animation);
        }

        if (null != m_jobList)
        {
            // Each job is handed back to WWWManager before its entry is removed.
            for (int i = m_jobList.Count - 1; i >= 0 ; --i)
            {
                WWWManager.delWWWLoadingJob(ref m_jobList[i].m_job);
                m_jobList.RemoveAt(i);
            }
            m_jobList.Clear();
            m_jobList = null;
        }
    }

    public void OnDestroy()
    {
        clear();
    }

    private class AnimationJob
    {
        public WWWLoadingJob m_job = null;
        public bool m_bIsLoaded = false;

        public AnimationJob(string szName)
        {
            m_job = WWWManager.getWWWLoadingJob(eResourceType.AVATAR, eAssetType.ANIMATION, szName);
            m_bIsLoaded = false;
        }
    }
};
