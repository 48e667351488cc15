/*
 * Debug overlay that calls Block on a LogicCrossMenu every frame and offers three buttons. Two of
 * them hide every Renderer, Image and RawImage, or every Canvas, one object at a time. The third
 * steps the main camera through its clear modes. Each message goes to both the Unity console and
 * an on-screen text area.
 */
using UnityEngine;
using System.Collections;

public class fkdlsa : MonoBehaviour 
{
	string text = string.Empty;

	/// <summary>
	/// Runs every frame, so Block is applied again each frame while this component is enabled.
	/// </summary>
	void Update()
	{
		FindObjectOfType<LogicCrossMenu>().Block();
	}
	
	void OnGUI()
	{
		// The return value of TextArea is discarded, so typing into the box changes nothing, and
		// only log alters what it shows.
		GUILayout.TextArea(text, GUILayout.Height(Screen.height/5), GUILayout.Width(Screen.width/3));
		if(GUILayout.Button("Check"))
		{
			// Each press starts a new coroutine, so pressing again while one is running makes the
			// two overlap instead of queueing.
			StartCoroutine(Check());
		}
		
		if(GUILayout.Button("Disable Canvas"))
		{
			StartCoroutine(DisableCanvas());
		}
		
		if(GUILayout.Button("Disable Camera"))
		{
			StartCoroutine(DisableCamera());
		}
	}
	
	IEnumerator DisableCamera()
	{
		// Values 1 to 4 are Skybox, SolidColor, Depth and Nothing in Unity's CameraClearFlags, and
		// each is held for one second.
		for(int i = 1; i<5 ; i++)
		{
			Camera.main.clearFlags = (CameraClearFlags)i;
			log(((CameraClearFlags)i).ToString());
			yield return new WaitForSeconds(1);
		}
		
		// Ends on SolidColor whatever the clear mode was before the cycle.
		Camera.main.clearFlags = CameraClearFlags.SolidColor;
	}
	
	IEnumerator DisableCanvas()
	{
		// The canvas list is captured once, so the same objects are re-enabled later in the same
		// order. Canvases that were already inactive are not found and are never touched.
		Canvas[] renders = FindObjectsOfType<Canvas>();
		float timeDelay = 0.5f;
		
		foreach(Canvas image in renders)
		{
			image.gameObject.SetActive(false);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		yield return new WaitForSeconds(4);
		
		foreach(Canvas image in renders)
		{
			image.gameObject.SetActive(true);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
	}
	
	IEnumerator Check()
	{
		// All three lists are gathered before anything is hidden. FindObjectsOfType returns only
		// active objects, so gathering first keeps the later deactivations from shrinking the
		// lists. With n objects in total the hide pass takes about n × 0.5 seconds.
		Renderer[] renders = FindObjectsOfType<Renderer>();
		UnityEngine.UI.Image[] images = FindObjectsOfType<UnityEngine.UI.Image>();
		UnityEngine.UI.RawImage[] rawImages = FindObjectsOfType<UnityEngine.UI.RawImage>();
		float timeDelay = 0.5f;
		
		foreach(Renderer image in renders)
		{
			image.gameObject.SetActive(false);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		
		foreach(UnityEngine.UI.Image image in images)
		{
			image.gameObject.SetActive(false);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		
		foreach(UnityEngine.UI.RawImage image in rawImages)
		{
			image.gameObject.SetActive(false);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		// Everything stays hidden for four seconds before the restore pass walks the same lists in
		// the same order.
		yield return new WaitForSeconds(4);

		foreach(Renderer image in renders)
		{
			image.gameObject.SetActive(true);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		
		foreach(UnityEngine.UI.Image image in images)
		{
			image.gameObject.SetActive(true);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
		
		foreach(UnityEngine.UI.RawImage image in rawImages)
		{
			image.gameObject.SetActive(true);
			log(image.name);
			yield return new WaitForSeconds(timeDelay);
		}
	}

	/// <summary>
	/// The parameter shadows the text field, so this.text is needed to append to the on-screen log
	/// instead of the message.
	/// </summary>
	void log(string text)
	{
		Debug.Log(text);
		this.text += text + "\n";
	}
}
