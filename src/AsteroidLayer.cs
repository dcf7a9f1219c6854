/*
 * Drives a particle system of drifting asteroids. Values given through the write-only properties
 * are applied once in Start, after which the component disables itself. StartRush later speeds up
 * both new and existing particles for a while and then restores them.
 */
using UnityEngine;
using System.Collections;

//! 小行星背景
public class AsteroidLayer : MonoBehaviour
{
    private const float DEFAULT_SPEED_MAX = 4.0f;       // 預設 速度

    //! 顏色
    private Color32 m_color = new Color32(160, 150, 215, 255);      //初始的顏色
    /// <summary>
    /// These setters are read only in Start, so they must be assigned before the first frame; later
    /// assignments have no effect.
    /// </summary>
    public Color32 Color { set { m_color = value; } }

    //! 小行星產生頻率
    private float m_fEmissionRate = 1;          //初始的小行星產生的頻率
    public float EmissionRate { set { m_fEmissionRate = value; } }

    //! 最大速度
    private float m_fSpeedMax = DEFAULT_SPEED_MAX;  //初始的最大速度
    public float SpeedMax { set { m_fSpeedMax = value; } }

    //! 貼圖
    Texture m_texture;
    public Texture Texture { set { m_texture = value; } } 

    private ParticleSystem m_particleSystem;

    // Use this for initialization
    void Start()
    {
        
        m_particleSystem = GetComponent<ParticleSystem>();
        if (null != m_particleSystem)
        {
            m_particleSystem.startColor = m_color;
            m_particleSystem.emissionRate = m_fEmissionRate;
            m_particleSystem.renderer.material.mainTexture = m_texture;
            // A non-default top speed also shortens lifetime by the same ratio, so particles still
            // cover about the same distance; SpeedMax 8 gives a scale of 2 and halves the
            // lifetime.
            if (m_fSpeedMax != DEFAULT_SPEED_MAX)
            {
                m_particleSystem.startSpeed = m_fSpeedMax;
                float fScale = m_fSpeedMax / DEFAULT_SPEED_MAX;
                float fTime = m_particleSystem.startLifetime;
                m_particleSystem.startLifetime = fTime / fScale;
            }
        }

        // This stops only this component's own per-frame callbacks; the particle system is a
        // separate component and keeps emitting.
        enabled = false;
    }

    //! 星星快速通過
    private IEnumerator RushCoroutine(float fRushTime, float fRushSpeed)
    {
        if (null == m_particleSystem)
            yield break;

        //存原本的資料
        float fOriStartSpeed = m_particleSystem.startSpeed;
        float fOriStartLifeTime = m_particleSystem.startLifetime;

        //快速通過的初始速度
        float fRushStartSpeed = fOriStartSpeed * fRushSpeed;
        //快速通過最小的速度
        float fRushSpeedMin = fRushStartSpeed / DEFAULT_SPEED_MAX;

        //快速通過的生命週期
        float fRushStartLifetime = fOriStartLifeTime / fRushSpeedMin;

        //設定
        m_particleSystem.startSpeed = fRushStartSpeed;
        // Lifetime is divided by the rush start speed over the default speed; with a start speed
        // of 4 and fRushSpeed 3, the new start speed is 12 and lifetime is cut to a third.
        m_particleSystem.startLifetime = fRushStartLifetime;

        //設定現有的粒子
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_particleSystem.particleCount];
        // Particles already alive get the same velocity multiplier, so the whole field speeds up
        // at once rather than only newly emitted ones.
        int iParticleCount = m_particleSystem.GetParticles(particles);
        for (int i = 0; i < iParticleCount; i++)
        {
            ParticleSystem.Particle particle = particles[i];
            particle.velocity *= fRushSpeed;
            particles[i] = particle;
        }
        m_particleSystem.SetParticles(particles, iParticleCount);

        //等待 快速通過時間後
        yield return new WaitForSeconds(fRushTime);

        //設定現有的粒子回去
        particles = new ParticleSystem.Particle[m_particleSystem.particleCount];
        iParticleCount = m_particleSystem.GetParticles(particles);
        for (int i = 0; i < iParticleCount; i++)
        {
            ParticleSystem.Particle particle = particles[i];
            // Dividing by the same factor undoes the rush on every particle alive now, including
            // ones emitted during the rush at the faster start speed.
            particle.velocity /= fRushSpeed;
            particles[i] = particle;
        }
        m_particleSystem.SetParticles(particles, iParticleCount);

        //設定回去
        m_particleSystem.startSpeed = fOriStartSpeed;
        m_particleSystem.startLifetime = fOriStartLifeTime;
    }

    public void StartRush(float fRushTime, float fRushSpeed)
    {
        StartCoroutine(RushCoroutine(fRushTime, fRushSpeed));
    }
}
