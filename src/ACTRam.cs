/*
 * Deals ramming damage on collision. The side of this vehicle that was hit picks a coefficient,
 * which scales the relative collision speed; if the result passes a threshold, the other body's
 * IDamageItem takes impulse damage. The def values are used only when CalculateCoofDamage is asked
 * for Defend.
 */
using System;
using UnityEngine;

public class ACTRam : MonoBehaviour
{
    [Range(0, 1f)]
    public float dmgForw;
    [Range(0, 1f)]
    public float dmgBack;
    [Range(0, 1f)]
    public float dmgOther;

    [Range(0, 1f)]
    public float defForw;
    [Range(0, 1f)]
    public float defBack;
    [Range(0, 1f)]
    public float defOther;

    [Range(0, 90)]
    public float angleInteraction = 30;

    public float ramPower = 20;

    public enum ImpulseType
    {
        Damage,
        Defend
    }

    private void OnCollisionEnter(Collision col)
    {
        Vector3 contactVector = col.contacts[0].point;
        IDamageItem enemyDamageItem = col.collider.GetComponentInParent<IDamageItem>();

        if (enemyDamageItem != null)
        {
            var dmgCoof = CalculateCoofDamage(contactVector, transform.position, ImpulseType.Damage);
            // Relative speed 10, ramPower 20 and coefficient 0.5 give 10 * 0.2 * 0.5 = 1, above
            // 0.5, so 25 damage is sent; at speed 4 the value is 0.4 and nothing happens.
            var impulseValue = col.relativeVelocity.magnitude * ramPower/100 * dmgCoof;
            if (impulseValue >0.5f)
                enemyDamageItem.SetImpulseDamage(impulseValue * 25f, contactVector);
        }
    }

    public float CalculateCoofDamage(Vector3 contact, Vector3 center, ImpulseType type)
    {
        var normal = Vector3.zero;
        var dir = contact - center;
        normal = dir.normalized;

        // The front is local minus forward: below angleInteraction picks the forward value, above
        // 180 minus it the back value, otherwise the other value; with 30, a 100 degree contact is
        // a side hit.
        var angle = Vector3.Angle(normal, -transform.forward);
        float dmgCoof = 0;
        if (angle < angleInteraction)
        {
            dmgCoof = type == ImpulseType.Damage ? dmgForw : defForw;
        }
        else if (angle > (180 - angleInteraction))
        {
            dmgCoof = type == ImpulseType.Damage ? dmgBack : defBack;
        }
        else
        {
            dmgCoof = type == ImpulseType.Damage ? dmgOther : defOther;
        }


        return dmgCoof;
    }


    private void OnDrawGizmosSelected()
    {
        Vector3 upSide;

        // The lines show the cone edges, angleInteraction tilted about x and y and mirrored, each
        // 10 units long through the centre.
        upSide = Quaternion.Euler(this.transform.eulerAngles + Vector3.right * this.angleInteraction) * (Vector3.forward);

        Vector3 sideSide;

        sideSide = Quaternion.Euler(this.transform.eulerAngles + Vector3.up * this.angleInteraction) * (Vector3.forward);

        Gizmos.color = Color.magenta;

        Gizmos.DrawLine(this.transform.position - (upSide * 5f), this.transform.position + (upSide * 5f));
        Gizmos.DrawLine(this.transform.position - (Vector3.Reflect(upSide, Vector3.up) * 5f), this.transform.position + (Vector3.Reflect(upSide, Vector3.up) * 5f));

        Gizmos.DrawLine(this.transform.position - (sideSide * 5f), this.transform.position + (sideSide * 5f));
        Gizmos.DrawLine(this.transform.position - (Vector3.Reflect(sideSide, this.transform.right) * 5f), this.transform.position + (Vector3.Reflect(sideSide, this.transform.right) * 5f));
    }
}
