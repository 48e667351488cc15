/*
 * Turns a button into a Google Play sign-in toggle. A click connects when signed out and
 * disconnects when signed in, and the two child objects show whichever login state GameWrapper
 * reports.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GooglePlayButton : MonoBehaviour {

	private Button _currentButton;
	[SerializeField]
	private GameObject loginGo; //активный когда не авторизован
	[SerializeField]
	private GameObject logoutGo; //активный когда авторизован

	private void Awake()
	{
		
	}
	private void OnEnable()
	{
		SetState();
	}
	private void OnDestroy()
	{
		GameWrapper.onPlayerStateChanged -= onPlayerStateChanged;
	}
	
	// Use this for initialization
	void Start () {
		_currentButton = GetComponent<Button>();
		_currentButton.onClick.AddListener(()=>{
			SetLoadOrDisconnect();
		});
	}
	
	private void SetLoadOrDisconnect()
	{
		// Removing the handler before adding it keeps repeated clicks from stacking subscriptions;
		// OnDestroy removes it for good.
		GameWrapper.onPlayerStateChanged -= onPlayerStateChanged;
		GameWrapper.onPlayerStateChanged += onPlayerStateChanged;
		if(GameWrapper.isLoggedIn)
		{
			GameWrapper.Disconnect();
		}
		else
		{
			GameWrapper.Connect();
		}
	}
	
	private void onPlayerStateChanged(bool obj)
	{
		SetState();
	}
	
	private void SetState()
	{
		bool logged = GameWrapper.isLoggedIn;
		
		logoutGo.SetActive(logged);
		loginGo.SetActive(!logged);
	}
}
