/*
 * Plays sound effects through one shared AudioSource, loading each clip from Resources on first
 * use and caching it by integer ID. The eSoundID overloads cast to that ID, and the delayed
 * variant waits in a coroutine before playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	private const float	SOUND_VOLUME = 1.0f;
    private AudioSource m_audioSourceOneShot;
    private Dictionary<int, AudioClip> m_audioClips = new Dictionary<int, AudioClip>();
                
	public void Awake()
	{
        m_audioSourceOneShot = this.gameObject.AddComponent<AudioSource>();
		m_audioSourceOneShot.volume = SOUND_VOLUME;
    }

	public void PlayOneShot(eSoundID eID, float fVolumeScale=1)
	{
		PlayOneShot((int)eID, fVolumeScale);
	}

	public void PlayOneShotDelay(eSoundID eID, float fDelayTime, float fVolumeScale=1)
	{
		StartCoroutine(PlayOneShotDelayCoroutine(eID, fDelayTime, fVolumeScale));
	}

	IEnumerator PlayOneShotDelayCoroutine(eSoundID eID, float fDelayTime, float fVolumeScale)
	{
		// WaitForSeconds uses scaled time, so the delay stretches or halts with Time.timeScale.
		yield return new WaitForSeconds(fDelayTime);
		PlayOneShot((int)eID, fVolumeScale);
	}

    public AudioClip GetAudioClip(eSoundID eID)
    {
        return GetAudioClip((int)eID);
    }

	public void PlayOneShot(int iID, float fVolumeScale)
	{
		AudioClip audioclip = GetAudioClip(iID);
		if(audioclip != null)
		{
			m_audioSourceOneShot.PlayOneShot(audioclip, fVolumeScale);
		}
		else
		{
			Debug.LogError("null sound clip " + (eSoundID)iID + " " + iID);
		}
	}

    private AudioClip GetAudioClip(int iID)
    {
        AudioClip audioClip = null;
        if (!m_audioClips.ContainsKey(iID))
        {
            // IDs are padded to two digits, e.g. 3 loads SFX/sound03 and 123 loads SFX/sound123.
            string szSoundName = string.Format("SFX/sound{0:00}", iID);
            audioClip = Resources.Load(szSoundName) as AudioClip;
            // A failed load is cached as null too, so it is not retried and every later play logs
            // an error.
            m_audioClips.Add(iID, audioClip);
        }
        else
        {
            audioClip = m_audioClips[iID];
        }
        return audioClip;
    }
    
    public void ClearReferences()
    {
        if (null != m_audioSourceOneShot)
        {
            m_audioSourceOneShot.Stop();
        }
        
        // Emptying the cache makes the next play reload clips from Resources.
        m_audioClips.Clear();
    }
}
