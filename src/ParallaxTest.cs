/*
 * Resets this object's rotation to identity every frame, including in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParallaxTest : MonoBehaviour {
    private void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
