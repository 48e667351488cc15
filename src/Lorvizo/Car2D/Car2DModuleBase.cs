/*
 * Base of the Car2D modules. A module is Init-ed by its owner and counts as enabled while its
 * component is; setting moduleInited or moduleEnabled to true calls onModuleInited or onModuleEnable.
 */
using UnityEngine;

namespace Lorvizo.Car2D
{
    public abstract class Car2DModuleBase : MonoBehaviour
    {
        private bool _inited;
        private bool _enabled;

        public bool moduleInited
        {
            get { return _inited; }
            protected set
            {
                _inited = value;
                if (value) onModuleInited();
            }
        }

        public bool moduleEnabled
        {
            get { return _enabled; }
            protected set
            {
                _enabled = value;
                if (value) onModuleEnable();
            }
        }

        void OnEnable()
        {
            moduleEnabled = true;
        }

        void OnDisable()
        {
            moduleEnabled = false;
        }

        public abstract void Init();

        public virtual void onModuleInited()
        {
        }

        public virtual void onModuleEnable()
        {
        }
    }
}
