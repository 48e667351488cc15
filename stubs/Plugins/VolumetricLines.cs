// Stands in for Volumetric Lines (namespace VolumetricLines): src only looks the component up.
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
    }
}
