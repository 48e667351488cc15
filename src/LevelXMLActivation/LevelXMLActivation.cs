/*
 * Plain data classes describe one level: the start, second start and finish points, plus lists of
 * decor, boosters, enemies, tutorial and game triggers, death-match zones and companion
 * activators. XMLSerialization.LoadLevel fills them from XML text with XmlSerializer, which needs
 * their public fields and parameterless construction.
 */
using System.Collections.Generic;
using UnityEngine;
using XML;

namespace LevelXMLActivation
{
	public class LevelInfo 
	{
        /// <summary>
        /// Each list starts out empty, so a level whose XML lacks that element keeps an empty list
        /// rather than null.
        /// </summary>
        public List<DeathMatchTrigger> deathMatch = new List<DeathMatchTrigger>();
        public Vector3 start;
        public Vector3 startSecond;
        public Vector3 finish;
        public List<DecorItem> decors = new List<DecorItem>();
		public List<BoostersInfo> boosters = new List<BoostersInfo>();
		public List<EnemyActivator> enemies = new List<EnemyActivator>();
		public List<TutorialTrig> tutorials = new List<TutorialTrig>();
        public List<GameTriggers> gametrigger = new List<GameTriggers>();
        public List<CompanionActivator> companionActivator = new List<CompanionActivator>();
    }
    
    [System.Serializable]
    public class CompanionActivator
    {
        public Vector3 position;
        public Vector3 spawnPosition;
        public float activPosition;
    }

    [System.Serializable]
	public class DecorItem{
		public Vector3 pos;
		public Quaternion rotation;
		public string path;
		public Vector3 scale;
	}

    [System.Serializable]
    public class DeathMatchTrigger
    {
        public Vector3 pos;
        /// <summary>
        /// Defaults to a 1×1×1 box when the XML gives no size.
        /// </summary>
        public Vector3 sizeTrigger = Vector3.one;
        public float needTime;
        public string needKey;
        public int idAnimator;
        /// <summary>
        /// Unlike the other lists this has no initializer, so it stays null when the XML has no
        /// such element.
        /// </summary>
        public List<DeathZoneCars> carItems;
    }

    [System.Serializable]
	public class BoostersInfo{
		public string goName;
		public float value;
		public Vector3 pos;
	}
	[System.Serializable]
	public class EnemyActivator{
		public int type;
		public int diff;
		public float offset;
		public bool isBoss;
		public Vector3 loc = new Vector3();
		public Vector3 spawnLoc = new Vector3();
	}
    [System.Serializable]
    public class TutorialTrig{
        /// <summary>
        /// The tutorial tip type comes from an enum nested in ELLETECTutorial.
        /// </summary>
        public ELLETECTutorial.eTypeTutorialTip type;
        public Vector3 center;
        public Vector3 size;

        public Vector3 pos = new Vector3();
    }
    [System.Serializable]
    public class GameTriggers{
        public bool isactive;
        public bool staymode;
        /// <summary>
        /// Both enum types are nested in ELLETECGameTrigger.
        /// </summary>
        public ELLETECGameTrigger.eTriggerType type;
        public ELLETECGameTrigger.eTypeActivator activatpr;
        public Vector3 center;
        public Vector3 size;
        public int idobject;
        public bool isKinematic;
        public bool staykinematic;

        public Vector3 pos = new Vector3();
    }
}
