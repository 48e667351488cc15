/*
 * Pushes a list of 3D rigidbodies backward along this object's forward axis while a capacity kept
 * in a Barrel lasts. UsePower sets or clears isUsed. FixedUpdate then applies the force on each
 * physics step while isUsed is true, and reports the use state to the barrel on every step. Init
 * sets the barrel limits from the public settings and fills Capacity. UsePowerImmediately copies
 * the barrel value back into Capacity after each push.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Lorvizo.Car2D.Modules.Interfaces;
using Lorvizo.Car2D;

namespace Lorvizo.Car2D.Modules
{
    [System.Serializable]
    public class Power : Car2DModuleBase, IPowerModule
    {
        public List<Rigidbody> Body = new List<Rigidbody>();
        public ForceMode ForceMode;
        public float PowerValue;
        public float Angle;
        public float UsageValue = 1f;
        public float MaxCapacity;
        public float Capacity;
        public bool Restore;
        public float RestoreTime = 1f;
        private bool isUsed;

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

        Vector3 powerDirection
        {
            // Every body is pushed along the negative forward axis of this module's transform, not
            // along its own axis.
            get { return Body[0] != null ? -transform.forward : Vector3.zero; }
        }

        float Radian
        {
            get { return Angle * 30; }
        }

        public override void onModuleEnable()
        {

        }

        public override void onModuleInited()
        {
        }

        public override void Init()
        {
            if (Body == null)
            {
                Debug.LogError("To init this module you need to select bodyes in inspector ,or set them as parameters of Init method");
                return;
            }
            barrel.MaxValue = MaxCapacity;
            Capacity = MaxCapacity;
            barrel.Restore = Restore;
            barrel.RestoreTime = RestoreTime;
            barrel.UsageValue = UsageValue;
            moduleInited = true;
        }

        public virtual void Init(List<Rigidbody> bodyes, Action<float> callback = null)
        {
            Body = bodyes;
            barrel.OnValueChange = callback;
            Init();
        }

        public void UpdateModuleValue(float coefficient)
        {
            if (!moduleInited)
            {
                Debug.LogError("This module is't inite or enabled, please check this states and than use UpdateModuleValue.");
                return;
            }
            // The coefficient is scaled by 100 and the barrel refilled, so 0.8 gives a maximum and
            // value of 80.
            barrel.MaxValue = coefficient * 100;
            barrel.Value = coefficient * 100;
        }

        public virtual void UsePower(bool _isUse)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use UsePower.");
                return;
            }
            // isUsed is cleared first so every early return below leaves the power off.
            isUsed = false;

            if (!_isUse) return;

            if (Body == null)
            {
                Debug.LogError(this.GetType() + " no rigidBody!");
                return;
            }
            // Less than one frame's usage left counts as empty. UsageValue 1 with a 0.02 s frame
            // needs 0.02, so a value of 0.01 is zeroed and the power stays off.
            if (Math.Abs(barrel.Value) < barrel.UsageValue * Time.deltaTime)
            {
                barrel.Value = 0;
                return;
            }

            isUsed = _isUse;
        }

        public virtual void FixedUpdate()
        {
            if (isUsed && Math.Abs(barrel.Value) < barrel.UsageValue * Time.deltaTime)
            {
                isUsed = false;
            }
            if (isUsed)
            {
                UsePowerImmediately();
            }

            // Called on every physics step, passing false when the power is idle.
            barrel.Use(isUsed);
        }

        public virtual void UsePowerImmediately()
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use UsePowerImmediately.");
                return;
            }
            for (int i = 0; i < Body.Count; i++)
            {

                // Multiplying by mass gives every body the same acceleration whatever its mass.
                // Multiplying by Time.timeScale scales the push with game speed, halving it at
                // 0.5.
                Body[i].AddForce(powerDirection * PowerValue * Body[i].mass * Time.timeScale, ForceMode);
            }
            // Capacity follows the barrel only on steps when force is applied.
            Capacity = barrel.Value;
        }

        public virtual void Increase(float value)
        {
            if (!moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use Increase.");
                return;
            }
            barrel.Increase(value);
        }

        public float PowerPercents
        {
            // For example, a value of 40 of 80 gives 0.5.
            get { return barrel.Value / barrel.MaxValue; }
            set { barrel.Value = _barrel.MaxValue * value; }
        }

        public bool Restoring
        {
            // Keeps the public field and the barrel setting in step.
            set { Restore = value; barrel.Restore = Restore; }
        }

        public bool IsUsing
        {
            get { return isUsed; }
        }
    }
}
