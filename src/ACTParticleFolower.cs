/*
 * Keeps a particle effect on a transform assigned through Target, copying its position and its
 * rotation combined with the effect's own starting rotation. When that transform goes inactive,
 * emission stops and the effect deactivates after one particle lifetime, so live particles can
 * finish. OnDisable clears everything for reuse.
 */
using UnityEngine;

public class ACTParticleFolower : MonoBehaviour
{
    public ParticleSystem particle;
    public bool particleEnable;
    [SerializeField]
    Transform pos;

    Quaternion startRotation;

    void Start()
    {
       startRotation = transform.rotation;
    }
    bool deactivating;
    void Update()
    {
        if (!particleEnable)
            return;
        transform.position = pos.position;
        transform.rotation = startRotation * pos.rotation;
        CheckTransform();
    }

    void CheckTransform()
    {
        var activeInHierarchy = pos.gameObject.activeInHierarchy;
        if (!activeInHierarchy && !deactivating)
        {
            deactivating = true;
            particle.Stop();
            Invoke("Deactivate", particle.startLifetime);
        }
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        particleEnable = false;
        deactivating = false;
        pos = null;
    }

    public Transform Target
    {
        set
        {
            pos = value;
            particleEnable = true;
        }
    }
}
