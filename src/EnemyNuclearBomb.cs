/*
 * A reusable bomb that can flash and then launch. Awake caches the mesh holder's starting rotation
 * and the material's colour, and ResetData restores the holder's local transform. StartFlash
 * alternates the material between a tinted colour and the original. StartLaunch plays the holder
 * animation, spawns an explosion, tells the GameManager and recycles the bomb.
 */
using System.Collections;
using UnityEngine;

public class EnemyNuclearBomb : ReusableMover
{
    private Transform m_meshHolderTransform;

    private Vector3 m_vOriEulerAngles = default(Vector3);

    private Material m_material;

    private Color m_oriColor = default(Color);

    public GameObject m_explosionPrefab;

    protected override void Awake()
    {
        base.Awake();
        m_meshHolderTransform = m_transform.Find("MeshHolder");
        if (m_meshHolderTransform != null)
        {
            m_vOriEulerAngles = m_meshHolderTransform.localEulerAngles;
            MeshRenderer meshRenderer = m_meshHolderTransform.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                // Renderer.material gives this renderer its own material instance, so recolouring
                // leaves other objects alone. m_oriColor is the base that every tint scales from.
                m_material = meshRenderer.material;
                m_oriColor = m_material.color;
            }
        }
    }

    protected override void ResetData()
    {
        if (m_meshHolderTransform != null)
        {
            m_meshHolderTransform.localPosition = Vector3.zero;
            m_meshHolderTransform.localEulerAngles = m_vOriEulerAngles;
            m_meshHolderTransform.localScale = Vector3.one;
        }
    }

    private IEnumerator ShowFlashCoroutine(float fTotalTime)
    {
        float fEndTime = Time.time + fTotalTime;
        bool bScale = false;
        while (true)
        {
            if (!bScale)
            {
                SetMeshRenderColorScale(2f, 1.2f, 1f);
                bScale = true;
            }
            else
            {
                SetMeshRenderColorScale(1f, 1f, 1f);
                bScale = false;
            }
            // The wait shrinks from 0.75 seconds at the start to 0.1 at the end time, for example
            // 0.425 halfway. Past the end fLerp turns negative and Mathf.Lerp clamps the wait to
            // 0.1. The loop has no exit, so flashing continues until the coroutine is stopped.
            float fLerp = (fEndTime - Time.time) / fTotalTime;
            float fFlashTime = Mathf.Lerp(0.1f, 0.75f, fLerp);
            yield return new WaitForSeconds(fFlashTime);
        }
    }

    private void SetMeshRenderColorScale(float fScaleR, float fScaleG, float fScaleB)
    {
        if (m_material != null)
        {
            // Scales each channel of the original colour, so red 0.5 with scale 2 becomes 1.0.
            // This constructor sets alpha to 1.
            Color color = new Color(m_oriColor.r * fScaleR, m_oriColor.g * fScaleG, m_oriColor.b * fScaleB);
            m_material.color = color;
        }
    }

    private IEnumerator LaunchCoroutine()
    {
        // Detaches the bomb so it no longer follows its parent.
        m_transform.parent = null;
        if (m_meshHolderTransform != null)
        {
            Animation animation = m_meshHolderTransform.animation;
            if (animation != null)
            {
                animation.Play();
                // If there is an animation, the explosion waits until it finishes.
                while (animation.isPlaying)
                {
                    if (GameManager.InGamePause)
                    {
                        yield return new WaitForFixedUpdate();
                        continue;
                    }
                    yield return null;
                }
            }
        }
        if (m_explosionPrefab != null)
        {
            GameObject explosionObject = (Object.Instantiate(m_explosionPrefab, m_transform.position, Quaternion.identity) as GameObject);
            if (explosionObject != null)
            {
                // The explosion object removes itself after 10 seconds.
                Object.Destroy(explosionObject, 10f);
            }
        }
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            gameManager.EnemyNuclearBombExploded();
        }
        Recycle();
    }

    public void StartFlash(float fTotalTime)
    {
        StartCoroutine(ShowFlashCoroutine(fTotalTime));
    }

    public void StartLaunch()
    {
        StartCoroutine(LaunchCoroutine());
    }
}
