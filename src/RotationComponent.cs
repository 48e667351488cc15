/*
 * Spins a Rigidbody about a Z axis in every physics step while isRotating is set. Dynamic bodies
 * get their angularVelocity set, and kinematic bodies are turned with MoveRotation. With
 * localRotation on, a dynamic body spins about its own forward axis instead of world Z. The same
 * field is read as radians per second on the dynamic path and as degrees per step on the kinematic
 * path.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RotationComponent : MonoBehaviour 
{
	public bool isRotating = true;
	public float angularVelocity = 0f;
	public bool localRotation = false;
	private Rigidbody rigid;

    private void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

	void FixedUpdate ()
	{
		if (!isRotating)
			return;
		
		if (localRotation)
		{
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity =  Quaternion.FromToRotation(Vector3.forward, transform.forward) * new Vector3(0f, 0f, angularVelocity);
			}
			else
			{
				rigid.MoveRotation(rigid.rotation * Quaternion.Euler(new Vector3(0f,0f, angularVelocity)));
			}
		}
		else 
		{
			if (!rigid.isKinematic)
			{
				rigid.angularVelocity = new Vector3(0f,0f, angularVelocity);
			}
			else
			{
				rigid.MoveRotation(rigid.rotation * Quaternion.Euler(Quaternion.FromToRotation(Vector3.forward, transform.forward) * new Vector3(0f, 0f, angularVelocity)));
			}
		}
	}
}
