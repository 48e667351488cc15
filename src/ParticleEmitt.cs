/*
 * Switches emission on groups of particle systems through the EmitParticles property. alwaysEmitt
 * systems get emission enabled at Start, and emitParticles systems follow the property.
 * playOnStart systems restart when emission turns from off to on.
 */
using UnityEngine;

public class ParticleEmitt : MonoBehaviour { 

    [SerializeField]
    bool _emissionState = false;

    public ParticleSystem[] emitParticles;
    public ParticleSystem[] alwaysEmitt;
    public ParticleSystem[] playOnStart;
    // Use this for initialization
    public void Start () {

        foreach(ParticleSystem system in alwaysEmitt)
        {
            SetEmission(system, true);
        }

        // Applies the serialized initial state; since _emissionState already equals it,
        // playOnStart systems are not restarted here.
        EmitParticles = _emissionState;
	}

    public bool EmitParticles
    {
        get
        {
            return _emissionState;
        }
        set
        {
            // Only an off-to-on change restarts playOnStart systems; setting true while already
            // true leaves them running.
            if (value && _emissionState != value)
            {
                foreach (ParticleSystem system in playOnStart)
                {
                    PlayStartObjs(system, value);
                }
            }

            foreach (ParticleSystem system in emitParticles)
            {
                SetEmission(system, value);
            }

            _emissionState = value;
            
        }
    }

    /// <summary>
    /// Play-stop system
    /// </summary>
    /// <param name="sys">particle.system</param>
    /// <param name="play"></param>
    void PlayStartObjs(ParticleSystem sys, bool play)
    {
        // Stop followed by Play restarts the system from the beginning.
        sys.Stop();
        if (play)
        {
            sys.Play();
        }
    }
    /// <summary>
    /// turn on or off partucle emission
    /// </summary>
    /// <param name="sys"></param>
    /// <param name="emit"></param>
    void SetEmission(ParticleSystem sys, bool emit)
    {
        if (sys == null)
        {
            return;
        }
        // The emission module is a struct handle; setting enabled on this copy writes through to
        // the particle system.
        var emission = sys.emission;
        emission.enabled = emit;
        
    }
}
