/*
 * Shows a "collected/required" blueprint counter for the car at _indexBluePrint. The count comes
 * from saved shop progress and the requirement from the upgrade config. Update polls the saved
 * count every frame and redraws only when it changes, while the requirement is reloaded only in
 * Start and OnEnable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIShopItemBluePrint : MonoBehaviour
{
    [SerializeField]
    private int _indexBluePrint;

    [SerializeField]
    private Image _progressBar;

    [SerializeField]
    private Text _counter;

    private int _lastCoint;

    private int _maxCount;

    public void Start()
    {
        _lastCoint = ProgressCokies.shop.cars[_indexBluePrint].bluePrint;
        _maxCount = ConfigLoader.CarUpgrade.Cars[_indexBluePrint].CountBluePrint;
        SetRes(_lastCoint, _maxCount);
    }

    public void OnEnable()
    {
        _lastCoint = ProgressCokies.shop.cars[_indexBluePrint].bluePrint;
        _maxCount = ConfigLoader.CarUpgrade.Cars[_indexBluePrint].CountBluePrint;
        SetRes(_lastCoint, _maxCount);
    }

    public void SetRes(int count, int max)
    {
        // For 3 collected of 10 required, the text reads "3/10".
        _counter.text = String.Format("{0}/{1}", count, max);
    }

    public void Update()
    {
        if (_lastCoint != ProgressCokies.shop.cars[_indexBluePrint].bluePrint)
        {
            _lastCoint = ProgressCokies.shop.cars[_indexBluePrint].bluePrint;
            SetRes(_lastCoint, _maxCount);
        }
    }
}
