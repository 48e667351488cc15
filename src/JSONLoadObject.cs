using UnityEngine; 

// Token: 0x02000B90 RID: 2960
public class JSONLoadObject : MonoBehaviour {
}
