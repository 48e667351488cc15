/*
 * Collects enemy bodies that enter this object's sphere trigger and keeps firing the linked
 * launcher at them. An endless coroutine walks the collected list, fires at each active entry and
 * waits cooldown after every shot. It waits cooldown once more after each full pass, so an empty
 * list is checked again every cooldown seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class ACTRocketZone : MonoBehaviour {
    public ACTRocketLauncher launcher;
    public float cooldown = 0.3f;
    private List<Transform> rigids = new List<Transform>();

    private void Start(){
        StartCoroutine(CheckLaunchers());
    }

    private System.Collections.IEnumerator CheckLaunchers(){
        while( true ){
            for (int i = 0; i < rigids.Count; i++){
                if (rigids[i].gameObject.activeSelf){
                    // Every rocket gets a snapshot of the whole list as its candidates, with the
                    // current entry as its first target.
                    launcher.Fire(rigids.ToArray(), rigids[i]);
                    yield return new WaitForSeconds(cooldown);
                }
            }
            yield return new WaitForSeconds(cooldown);
        }
    }

    private void OnTriggerEnter(Collider other){
        Rigidbody rigid = other.attachedRigidbody;
        // Contains keeps each body once, even when it has several colliders that enter separately.
        if (rigid.gameObject.CompareTag("Enemy") && !rigids.Contains(rigid.transform)){
            rigids.Add(rigid.transform);
        }
    }
}
