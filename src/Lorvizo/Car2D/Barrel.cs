/*
 * A value tank between 0 and MaxValue. Use(true) drains UsageValue per second of the frame; with
 * Restore on, a frame without use refills it at MaxValue per RestoreTime seconds. OnValueChange
 * gets every new value.
 */
using System;
using UnityEngine;

namespace Lorvizo.Car2D
{
    public class Barrel : MonoBehaviour
    {
        public float UsageValue;
        public bool Restore;
        public float RestoreTime;
        public Action<float> OnValueChange;

        private float _value;
        private float _maxValue;
        private bool _used;

        public float Value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, 0, _maxValue);
                if (v == _value) return;
                _value = v;
                if (OnValueChange != null) OnValueChange(_value);
            }
        }

        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                // A full barrel stays full, so the first maximum set also fills it.
                bool full = _value >= _maxValue;
                _maxValue = value;
                Value = full ? value : _value;
            }
        }

        public void Use(bool use)
        {
            _used = use;
            if (use) Value -= UsageValue * Time.deltaTime;
        }

        public void Increase(float value)
        {
            Value += value;
        }

        void Update()
        {
            if (Restore && !_used && RestoreTime > 0) Value += _maxValue / RestoreTime * Time.deltaTime;
            _used = false;
        }
    }
}
