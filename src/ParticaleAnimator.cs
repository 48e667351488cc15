/*
 * Advances the particle system every frame by unscaled delta time, so its particles keep moving
 * even when Time.timeScale is zero.
 */
using UnityEngine;

public class ParticaleAnimator : MonoBehaviour {
	[SerializeField]
	ParticleSystem particle;

	private void Awake()
	{
		if(particle == null)
		{
			particle = GetComponent<ParticleSystem>();
		}
	}

	private void Update() {
		
		float deltatTime =  Time.unscaledDeltaTime;
		particle.Simulate(deltatTime, true, false);

	}
	

}
