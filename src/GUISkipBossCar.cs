using System;
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;
using SmartLocalization.Editor;

	public class GUISkipBossCar : MonoBehaviour
	{
		[SerializeField] private int					_skipTime = 30;
		[SerializeField] private Image					_progressBar;
		[SerializeField] private Text					_priceSkip;
		[SerializeField] private Text					_timer;
		[SerializeField] private Button					btnSkip;
		[SerializeField] private Button					btnWatch;
		[SerializeField] private CanvasGroup			_canvasGroup;
		[SerializeField] private Text					_skipText;
		[SerializeField] private LocalizedText			_localized;

		private int										_idCar;
		private int										_startPrice;
		private int										_price;
		private float									_startMinute;
		private int										_lastPrice;

		public Action<int> OnSkipCar = ( a ) => { };


		public void Awake()
		{
			btnSkip.onClick.AddListener( () =>
																	{
																		OnSkipCar( _price );
																	} );

			btnWatch.onClick.AddListener( () =>
																	{
																		ClickWatch();
																	} );
		}

		public void OnEnable()
		{
			AdvertWrapper.instance.SetAdvert += SetAdvert;

			string textSkip = MANLocalizationManager.Instance.GetWord( _localized.localizedKey );
			textSkip = textSkip.Replace( "*", _skipTime.ToString() );
			_skipText.text = textSkip;
		}

		public void OnDisable()
		{
			AdvertWrapper.instance.SetAdvert -= SetAdvert;
		}

		private void SetAdvert( AdvertWrapper.eRewardVideoType type, int count )
		{

			if ( type != AdvertWrapper.eRewardVideoType.SkipBoss )
				return;

			if ( count == 0 )
				NoVideo();

		}

		private void ClickWatch()
		{

			AdvertWrapper.instance.SendRequestRewardVideoEvent( AdvertWrapper.eRewardVideoType.SkipBoss, AdvertOk, AdvertBad, "Skip timer boosCar " + _idCar );
		}

		private void AdvertBad()
		{
		}

		private void AdvertOk( bool obj )
		{
			if ( obj )
			{
				ProgressCokies.shop.cars[_idCar].timeNextPlay = ProgressCokies.shop.cars[_idCar].timeNextPlay.AddMinutes( -_skipTime );

				if ( !AdvertWrapper.instance.CheckRewardVideo( AdvertWrapper.eRewardVideoType.SkipBoss ) )
					NoVideo();
			}
		}
	
		public bool Init( int idCar )
		{
			if ( !AdvertWrapper.instance.CheckRewardVideo( AdvertWrapper.eRewardVideoType.SkipBoss ) )
				NoVideo();

			if ( ProgressCokies.shop.cars[idCar].timeNextPlay > DateTime.UtcNow )
			{
				_idCar = idCar;

				_startPrice = ConfigLoader.CarUpgrade.Cars[_idCar].PriceSkip;
				_startMinute = ConfigLoader.CarUpgrade.Cars[_idCar].TimeReload;

				gameObject.SetActive( true ); 

				return true;
			}
			else
			{
				gameObject.SetActive( false );
				return false;
			}
		}

		private void NoVideo()
		{
			btnWatch.interactable = false;
			_canvasGroup.alpha = 0.5f;
		}

		public bool Active
		{
			set { gameObject.SetActive( value ); }
		}

		private void Update()
		{
			TimeSpan delta = ProgressCokies.shop.cars[_idCar].timeNextPlay - DateTime.UtcNow;

			float progress = (float)delta.TotalSeconds;
			float timeCoolDownSeconds = _startMinute * 60;
			_progressBar.fillAmount = 1-( progress / timeCoolDownSeconds ); 

			float deltsa = ( _startPrice / _startMinute ) * ( _startMinute - (float)delta.TotalMinutes );
			_price = Mathf.CeilToInt( _startPrice - deltsa );

			if ( _price != _lastPrice )
				_priceSkip.text = _price.ToString();

			_lastPrice = _price;

			_timer.text = string.Format( "{0:D2}:{1:D2}:{2:D2}", ( int )( progress / 60 / 60 ), ( int )( ( progress / 60 ) % 60 ), ( int )( progress % 60 ) );

			if ( DateTime.UtcNow > ProgressCokies.shop.cars[_idCar].timeNextPlay )
				gameObject.SetActive( false );
		}
	}
