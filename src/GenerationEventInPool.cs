/*
 * Raises the static GenerateDelegate with itself on trigger entry, collision, enable or disable,
 * depending on which flags are set, and spawns nothing on its own. Generate does the spawning: it
 * takes an object from the pool under a random one of its pool types, placed at the object's
 * position plus SpamPoint.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generation event in pool.
/// 
/// similar "generator meteors"
/// this class generation delegate, but not execute
/// </summary>
public class GenerationEventInPool: MonoBehaviour {
	public static System.Action<GenerationEventInPool> GenerateDelegate;

	public int NumberRes;
	public Pool.eTypePool TypeOnPool;
	public Pool.eTypePool[] AdditivePoolObjs;
	public Vector3 SpamPoint;
	public GameObject ObjectInPool;

	public bool OnEnables;
	public bool OnCollision;
	public bool OnTriggers;
	public bool OnDissables;

	public GameObject _readGameObject;

	public bool syncRotation;
	string _typeOnPool;
	List<string> _poolTypes = new List<string>();

	protected virtual void Awake(){
		// The main type comes first, then each additive type; Generate picks among them with equal
		// chance, since Range with int bounds excludes the maximum.
		_poolTypes.Add (TypeOnPool.StringValue ());
		foreach (Pool.eTypePool item in AdditivePoolObjs) {
			_poolTypes.Add (item.StringValue ());
		}
	}

	protected virtual void OnTriggerEnter(Collider c)
	{
		if (OnTriggers) {
			GenerRequest();
		}
	}

	protected virtual void OnCollisionEnter(Collision c)
	{
		if (OnCollision)
		{
			GenerRequest();
		}
	}

	protected virtual void OnEnable()
	{
		if (OnEnables)
			GenerRequest ();
	}

	protected virtual void OnDisable()
	{
		if (OnDissables)
			GenerRequest ();
	}

	public virtual void GenerRequest(){
		if (GenerateDelegate != null) {
			GenerateDelegate.Invoke(this);
		}
	}


	public void Generate()
	{
		if(!Application.isPlaying)
			return;
		_readGameObject = Pool.Element(this.transform.position + SpamPoint, _poolTypes[ UnityEngine.Random.Range(0, _poolTypes.Count)]);
		// The rotation is copied only when the pool returned an object.
		if(syncRotation && _readGameObject != null)
		{
			_readGameObject.transform.rotation = transform.rotation;
		}
	}

}
