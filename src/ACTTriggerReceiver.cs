/*
 * Applies damage from DamageTrigger colliders through the linked damage object. A counter tracks
 * how many triggers and collisions are currently touching, and damage is dealt only when that
 * count goes from zero to one. Overlapping or lingering contacts therefore hit once until all of
 * them have ended.
 */
using UnityEngine;

public class ACTTriggerReceiver : MonoBehaviour {
    public CONDamageActor damageObj;
    /// <summary>
    /// One counter is shared by the trigger and collision callbacks, and each enter/exit pair
    /// changes it by +1/−1.
    /// </summary>
    private int colissions;

    private void OnTriggerEnter(Collider other){
        if (other.CompareTag("DamageTrigger")){
            colissions++;
            // For example, entering A gives 1 and deals damage; entering B gives 2 and deals none;
            // leaving both gives 0, so the next entry deals damage again.
            if (colissions == 1){
                SetDamage(other);
            }
        }
    }

    private void OnCollisionEnter(Collision other){
        if (other.collider.CompareTag("DamageTrigger")){
            colissions++;
            if (colissions == 1){
                SetDamage(other.collider);
            }
        }
    }

    private void SetDamage(Collider other){
        ELLETECDamageTrigger dmgTrigger = other.GetComponent<ELLETECDamageTrigger>();
        float dmg = dmgTrigger.damage;
        damageObj.SetDamage(dmg, ACTDamageObject.eTypeDamage.None);
        // Audio plays only when the trigger has an action configured.
        if (dmgTrigger.audioAction != Audio.Action.None){
            MusicManager.PlayAudio(dmgTrigger.audioAction, 1, false);
        }
    }

    private void OnCollisionExit(Collision other){
        if (other.collider.CompareTag("DamageTrigger")){
            colissions--;
        }
    }

    private void OnTriggerExit(Collider other){
        if (other.CompareTag("DamageTrigger")){
            colissions--;
        }
    }
}
