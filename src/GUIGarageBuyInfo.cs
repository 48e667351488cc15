/*
 * Shows one upgrade's in-progress state: a localized name, a remaining-time label with a fill bar,
 * and either a Set button or a Boost button. RegisterInfo stores the key and prices and shows the
 * panel. SetBought switches to Boost with the premium price, and SetPressed switches back to Set.
 * Clicks raise OnSetPressed or OnBoostPressed with upKey, and Set also plays an upgrade sound.
 * Callers push the remaining time through Time.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageBuyInfo : MonoBehaviour
{
	[SerializeField]
	private Text _time;

	[SerializeField]
	private Image _progressImg;

	[SerializeField]
	private Button _setButton;

	[SerializeField]
	private Button _boostButton;

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text priceMoney;

	[HideInInspector]
	public string upKey;

	private float startTime;

	private float _pricePrem;

	private float _priceMoney;

	private bool _isActive;

	private bool _bought;

	private bool _activated;

	public event GUIGarageBuyInfo.OnEventInfo OnSetPressed;

	public event GUIGarageBuyInfo.OnEventInfo OnBoostPressed;

	private void Start()
	{
		// The handlers read upKey at click time, so they report whichever key the latest
		// RegisterInfo set.
		this._setButton.onClick.AddListener(delegate()
		{
			if (this.OnSetPressed != null)
			{
				this.OnSetPressed(this.upKey);
			}
			this.MusicPlay(this.upKey);
		});
		this._boostButton.onClick.AddListener(delegate()
		{
			if (this.OnBoostPressed != null)
			{
				this.OnBoostPressed(this.upKey);
			}
		});
	}

	/// <summary>
	/// Maps the four upgrade keys to MusicManager.SetUpgrade indices; any other key plays nothing.
	/// </summary>
	private void MusicPlay(string key)
	{
		if (key != null)
		{
			switch (key)
			{
			case "Armor":
				MusicManager.SetUpgrade(1);
				break;
			case "Damage":
				MusicManager.SetUpgrade(0);
				break;
			case "Speed":
				MusicManager.SetUpgrade(2);
				break;
			case "Fuel":
				MusicManager.SetUpgrade(3);
				break;
			}
		}
	}

	public void RegisterInfo(string key, float time, float price, float pricePrem)
	{
		this._activated = true;
		this._priceMoney = price;
		this._pricePrem = pricePrem;
		// The time becomes the full duration, which the Time setter uses as the denominator for
		// the progress fill.
		this.startTime = time;
		this.upKey = key;
		this.nameText.text = MANLocalizationManager.Instance.GetWord(key);
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this._activated = false;
		base.gameObject.SetActive(false);
	}

	public void SetPressed()
	{
		this._boostButton.gameObject.SetActive(false);
		this._setButton.gameObject.SetActive(true);
		this._bought = false;
	}

	public void SetBought(float startTime)
	{
		this.startTime = startTime;
		this.priceMoney.text = this._pricePrem.ToString();
		this._boostButton.gameObject.SetActive(true);
		this._setButton.gameObject.SetActive(false);
		this._bought = true;
	}

	public bool Bought
	{
		get
		{
			return this._bought;
		}
	}

	public float Time
	{
		set
		{
			this._time.text = Helpers.TimeToString(value);
			// The fill shows the elapsed fraction. For example, startTime 100 and value 25 give
			// 0.75, and a non-positive startTime gives 0, which avoids dividing by zero.
			this._progressImg.fillAmount = ((this.startTime <= 0f) ? 0f : (1f - value / this.startTime));
		}
	}

	public float Price
	{
		set
		{
			this.priceMoney.text = value.ToString();
			// Updates both the label and the premium price that SetBought later shows.
			this._pricePrem = value;
		}
	}

	public bool Activated
	{
		get
		{
			return this._activated;
		}
	}

	public delegate void OnEventInfo(string key);
}
