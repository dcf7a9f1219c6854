/*
 * Plays one looping background track at a time. It loads each track from an asset bundle in the
 * persistent data folder, first fading out the current track. Play and Stop only record the
 * request and enter the fade-out state; Update then drives a state machine through fade-out,
 * waiting for the bundle load, and playing. A MusicUpdater component checks for and downloads
 * newer bundles, and while it patches, the fade-out state holds before loading. Init must finish
 * successfully before Play does anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour
{
    public const float MAX_VOLUME = 0.5f;

    private enum EPlayState
    {
        eNone,
        eFadeOut,
        ePreparePlay,
        ePlaying
    }
    
	private EPlayState m_ePlayState;
    private string m_szCurrentMusicName = string.Empty;
    private string m_szNewMusicName = string.Empty;

    private MusicUpdater m_pkMusicUpdater;
    private WWWLoadingJob m_pkCurrentLoadingJob;
    private AudioSource m_pkAudioSource;

    private string m_szURL = string.Empty;

    private float m_fFadeOutTime;
    private float m_fFadeOutTotalTime;

    private float m_fMaxVolume = MAX_VOLUME;

    private bool m_bWaitForPatching;

    private void Awake()
    {
        m_pkAudioSource = gameObject.AddComponent("AudioSource") as AudioSource;
        m_pkAudioSource.playOnAwake = false;
		// Music volume is governed by m_fMaxVolume alone, not by the listener's global volume.
		m_pkAudioSource.ignoreListenerVolume = true;
        m_pkAudioSource.loop = true;

        m_pkMusicUpdater = gameObject.AddComponent("MusicUpdater") as MusicUpdater;
    }

    public IEnumerator Init(string szURL)
    {
        // A base URL U becomes U/android before MusicUpdater sees it.
        szURL += "/android";

        Debug.Log("[Music Player] Start initializing.");
        m_szURL = szURL;

        yield return StartCoroutine(m_pkMusicUpdater.Init(m_szURL));
    }

    public bool IsInitSucceed()
    {
        return m_pkMusicUpdater.IsInitSucceed();
    }

	/// Play music when the music bundle is downloaded.
	public void Play(eMusicName eMusicClipName, float fFadeOutTime)
	{
		// The enum member's name in lower case is used as the bundle and clip name.
		Play ( eMusicClipName.ToString().ToLower(), fFadeOutTime);
	}

    public void Play(string szMusicClipName, float fFadeOutTime)
    {
        if (!m_pkMusicUpdater.IsInitSucceed())
        {
            return;
        }

        m_bWaitForPatching = PrepareNewMusic(szMusicClipName);
        // Requesting the track already playing, with no patch pending, is ignored so it does not
        // restart.
        if (!m_bWaitForPatching
            && m_ePlayState == EPlayState.ePlaying
            && m_szCurrentMusicName == m_szNewMusicName)
        {
            return;
        }

        Debug.Log("[Music Player] Prepare playing music : " + m_szNewMusicName);

        // Called before the state change, so a request arriving mid-fade keeps the fade's
        // remaining time instead of restarting it.
        SetFadeOutTime(fFadeOutTime);
        m_ePlayState = EPlayState.eFadeOut;
    }

    public void Stop(float fFadeOutTime)
    {
        // Both names are cleared so PlayNew finds nothing and the state ends at eNone after the
        // fade.
        m_szNewMusicName = string.Empty;
        m_szCurrentMusicName = string.Empty;
        m_bWaitForPatching = false;

        SetFadeOutTime(fFadeOutTime);
        m_ePlayState = EPlayState.eFadeOut;

        Debug.Log("[Music Player] Stopping music...");
    }
    
    public void SetVolume(float fValue)
    {
        m_fMaxVolume = fValue;
        // Clamped to 0..MAX_VOLUME, e.g. 0.8 becomes 0.5; the playing state applies the new value
        // on the next frame.
        if (m_fMaxVolume < 0f)
        {
            m_fMaxVolume = 0f;
        }
        else if (m_fMaxVolume > MAX_VOLUME)
        {
            m_fMaxVolume = MAX_VOLUME;
        }
    }

    private void Update()
    {
        if (m_bWaitForPatching)
        {
            if (m_pkMusicUpdater.GetPatchState() == MusicUpdater.EPatchState.eSucceed)
            {
                Debug.Log("[Music Player] Patch Completed");
                m_bWaitForPatching = false;
            }
            else if (m_pkMusicUpdater.GetPatchState() == MusicUpdater.EPatchState.eFailed)
            {
                // A failed patch also releases the wait, so loading proceeds with whatever bundle
                // file is already on disk.
                m_bWaitForPatching = false;
            }
        }

        if (m_ePlayState == EPlayState.eFadeOut)
        {
            if (m_pkAudioSource.isPlaying)
            {
                // A zero fade time silences at once; otherwise volume drops linearly, e.g. 2 s
                // total with 0.5 s left gives m_fMaxVolume * 0.25.
                if (m_fFadeOutTotalTime == 0f)
                {
                    m_fFadeOutTime = 0;
                    m_pkAudioSource.volume = 0;
                }
                else if (m_fFadeOutTotalTime > 0f)
                {
                    m_fFadeOutTime -= Time.deltaTime;
                    if (m_fFadeOutTime < 0f)
                    {
                        m_fFadeOutTime = 0f;
                    }

                    m_pkAudioSource.volume = m_fMaxVolume * (m_fFadeOutTime / m_fFadeOutTotalTime);
                }
            }
            else
            {
                // There is nothing audible to fade, so the switch can happen at once.
                m_fFadeOutTime = 0;
            }

            if (!m_bWaitForPatching && m_fFadeOutTime <= 0f)
            {
                // PlayNew returns false when no name is pending, which is how Stop ends in eNone.
                if (PlayNew())
                {
                    m_ePlayState = EPlayState.ePreparePlay;
                }
                else
                {
                    m_ePlayState = EPlayState.eNone;
                }
            }
        }
        else if (m_ePlayState == EPlayState.ePreparePlay)
        {
            // The clip is taken once the load job finishes; a result that is null or not an
            // AudioClip ends in eNone.
            if (m_pkCurrentLoadingJob.isDone())
            {
				m_pkAudioSource.clip = null;
                m_pkAudioSource.clip = m_pkCurrentLoadingJob.getAsset() as AudioClip;
				if( null == m_pkAudioSource.clip )
				{
					m_ePlayState = EPlayState.eNone;
				}
            }

			if( null != m_pkAudioSource.clip && !m_pkAudioSource.isPlaying && m_pkAudioSource.clip.isReadyToPlay)
            {
                m_pkAudioSource.Play();
                m_ePlayState = EPlayState.ePlaying;
            }
        }
        else if (m_ePlayState == EPlayState.ePlaying)
        {
            if (null != m_pkAudioSource && (m_pkAudioSource.volume != m_fMaxVolume))
            {
                // Applies SetVolume changes while the track plays.
                m_pkAudioSource.volume = m_fMaxVolume;
            }
        }
    }

    private void SetFadeOutTime(float fFadeOutTime)
    {
        if (m_ePlayState != EPlayState.eFadeOut)
        {
            m_fFadeOutTime = fFadeOutTime;
            m_fFadeOutTotalTime = fFadeOutTime;
        }
    }

    private bool PrepareNewMusic(string szNewClipName)
    {
        bool bWaitForPatching = false;
        m_szNewMusicName = szNewClipName;
        if (m_pkMusicUpdater.HasNewVersion(m_szNewMusicName))
        {
			Debug.Log("[Music Player] Need to patch music : " + m_szNewMusicName);
            m_pkMusicUpdater.StartPatch(m_szNewMusicName);
            bWaitForPatching = true;
        }
        return bWaitForPatching;
    }

    private bool PlayNew()
    {
        m_szCurrentMusicName = m_szNewMusicName;

        m_pkAudioSource.Stop();

        bool bIsPlayingNew = false;
        if (string.Empty != m_szCurrentMusicName)
        {
            m_pkAudioSource.clip = null;
            m_pkAudioSource.volume = m_fMaxVolume;
            // The previous load job is handed back to WWWManager before a new one is requested for
            // persistentDataPath/name.assetbundle.
            WWWManager.delWWWLoadingJob(ref m_pkCurrentLoadingJob);
            m_pkCurrentLoadingJob = null;
            m_pkCurrentLoadingJob = WWWManager.getWWWLoadingJob_File(Application.persistentDataPath + "/" + m_szCurrentMusicName + ".assetbundle", m_szCurrentMusicName);

            bIsPlayingNew = true;

            Debug.Log("[Music Player] Playing new music : " + m_szNewMusicName);
        }
        else
        {
			Debug.Log("[Music Player] No music clip to play.");
        }

        // Clearing the pending name means a later fade with no new Play request stops rather than
        // replays.
        m_szNewMusicName = string.Empty;
        return bIsPlayingNew;
    }
}
