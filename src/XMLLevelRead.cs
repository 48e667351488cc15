/*
 * Builds a mission's content from its level XML (Resources/XMLInfo/EnemiesXML/<name>): the XML
 * holds one LevelInfo per difficulty stage, and the stage given (clamped to those present) is
 * built. Start and Finish markers are moved when given, decor is loaded from Resources, boosters are taken
 * from the Pool, and enemy, companion, tutorial, death-match and game triggers are created; game
 * triggers and death matches reach scene objects by index through XmlLevelBaseElement. Returns
 * the stage built, the level's difficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using XML;
using LevelXMLActivation;

public static class XMLLevelRead
{
	/// <summary>
	/// Returns the stage built after clamping, for example 5 becomes 2 when the XML has three
	/// stages, or 0 without building anything when the XML is missing or empty.
	/// </summary>
	public static int ReadObject(string name, int level)
	{
		List<LevelInfo> levels = XMLSerialization.LoadLevel(name);
		if (levels == null || levels.Count == 0)
		{
			Debug.LogError("No level XML " + name);
			return 0;
		}
		level = Mathf.Clamp(level, 0, levels.Count - 1);
		LevelInfo info = levels[level];
		// Decor and all triggers go under this root, so destroying it removes them; pooled
		// boosters are not parented here.
		Transform root = new GameObject("XMLLevel").transform;
		// Found once; without it in the scene every scene-object lookup gives null, so death
		// matches get no animator and game triggers no target.
		XmlLevelBaseElement sceneObjects = Object.FindObjectOfType<XmlLevelBaseElement>();

		SetMarker("Start", info.start);
		SetMarker("Finish", info.finish);
		foreach (DecorItem decor in info.decors)
		{
			GameObject prefab = Resources.Load<GameObject>(decor.path);
			// A decor entry whose prefab is not in Resources is skipped without a message.
			if (prefab == null) continue;
			Transform t = Object.Instantiate(prefab).transform;
			t.SetParent(root);
			t.position = decor.pos;
			t.rotation = decor.rotation;
			t.localScale = decor.scale;
		}
		foreach (BoostersInfo item in info.boosters)
		{
			GameObject go = Pool.Element(item.pos, item.goName);
			if (go == null) continue;
			// The true argument also finds the booster on an inactive child, as a pooled object
			// may still be inactive here.
			ACTBooster booster = go.GetComponentInChildren<ACTBooster>(true);
			if (booster != null) booster.value = item.value;
			go.SetActive(true);
		}
		foreach (EnemyActivator enemy in info.enemies)
		{
			// Enemy and companion triggers get a unit box at their location; the spawn point is a
			// separate field.
			ELLETECEnemyActivator a = Trigger<ELLETECEnemyActivator>(root, enemy.loc, Vector3.zero, Vector3.one);
			a.choosenIndex = enemy.type;
			a.choosenDifficulty = enemy.diff;
			a.activationOffset = enemy.offset;
			a.isBoss = enemy.isBoss;
			a.position = enemy.spawnLoc;
		}
		foreach (CompanionActivator item in info.companionActivator)
		{
			ELLETECCompanionActivator a = Trigger<ELLETECCompanionActivator>(root, item.position, Vector3.zero, Vector3.one);
			a.position = item.spawnPosition;
			a.activationPoint = item.activPosition;
		}
		foreach (TutorialTrig item in info.tutorials)
		{
			Trigger<ELLETECTutorial>(root, item.pos, item.center, item.size).type = item.type;
		}
		foreach (DeathMatchTrigger item in info.deathMatch)
		{
			ELLETECDeathMatch d = Trigger<ELLETECDeathMatch>(root, item.pos, Vector3.zero, item.sizeTrigger);
			d.needTime = item.needTime;
			d.needKey = item.needKey;
			d.carItems = item.carItems;
			// Even when the scene object exists, GetComponent gives null if it has no Animator.
			GameObject anim = SceneObject(sceneObjects, item.idAnimator);
			if (anim != null) d.animAfterPass = anim.GetComponent<Animator>();
		}
		foreach (GameTriggers item in info.gametrigger)
		{
			ELLETECGameTrigger g = Trigger<ELLETECGameTrigger>(root, item.pos, item.center, item.size);
			g.type = item.type;
			g.activator = item.activatpr;
			g.target = SceneObject(sceneObjects, item.idobject);
			g.isactive = item.isactive;
			g.staymode = item.staymode;
			g.isKinematic = item.isKinematic;
			g.staykinematic = item.staykinematic;
		}
		return level;
	}

	/// <summary>
	/// A position of exactly Vector3.zero leaves the marker where it is, so a marker can never be
	/// moved to the origin.
	/// </summary>
	static void SetMarker(string tag, Vector3 position)
	{
		GameObject marker = GameObject.FindGameObjectWithTag(tag);
		if (marker != null && position != Vector3.zero) marker.transform.position = position;
	}

	static GameObject SceneObject(XmlLevelBaseElement sceneObjects, int index)
	{
		if (sceneObjects == null) return null;
		// The first entry with a matching index wins; later duplicates are ignored.
		TargetObjectXmlLevel target = sceneObjects.levelObj.Find(o => o.index == index);
		return target != null ? target.obj : null;
	}

	/// <summary>
	/// Makes a GameObject named after T under root with a trigger BoxCollider of the given center
	/// and size, and returns the new T for the caller to configure.
	/// </summary>
	static T Trigger<T>(Transform root, Vector3 position, Vector3 center, Vector3 size) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(root);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = center;
		box.size = size;
		return go.AddComponent<T>();
	}
}
