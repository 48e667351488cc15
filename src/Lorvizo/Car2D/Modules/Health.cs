/*
 * Keeps car health in a Barrel and copies it into HealthValue after every change through
 * OnHealthChange. Init sets the barrel maximum from MaxHealth and fills HealthValue.
 * Init(Action<float>) attaches a listener to the barrel's OnValueChange first, which avoids the
 * warning in Init. HealthProgress divides by MaxHealth, which UpdateModuleValue keeps equal to the
 * barrel maximum.
 */
using UnityEngine;
using System;
using Lorvizo.Car2D.Modules.Interfaces;
using Lorvizo.Car2D;

namespace Lorvizo.Car2D.Modules
{
    [System.Serializable]
    public class Health : Car2DModuleBase, IHealthModule
    {
        public float MaxHealth;
        public float HealthValue;
        public bool Restore;
        public float RestoreTime;

        private Barrel _barrel;
        private Barrel barrel
        {
            get
            {
                if (_barrel == null)
                {
                    _barrel = gameObject.AddComponent<Barrel>();
                }
                return _barrel;
            }
        }

        public override void onModuleEnable()
        {

        }

        public override void onModuleInited()
        {
        }

        public override void Init()
        {
            if (barrel.OnValueChange == null)
            {
                Debug.LogWarning("Health module have been inited, but nobody check's changes of value.");
            }
            barrel.MaxValue = MaxHealth;
            HealthValue = MaxHealth;
            barrel.Restore = Restore;
            barrel.RestoreTime = RestoreTime;
            moduleInited = true;

        }

        public virtual void Init(Action<float> healthChange)
        {
            barrel.OnValueChange = healthChange;
            Init();
        }

        public virtual void UpdateModuleValue(float hpsetings)
        {
            if (!moduleInited)
            {
                Debug.LogWarning("This module is't inite, please check this state and than use Break.");
                return;
            }
            barrel.MaxValue = hpsetings;
            MaxHealth = hpsetings;
            OnHealthChange();
        }

        public virtual void OnHealthChange()
        {
            // UpdateModuleValue reaches here without its own enabled check, so on a disabled
            // module it logs this and HealthValue keeps its old value.
            if (!moduleEnabled)
            {
                Debug.LogWarning("This module is't enabled, please check this state and than use OnHealthChange.");
                return;
            }
            HealthValue = barrel.Value;
        }

        public virtual void IncreaseHealth(int addhealth)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use IncreaseHealth.");
                return;
            }

            // addhealth is a percentage of the barrel maximum: a maximum of 200 and addhealth 10
            // give 200 / 100 * 10 = 20 health.
            ChangeHealth(barrel.MaxValue / 100 * addhealth);
        }

        public virtual void ChangeHealth(float dmg)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use ChangeHealth.");
                return;
            }
            // dmg is a signed change, negative for damage, and the result stays between 0 and the
            // maximum. A value of 30 with dmg -50 gives 0; a value of 190 with dmg 20 and maximum
            // 200 gives 200.
            barrel.Value = Mathf.Clamp(barrel.Value + dmg, 0, barrel.MaxValue);
            OnHealthChange();
        }

        public float HealthProgress
        {
            get { return HealthValue / MaxHealth; }
        }
    }
}
