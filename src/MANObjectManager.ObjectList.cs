/*
 * The other part of ObjectList: it collects the scene's objects of its type outside the reserved
 * layers, all counted as visible until the first check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MANObjectManager
{
    public partial class ObjectList<T>
    {
        public ObjectList(Action<bool, T> executeAction, Transform checker, float needDistance)
        {
            _executeAction = executeAction;
            _checker = checker;
            _needDistance = needDistance;
            objects = Array.FindAll(UnityEngine.Object.FindObjectsOfType<T>(), IsOutsideReservedLayers);
            _cullObjects = new List<CullObject>();
            foreach (T obj in objects)
            {
                _cullObjects.Add(new CullObject { active = true, position = obj.transform.position.x });
            }
        }
    }
}
