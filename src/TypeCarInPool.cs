/*
 * The pooled cars of one enemy kind (an index of the CNFDefficileLevel items).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TypeCarInPool
{
    [Serializable]
    public class CarInPool
    {
        public GameObject GO;
    }

    public List<CarInPool> stackGameObject = new List<CarInPool>();
}
