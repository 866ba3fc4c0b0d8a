/*
 * Fades out the live particles of the attached particle system over a given time, then destroys
 * the object. Start caches the system and a buffer sized to its particle limit, so the
 * EffectDissolve coroutine must start after Start has run.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EffectPartSist : MonoBehaviour
{
	private ParticleSystem m_System;
	private ParticleSystem.Particle[] m_Particles;
	void Start ()
	{
		m_System = GetComponent<ParticleSystem>();
		m_Particles = new ParticleSystem.Particle[m_System.maxParticles];
	}

    public IEnumerator EffectDissolve(float time)
    {
        Color tempc = m_System.startColor;
		// Eleven passes each lower alpha by 0.1 from the start colour and wait time/10, so with
		// time 2 the object is destroyed after 2.2 seconds.
		for (int i = 0; i < 11;i++)
		{
			int numParticlesAlive = m_System.GetParticles(m_Particles);
			tempc = new Color(tempc.r,tempc.g,tempc.b,tempc.a-0.1f);
			// Change only the particles that are alive
			for (int j = 0; j < numParticlesAlive; j++)
			{				
				m_Particles[j].color = tempc;
			}
			m_System.SetParticles(m_Particles, numParticlesAlive);
			yield return new WaitForSeconds(time / 10);
		}

		Destroy(this.gameObject);       
	}
}
