using UnityEngine;

public class AnimationAutoDeactivator : MonoBehaviour{

    private float time;
    public Animator anim;
    public GameObject go;

    // Use this for initialization
    void OnEnable() {
        time = 0;
    }
	
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        if(time > anim.GetCurrentAnimatorStateInfo(0).length){
            if(go == null){
                gameObject.SetActive(false);
            }else{
                go.SetActive(false);
            }
        }
	}
}
