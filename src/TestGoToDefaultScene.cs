/*
 * Loads the CrossMenu scene on start when no race manager exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestGoToDefaultScene : MonoBehaviour
{
	void Start()
	{
		if(MANBaseManager.Instance == null)
		{
		SceneManager.LoadScene(MANGameManager.eScenes.CrossMenu.ToString());
		}
}
}
