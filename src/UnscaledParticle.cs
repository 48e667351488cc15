/*
 * Keeps this object's particle system moving while game time is paused.
 */
using UnityEngine;

public class UnscaledParticle : MonoBehaviour
{
	private ParticleSystem _mainSyst;

	private void Awake()
	{
		_mainSyst = GetComponent<ParticleSystem>();
	}

	private void Update()
	{
		// Steps children too, without restarting, by the real frame time.
		if (Time.timeScale == 0f)
			_mainSyst.Simulate(Time.unscaledDeltaTime, true, false);
	}
}
