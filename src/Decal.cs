/*
 * Marks a decal object, whose placement DecalBase records and restores.
 */
using UnityEngine;

public class Decal : MonoBehaviour
{
}
