/*
 * Spawns a pooled rocket at the launcher's position and rotation and copies the launcher's tuning
 * values onto its missile component. It then grows the launcher back from zero to full scale over
 * half a second. Fire is the only entry point, and each call starts its own scaling coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ACTRocketLauncher : MonoBehaviour {
    public int upgrade;
    public float homming;
    public float speed;
    public float damage;
    public float timeDelay;
    public int charges;
    public float speedCorrection = 50;
    public string[] doNotTouch = new string[] { "Player", "Support" };
    public string lowPriority = "EnemyStatic";

    public void Fire(Transform[] possibleTargets, Transform currentTarget, int dir = 0){
        // The pool is asked for variant upgrade + 1, so upgrade 0 requests rocket variant 1.
        GameObject go = Pool.RocketMissile(upgrade + 1, transform.position);
        go.SetActive(true);
        go.transform.rotation = transform.rotation;
        ACTMissileRocket missile = go.GetComponent<ACTMissileRocket>();
        missile.damage = damage;
        missile.speed = speed;
        missile.Homing = homming;
        missile.possibleTargets = possibleTargets;
        missile.speedCorrection = speedCorrection;
        missile.lowPriority = lowPriority;
        // The tags are appended to the missile's existing list rather than replacing it.
        foreach (string s in doNotTouch) missile.doNotTouch.Add(s);
        missile.needDir = dir;
        missile.target = currentTarget;
        StartCoroutine(SetRocket());
    }

    private System.Collections.IEnumerator SetRocket(){
        float maxTime = 0.5f;
        float time = 0;
        while( time < maxTime){
            time += Time.deltaTime;
            // The scale follows time / maxTime: after 0.25 s it is 0.5, and it reaches 1 on the
            // frame time passes 0.5 s.
            transform.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,time/maxTime);
            yield return new WaitForEndOfFrame();
        }
    }
}
