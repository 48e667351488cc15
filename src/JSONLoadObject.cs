using UnityEngine; 

public class JSONLoadObject : MonoBehaviour {
}
