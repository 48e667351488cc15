/*
 * Calls GlobalGame.Init in Awake, so it runs before any Start call in the loaded scene.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class StartGameScript : MonoBehaviour
{
	private void Awake ()
	{
		GlobalGame.Init ();
	}
}
