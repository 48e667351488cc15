/*
 * Shows a skin state by freezing an Animation clip at a chosen time and optionally playing a
 * second effect clip. The Animation comes from the inspector, from the Init(Animation) argument,
 * or from this GameObject, and the module counts as inited only once one is found.
 */
using UnityEngine;
using Lorvizo.Car2D.Modules.Interfaces;
using Lorvizo.Car2D;

namespace Lorvizo.Car2D.Modules
{
    [SerializeField]
    public class AnimatorSkiner : Car2DModuleBase, ISkinerModule
    {
        public Animation SkinChanging;

        public override void onModuleEnable()
        {
        }

        public override void onModuleInited()
        {
        }

        public override void Init()
        {
            if (SkinChanging == null)
            {
                Debug.LogWarning("You tried to init this module without skin animation, module tryed to find some animations at this G-object");
                SkinChanging = gameObject.GetComponent<Animation>();
                if (SkinChanging == null)
                {
                    Debug.LogError("To init this module you need to select skiner animation in inspector ,or set it as parameters of Init method");
                    // Returning here leaves moduleInited false, so ChangeProgres keeps refusing
                    // until an Animation is supplied.
                    return;
                }
            }

            moduleInited = true;
        }

        public virtual void Init(Animation skin)
        {
            SkinChanging = skin;
            Init();
        }

        public void ChangeProgres(float progress, string animation, string effectName = null)
        {
            if (!moduleInited || !moduleEnabled)
            {
                Debug.LogWarning("This module is't inite or enabled, please check this states and than use ChangeProgres.");
                return;
            }
            // Setting the time, then playing, sampling and stopping, poses the object at that clip
            // time without leaving the clip running. Time is in seconds, so 0.5 on a one-second
            // clip shows its midpoint.
            SkinChanging[animation].time = progress;
            SkinChanging.Play(animation);
            SkinChanging.Sample();
            SkinChanging.Stop(animation);

            if (effectName != null)
            {
                // The effect clip is restarted from its start at normal speed on every call and
                // left playing.
                SkinChanging[effectName].speed = 1;
                SkinChanging[effectName].time = 0;
                SkinChanging.Play(effectName);
            }
        }
    }
}
