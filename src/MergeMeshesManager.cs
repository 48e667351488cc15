/*
 * Holds a private MergeMeshes reference and does no work in Awake.
 */
using UnityEngine;

public class MergeMeshesManager : MonoBehaviour
{
    MergeMeshes meshes;

    void Awake()
    {

    }
}
