/*
 * Caches the constant start size of every child particle system, inactive ones included, on Awake,
 * then runs rescale_particles whenever the object is enabled or reparented.
 */
using UnityEngine;

public class ParticleSystemScaler : MonoBehaviour
{
	private ParticleSystem[] m_particle_systems = null;
	private float[] m_start_sizes = null; // start size for each m_particle_system

	private void rescale_particles()
	{
		if (m_particle_systems == null) {
			return;
		}
	}

	private void OnEnable()
	{
		rescale_particles();
	}

	private void OnTransformParentChanged()
	{
		rescale_particles();
	}

	private void Awake()
	{
		m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
		// Awake runs before OnEnable, so both arrays are filled before rescale_particles is first
		// called.
		m_start_sizes = new float[m_particle_systems.Length];
		for (int i = 0; i < m_particle_systems.Length; ++i) {
			ParticleSystem ps = m_particle_systems[i];
			m_start_sizes[i] = ps.main.startSize.constant;
		}
	}
}
