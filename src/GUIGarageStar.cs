/*
 * Shows a car's star effects and upgrade bars, using the car's saved state in ProgressCokies.shop
 * and its config in ConfigLoader.CarUpgrade. SetStarProgress resets every star item and bar,
 * writes each effect's value text, and activates one item per earned star. It then fills the bars
 * for upgrades already shown, animates the newly reached ones, and records them as shown so they
 * don't replay. An unbought car hides the whole object. ChangeCar stops a running bar animation
 * and hides the particles.
 */
using  System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class GUIGarageStar : MonoBehaviour
{
    [System.Serializable]
    public class StarGarageItem
    {
        public ETypeStarEffect type;
        public GameObject ActiveGo;
        public Text Value;
        public ParticleSystem[] _particles;
       
    }

    public List<StarGarageItem> StarItems;

    private class StarUpgradeItem
    {
        public int countUpgrade;
        public ETypeStarEffect type;
        public StarGarageItem StarObject;

        public StarUpgradeItem(int countUpgrade, ETypeStarEffect type, StarGarageItem StarObject)
        {
            this.countUpgrade = countUpgrade;
            this.type = type;
            this.StarObject = StarObject;
        }
    }

    private List<StarUpgradeItem> _starsUpg = new List<StarUpgradeItem>();
    private System.Collections.IEnumerator _showPlayUpgrade;

    [SerializeField] private Image[] _imagesUpg;
    [SerializeField] private ParticleSystem[] _particleUpg;
    [SerializeField] private Color _greenColor;
    [SerializeField] private Color _defaultColor;
    [SerializeField] private Animator[] _animators;
    [SerializeField] private CanvasGroup[] _canvas;
    [SerializeField] private float _timeUpUpg = 0.25f;

    private void Start()
    {
        SetStarProgress(ProgressCokies.progressGame.choosenCar);
    }

    public void EnableObject()
    {
        gameObject.SetActive(true);
    }

    public void SetStarProgress(int indexCar)
    {
        // The same index selects the car in both the saved shop list and the upgrade config.
        ProgressCokies.Shop.Car pCar = ProgressCokies.shop.cars[indexCar];
        var config = ConfigLoader.CarUpgrade.Cars[indexCar];

        if (pCar.bought)
        {
            for (int i = 0; i < StarItems.Count; i++)
            {
                StarItems[i].ActiveGo.SetActive(false);
                for (int j = 0; j < StarItems[i]._particles.Length; j++)
                {
                    StarItems[i]._particles[j].gameObject.SetActive(false);
                }
            }
            // _particleUpg, _animators and _canvas are read with the same index, so each must be
            // at least as long as _imagesUpg.
            for (int i = 0; i < _imagesUpg.Length; i++)
            {
                _imagesUpg[i].fillAmount = 0.0f;
                _imagesUpg[i].color = _defaultColor;
                _particleUpg[i].gameObject.SetActive(false);
                _animators[i].enabled = false;
                _canvas[i].alpha = 1.0f;
            }
            int countStars = Helpers.GetPlayerStar(indexCar);
            CalculationUpgrades(config);

            for (int i = 0; i < config.StarsEffects.Count; i++)
            {
                // Each config effect type needs a matching StarItems entry; otherwise Find returns
                // null and item.type throws.
                var item = StarItems.Find(w => w.type == config.StarsEffects[i].type);

                switch (item.type)
                {
                    case ETypeStarEffect.Health:
                        // Health values are fractions: 0.25 shows "+25%". Rocket values are
                        // truncated, so 2.7 shows "+2".
                        item.Value.text = "+" + (config.StarsEffects[i].value * 100.0f).ToString() + "%";
                        break;
                    case ETypeStarEffect.Nitro:
                        item.Value.text = "+";
                        break;
                    case ETypeStarEffect.Rocket:
                        item.Value.text = "+" + ((int)config.StarsEffects[i].value).ToString();
                        break;

                    case ETypeStarEffect.Driver: break;
                    default: break;
                }
            }

            // Items for the first countStars effects are activated in config order, so countStars
            // must not exceed StarsEffects.Count.
            for (int i = 0; i < countStars; i++)
            {
                var type = config.StarsEffects[i];
                var item = StarItems.Find(w => w.type == type.type);
                item.ActiveGo.SetActive(true);
            }
            int countUpgrades = pCar.CountUpgrades;
            for (int i = 0; i < _imagesUpg.Length; i++)
            {
                // A bar is filled only below both counts: with CountUpgrades 3 and showUpgrade 1,
                // only bar 0 is filled, and bars 1 and 2 are animated below.
                _imagesUpg[i].fillAmount = i >= countUpgrades || i >= pCar.showUpgrade ? 0f : 1;
            }
            if (pCar.showUpgrade != pCar.CountUpgrades)
            {
                _showPlayUpgrade = AnimationUpUpgrade(pCar.showUpgrade, pCar.CountUpgrades);
                StartCoroutine(_showPlayUpgrade);

                // Recording the count stops the next call from replaying the animation.
                pCar.showUpgrade = pCar.CountUpgrades;
            }
            {
                var upgrades = ProgressCokies.shop.upgrades.FindAll(w => w.car == indexCar);
                for (int i = 0; i < upgrades.Count; i++)
                {
                    // Upgrades for this car found in the shop list highlight the bars after
                    // CountUpgrades; with CountUpgrades 2 and one entry, bar 2 turns green.
                    NextUpgrage(pCar.CountUpgrades + i);
                }
            }

            if (pCar.showStars != countStars)
            {
                pCar.showStars = countStars;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void CalculationUpgrades(CarUpgreding config)
    {
        // Each star's count is its gap from the previous StarsPosition: positions 2, 5, 9 give 2,
        // 3, 4. StarsPosition must be at least as long as StarsEffects.
        _starsUpg = new List<StarUpgradeItem>();

        for (int i = 0; i < config.StarsEffects.Count; i++)
        {
            var item = StarItems.Find(w => w.type == config.StarsEffects[i].type);
            int count = 0;
            if (i == 0)
            {
                count = config.StarsPosition[i];
            }
            else
            {
                count = config.StarsPosition[i] - config.StarsPosition[i - 1];
            }

            _starsUpg.Add(new StarUpgradeItem(count, config.StarsEffects[i].type, item));
        }
    }

    public void NextUpgrage(int idUpgrade)
    {
        // Each array is bounds-checked on its own, so an out-of-range id is skipped.
        if (idUpgrade < _imagesUpg.Length)
        {
            _imagesUpg[idUpgrade].color = _greenColor;
            _imagesUpg[idUpgrade].fillAmount = 1.0f;
        }
        if (idUpgrade < _animators.Length)
        {
            _animators[idUpgrade].enabled = true;
        }
    }

    private System.Collections.IEnumerator AnimationUpUpgrade(int start, int finish)
    {
        float currentTime = 0.0f;
        float value = 0.0f;
        // Bars fill one after another from start up to finish-1; each takes _timeUpUpg seconds,
        // and Lerp's clamp leaves it exactly full. Bars past _imagesUpg are skipped, and the loop
        // runs zero times when start is not below finish.
        for (int i = start; i < finish; i++)
        {
            currentTime = 0.0f;
            if (i < _imagesUpg.Length)
            {
                _particleUpg[i].gameObject.SetActive(true);

                while (currentTime < _timeUpUpg)
                {
                    currentTime += Time.deltaTime;
                    value = Mathf.Lerp(0.0f, 1.0f, currentTime / _timeUpUpg);

                    _imagesUpg[i].fillAmount = value;

                    yield return new WaitForEndOfFrame();
                }
            }
        }

        yield return null;
    }

    public void ChangeCar()
    {
        // Bars stopped mid-animation keep their partial fill.
        if (_showPlayUpgrade != null)
        {
            StopCoroutine(_showPlayUpgrade);
        }

        for (int i = 0; i < StarItems.Count; i++)
        {
            for (int j = 0; j < StarItems[i]._particles.Length; j++)
            {
                StarItems[i]._particles[j].gameObject.SetActive(false);
            }
        }

        for (int j = 0; j < _particleUpg.Length; j++)
        {
            _particleUpg[j].gameObject.SetActive(false);
        }
    }

    public void DisableStarsEffect()
    {
        this.gameObject.SetActive(false);
    }
}
