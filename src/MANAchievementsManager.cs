/*
 * Keeps one persistent holder of achievement items. The Instance getter creates a GameObject on
 * first access, adds this component to it and marks it to survive scene loads. Init fills the
 * public list from achivs in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Lorvizo.Audio;
using UnityEngine.SceneManagement;
using static ProgressCokies;
using Lorvizo.LogicConstructor;
using Stores;
using static ProgressCokies.Achievements;

public class MANAchievementsManager: MonoBehaviour
{
    static MANAchievementsManager _instance;
    public static MANAchievementsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("__AchievementsManager");
                _instance = go.AddComponent<MANAchievementsManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public List<AchievementItem> achievements = new List<AchievementItem>();

    #region Private Methods
    private void Init()
    {
        // Items are added in this order, so list indexes follow it; a second call would add every
        // item again.
        achievements.Add(achivs.Mech1);
        achievements.Add(achivs.Mech2);
        achievements.Add(achivs.Mech3);
        achievements.Add(achivs.RoadRoller);
        achievements.Add(achivs.Rocket1);
        achievements.Add(achivs.Rocket2);
        achievements.Add(achivs.Champion);
        achievements.Add(achivs.Magnat);
        achievements.Add(achivs.Defend1);
        achievements.Add(achivs.Defend2);
        achievements.Add(achivs.Defend3);
        achievements.Add(achivs.Boss1);
        achievements.Add(achivs.Boss2);
        achievements.Add(achivs.Boss3);
        achievements.Add(achivs.Boss4);
        achievements.Add(achivs.Boss5);
    }
    #endregion
}
