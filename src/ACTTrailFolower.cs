/*
 * Makes this object copy a target transform's position and rotation every frame once Target is
 * assigned. When the target goes inactive, it waits the trail's lifetime so the trail can fade and
 * then disables itself. OnDisable clears the state so the object can be assigned a new target.
 */
using UnityEngine;


public class ACTTrailFolower : MonoBehaviour {
    public TrailRenderer trail;
    [SerializeField]
    private Transform pos;

    public bool particleEnable;

    private Quaternion startRotation;


    // Use this for initialization
    void Start () {
        startRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
        if(!particleEnable)
            return;
        transform.position = pos.position;
        // The rotation captured in Start is kept as a fixed offset in front of the target's
        // rotation.
        transform.rotation = startRotation* pos.rotation;
        CheckTransform();
	}
    /// <summary>
    /// The flag makes sure only one Deactivate is scheduled while the target stays inactive;
    /// OnDisable clears it.
    /// </summary>
    private bool deactivating;
    private void CheckTransform()
    {
        var check = pos.gameObject.activeInHierarchy;
        if (check == false && !deactivating)
        {
            deactivating = true;
            Invoke("Deactivate", trail.time);
        }
    }
    void Deactivate()
    {
        gameObject.SetActive(false);
    }
    void OnDisable()
    {
        particleEnable = false;
        deactivating = false;
        pos = null;
    }
    public Transform Target 
    {
        set { pos = value; particleEnable = true; }
    }
}
