/*
 * Stationary enemy that takes full damage from any impact.
 */
using UnityEngine;

public class CONEnemyStatic : CONEnemyControllerBase
{


    /// <summary>
    /// Skips the ram scaling in the base and reports type None, so these kills never count as Ram
    /// kills in Dead.
    /// </summary>
    public override void SetImpulseDamage(float damage, Vector3 center)
    {
        // добавили чтоб препятствия разламывались при любом столкновении.
            SetDamage(damage, ACTDamageObject.eTypeDamage.None);
    }
}
