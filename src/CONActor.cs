/*
 * Holds a set of generators that run together when the actor calls Generate. Awake sets each
 * generator's OnDissables to false first.
 */
using UnityEngine;

public class CONActor : MonoBehaviour   
{
    [SerializeField]
    public GenerationEventInPool[] deathGenerators;

    public virtual void Awake()
    {
        foreach (var item in deathGenerators)
        {
            item.OnDissables = false;
        }
    }

    public void Generate()
    {
        foreach (var item in deathGenerators)
        {
            item.GenerRequest();
        }
    }
}
