/*
 * The level's pooled enemy cars, one TypeCarInPool per enemy kind. GetCarInPool activates and
 * returns a car of that kind that is not in use (inactive), or null when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarPoolEnemy : MonoBehaviour
{
    public static CarPoolEnemy Instance { get; private set; }

    public List<TypeCarInPool> Pool = new List<TypeCarInPool>();

    void Awake()
    {
        Instance = this;
    }

    public GameObject GetCarInPool(int index)
    {
        if (index < 0 || index >= Pool.Count) return null;
        TypeCarInPool.CarInPool car = Pool[index].stackGameObject.Find(c => c.GO != null && !c.GO.activeSelf);
        if (car == null) return null;
        car.GO.SetActive(true);
        return car.GO;
    }
}
