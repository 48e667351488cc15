/*
 * Drives a list of WheelColliders with motor and brake torque. Move only stores a requested
 * direction, and FixedUpdate applies it every physics step through MoveFixed. MoveFixed limits
 * torque near the speed cap, then resets the current cap and torque to the base values. NOS raises
 * those current values, and its reserve is tracked by a Barrel that is added on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorvizo.Car2D.Modules.Interfaces;
using Lorvizo.Car2D;

namespace Lorvizo.Car2D.Modules
{
    [System.Serializable]
    public class Engine : Car2DModuleBase, IEngineModule
    {
        [SerializeField]
        public float Speed;

        public float MaxSpeed;
        public float CoofBack;
        public float Torque;

        public float NOSMaxSpeed;
        public float NOSTorue;
        public float NOSMaxValue;
        public float NOSUsageValue;
        public bool NOSIsRestore;
        public float NOSRestoreTime;

        private float _currentMaxSpeed;
        private float _currentTorque;

        public List<WheelCollider> Wheels;
        private float _needTorque = 0;

        private Barrel _barrel;
        /// <summary>
        /// Adds a Barrel component on first access. Health and Power have their own such property,
        /// so every module that touches it adds a separate Barrel.
        /// </summary>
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
            if (Wheels == null)
            {
                Debug.LogError("To init this module you need to select wheels in inspector ,or set them as parameters of Init method");
                return;
            }
            // Copies the NOS settings into the barrel and seeds the current cap and torque from
            // the base values.
            barrel.MaxValue = NOSMaxValue;
            barrel.UsageValue = NOSUsageValue;
            barrel.Restore = NOSIsRestore;
            barrel.RestoreTime = NOSRestoreTime;
            _currentMaxSpeed = MaxSpeed;
            _currentTorque = Torque;
            moduleInited = true;
        }

        public void Init(List<WheelCollider> wheels)
        {
            // This overload stores the wheels and then runs the parameterless Init.
            Wheels = wheels;
            Init();
        }

        public void UpdateModuleValue(float maxSpeed)
        {
            if (!moduleInited)
            {
                Debug.LogWarning("This module has't been inited. Please init module and then update settings.");
                return;
            }
            // The new cap takes effect when MoveFixed resets the current values at the end of the
            // next physics step.
            MaxSpeed = maxSpeed;
        }

        void FixedUpdate()
        {
            // Reapplies the last direction from Move on each physics step, so torque keeps being
            // applied until Move(0) is called.
            MoveFixed(_needTorque);
        }

        public void Break(bool onoff, float value)
        {
            if (!moduleInited)
            {
                Debug.LogWarning("This module is't inite, please check this state and than use Break.");
                return;
            }
            for (int i = 0; i < Wheels.Count; i++)
            {
                // Either branch leaves brakeTorque at value when onoff is true and value is
                // nonzero, and at 0 otherwise.
                if (!onoff || value == 0)
                {
                    if (Wheels[i].brakeTorque != 0)
                    {
                        Wheels[i].brakeTorque = 0;
                        continue;
                    }
                }
                Wheels[i].brakeTorque = onoff == false ? 0 : value;
            }
        }

        public void Move(float direction)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use Move.");
                return;
            }
            _needTorque = direction;
        }

        void MoveFixed(float direction)
        {
            for (int i = 0; i < Wheels.Count; i++)
            {
                // Rpm is negated, so forward speed is -rpm. A wheel gets torque when its forward
                // speed is within the cap or the request is backward, and its backward speed is
                // within cap times CoofBack or the request is forward. Otherwise it coasts with
                // zero motor torque.
                if ((-Wheels[i].rpm <= _currentMaxSpeed) | (direction < 0))
                {
                    if ((-Wheels[i].rpm >= -(_currentMaxSpeed * CoofBack)) | (direction > 0))
                    {
                        float maxSpeed;
                        if (-Wheels[i].rpm >= 0)
                        {
                            maxSpeed = _currentMaxSpeed;
                        }
                        else
                        {
                            // Going backward the cap is scaled: a cap of 1000 with CoofBack 0.5
                            // gives 500.
                            maxSpeed = _currentMaxSpeed * CoofBack;
                        }
                        // Torque fades linearly over the last Torque rpm before the limit. With
                        // Torque 100, cap 1000, direction 1 and forward speed 950, the clamp is
                        // 950 + 100 - 1000 = 50 and motorTorque is -50. At 900 or less it is the
                        // full -100, and at 1000 it is 0.
                        Wheels[i].motorTorque = -direction * (_currentTorque - Mathf.Clamp(-direction * Wheels[i].rpm + _currentTorque - maxSpeed, 0, Mathf.Infinity));
                        continue;
                    }
                }

                Wheels[i].motorTorque = 0;
            }
            // Because of this reset a NOS boost lasts only until the end of the next step, so NOS
            // must be called again before every step to keep it.
            _currentMaxSpeed = MaxSpeed;
            _currentTorque = Torque;
        }

        public void NOS(float direction = 1)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use Move.");
                return;
            }
            // Direction blends the base and NOS values: MaxSpeed 1000, NOSMaxSpeed 1500 and
            // direction 0.5 give 1250, and direction 1 gives the full NOS values.
            _currentMaxSpeed = MaxSpeed + (NOSMaxSpeed - MaxSpeed) * direction;
            _currentTorque = Torque + (NOSTorue - Torque) * direction;
            barrel.Use(true);
        }

        public void ChangeNosPercents(float v)
        {
            // v is a fraction of NOSMaxValue, so NOSMaxValue 100 and v 0.25 add 25 to the barrel;
            // a negative v takes away.
            float amount = NOSMaxValue * v;
            barrel.Value += amount;
        }

        /// <summary>
        /// A NOSMaxValue of 0 makes this infinity or NaN.
        /// </summary>
        public float NOSProgress { get { return barrel.Value / NOSMaxValue; } }
        public float CurrentRPM
        {
            get
            {
                float sumRPM = 0;
                for (int i = 0; i < Wheels.Count; i++)
                {
                    sumRPM += Wheels[i].rpm;
                }
                // Averages the negated wheel rpm, so forward motion reads positive; an empty wheel
                // list gives NaN.
                return -sumRPM / Wheels.Count;
            }
        }
    }
}
