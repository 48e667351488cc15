/*
 * Holds a damage amount and an audio action for a collider; it has no behaviour of its own.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ELLETECDamageTrigger : MonoBehaviour {
	public float damage=10f;
	public Audio.Action audioAction;
}
