/*
 * Applies received motion values to a Rigidbody2D, using the vector layout that Cast sends:
 * velocity in x and y, angular velocity in z, plus an optional pose. Init only logs a missing Body
 * and still marks the module inited, so SetPosition checks the body itself.
 */
using UnityEngine;

namespace Lorvizo.Car2D.Modules
{
    public class Recive : Car2DModuleBase
    {

        public Rigidbody2D Body;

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
            moduleInited = true;
        }

        public void Init(Rigidbody2D _body = null)
        {
            Body = _body;
            Init();
        }

        public void SetPosition(Vector3 pos, Vector3 t)
        {
            if (!moduleEnabled)
            {
                return;
            }
            if (Body == null)
            {
                Debug.Log("target in algorithm is null");
                return;
            }

            // A zero pose vector is treated as no pose sent, so a real pose at the origin with
            // zero rotation is skipped too.
            if (t != Vector3.zero)
            {
                // Keeps the body's own z, so only x and y come from the message.
                Body.transform.localPosition = new Vector3(t.x, t.y, Body.transform.localPosition.z);
                Body.transform.localRotation = Quaternion.Euler(0, 0, t.z);
            }
            // Assigning to the Vector2 velocity drops z, which is applied as angular velocity on
            // the next line.
            Body.velocity = pos;
            Body.angularVelocity = pos.z;
        }
    }
}
