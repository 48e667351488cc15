/*
 * Publishes the body's motion through CastPosEvent, at most SendingRate times per second of the
 * time passed to UpdateModule. The first vector carries velocity in x and y and angular velocity
 * in z. The second carries local x, y and z rotation in degrees when isPos is true, and is zero
 * otherwise; Recive.SetPosition reads the same layout.
 */
using UnityEngine;

namespace Lorvizo.Car2D.Modules
{
    public class Cast : Car2DModuleBase
    {
        public Rigidbody2D Body;
        public float SendingRate = 10;

        public delegate void CastPosDelegate(Vector3 pos, Vector3 pos2);

        float elapsedTime = 0;

        bool isPos = false;
        Vector3 last = new Vector3();
        public event CastPosDelegate CastPosEvent;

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
                Debug.LogError("Body rigidbody has not been seted in inspector, please select body rigidbody or send it like parameter in init.");
            }

            // The empty handler keeps the event non-null so CastPos can raise it without a null
            // check. Each Init call adds one more copy.
            CastPosEvent += CastEmptyReceiver;
            moduleInited = true;
        }

        public void Init(Rigidbody2D _body = null)
        {
            Body = _body;
            Init();
        }

        public void UpdateModule(float __dt)
        {
            if (!moduleEnabled)
            {
                return;
            }
            elapsedTime += __dt;
            // With SendingRate 10 the interval is 0.1 s, so with 0.02 s steps the event fires
            // about every fifth call. Resetting to 0 drops any overshoot instead of carrying it
            // over.
            float updateTime = 1f / SendingRate;
            if (elapsedTime < updateTime) return;
            elapsedTime = 0;
            CastPos();
        }

        void CastEmptyReceiver(Vector3 v, Vector3 f)
        {
        }

        void CastPos()
        {
            Vector3 pos = new Vector3(Body.velocity.x, Body.velocity.y, Body.angularVelocity);
            Vector3 pos2 = Vector3.zero;
            if (isPos)
            {
                pos2 = new Vector3(Body.transform.localPosition.x, Body.transform.localPosition.y, Body.transform.localRotation.eulerAngles.z);
            }

            CastPosEvent(pos, pos2);
        }
    }
}
