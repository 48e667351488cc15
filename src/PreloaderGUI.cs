// The loading overlay shown over scene changes and transitions: it fades its canvas group in or out over timeTint
// milliseconds of real time and, while a level loads (ico), shows a loading hint.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PreloaderGUI : MonoBehaviour
{
	private static PreloaderGUI _instance;

	public static PreloaderGUI Instance
	{
		get
		{
			if (_instance == null)
				new GameObject("_preloader").AddComponent<PreloaderGUI>();
			return _instance;
		}
	}

	public CanvasGroup canvasGroup;
	public Text hint;
	public float timeTint = 400f;

	public bool Active { get; private set; }

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void Activate(bool active, bool ico = false)
	{
		StopAllCoroutines();
		StartCoroutine(Activating(active, ico));
	}

	public IEnumerator Activating(bool active, bool ico = false)
	{
		Active = true;
		if (hint != null)
		{
			hint.gameObject.SetActive(active && ico);
			if (active && ico && ConfigLoader.HelpPreloader != null)
				hint.text = ConfigLoader.HelpPreloader.GetHelp();
		}
		if (canvasGroup != null)
		{
			canvasGroup.blocksRaycasts = true;
			float from = canvasGroup.alpha;
			float to = active ? 1f : 0f;
			for (float time = 0f; time < timeTint / 1000f; time += Time.unscaledDeltaTime)
			{
				canvasGroup.alpha = Mathf.Lerp(from, to, time * 1000f / timeTint);
				yield return null;
			}
			canvasGroup.alpha = to;
			canvasGroup.blocksRaycasts = active;
		}
		Active = active;
	}
}
