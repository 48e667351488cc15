// Base of MANGameManager: the persistent game manager; a pause stops scaled time.
using UnityEngine;

namespace Lorvizo.GameManager
{
    public class GameBase : MonoBehaviour
    {
        public static void TogglePause(bool pause)
        {
            Time.timeScale = pause ? 0f : 1f;
        }
    }
}
