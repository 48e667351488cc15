using UnityEngine;
/// <summary>
/// allows to set new or read position of this element
/// </summary>
[ExecuteInEditMode]
public class PositionComponent : MonoBehaviour
{
    [SerializeField]
    private float x, y, z;
    /// <summary>
    /// to set the position of this element and read
    /// </summary>
    public Vector3 Position { get { return new Vector3(x, y, z); } set { x = value.x; y = value.y; z = value.z; } }

    void Awake()
    {
        x = transform.position.x;
        y = transform.position.y;
        z = transform.position.z;
        
    }

    void LateUpdate()
    {

        transform.position = new Vector3(x, y, z);
    }
}
