/*
 * Switches per-object work on and off by distance from the main camera along the x axis. Init
 * builds three ObjectList instances, for rigidbodies, particle systems and animators, each given a
 * visibility callback, the main camera's transform and 40, then starts a coroutine that asks each
 * list to re-check every 0.35 seconds. A list flips an entry only when it crosses its distance
 * threshold: it runs the callback and then stores the new state. Init has to run before the
 * coroutine and OnDestroy touch the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MANObjectManager : MonoBehaviour
{
    private static MANObjectManager _instance;
    private bool inited;

    public Transform objActivator;

    private ObjectList<Rigidbody> rigidbodies;
    private ObjectList<ParticleSystem> triggers;
    private ObjectList<MeshRenderer> meshes;
    private ObjectList<Animator> animators;

    public static MANObjectManager Instance
    {
        get
        {
            // A component already in the scene is reused; only when none exists is one added to
            // the main camera, so Camera.main must exist at that moment.
            if (_instance == null) _instance = FindObjectOfType<MANObjectManager>();
            if (_instance == null) _instance = Camera.main.gameObject.AddComponent<MANObjectManager>();
            return _instance;
        }
    }

    public void Init()
    {
        rigidbodies = new ObjectList<Rigidbody>((visible, obj) =>
        {
            // Sleeping a body that is out of range stops its physics simulation until it comes
            // back near the camera.
            if (!visible) obj.Sleep();
            else obj.WakeUp();
        }, Camera.main.transform, 40);

        triggers = new ObjectList<ParticleSystem>((visible, obj) =>
        {
            if (visible) obj.Play(true);
            else obj.Pause();
        }, Camera.main.transform, 40);

        animators = new ObjectList<Animator>((visible, obj) => obj.enabled = visible, Camera.main.transform, 40);

        inited = true;
        // The loop has no exit of its own; it runs until this component is disabled or destroyed.
        StartCoroutine(CheckObjects());
    }

    IEnumerator CheckObjects()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.35f);
            rigidbodies.CheckObjects();
            triggers.CheckObjects();
            animators.CheckObjects();
        }
    }

    void OnDestroy()
    {
        // Clearing the static reference makes the next Instance access search the scene again. The
        // inited guard matters because the lists stay null when Init was never called.
        _instance = null;
        if (!inited) return;
        rigidbodies.Dispose();
        triggers.Dispose();
        animators.Dispose();
    }

    public partial class ObjectList<T> where T : Component
    {
        Transform _checker;
        float _needDistance;
        T[] objects;

        List<CullObject> _cullObjects;
        Action<bool, T> _executeAction;

        public void CheckObjects()
        {
            float positionX = _checker.position.x;

            // Only x distance counts. With the checker at x=100 and a threshold of 40, an inactive
            // entry at 130 (gap 30) is switched on and an active one at 150 (gap 50) is switched
            // off; a gap of exactly 40 leaves either state as it is.
            for (int i = 0; i < _cullObjects.Count; i++)
            {
                if (!_cullObjects[i].active && Mathf.Abs(_cullObjects[i].position - positionX) < _needDistance)
                {
                    StateChanged(true, i);
                }
                else if (_cullObjects[i].active && Math.Abs(_cullObjects[i].position - positionX) > _needDistance)
                {
                    StateChanged(false, i);
                }
            }
        }

        void StateChanged(bool active, int index)
        {
            // The index addresses both objects and _cullObjects, so the two collections must line
            // up entry for entry. The callback runs before the flag is stored.
            _executeAction(active, objects[index]);
            _cullObjects[index].active = active;
        }

        public void Dispose()
        {
        }

        static bool IsOutsideReservedLayers(T obj)
        {
            int layerBit = 1 << obj.gameObject.layer;
            return (layerBit & LayerMask.GetMask("Enemy", "Support", "Player", "UI", "Ground")) == 0;
        }

        class CullObject
        {
            public bool active;
            public float position;
        }
    }
}
