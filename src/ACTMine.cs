/*
 * Mine that waits for a collider whose own tag or an ancestor's is in collideWithTags to enter its
 * sphere trigger. It then waits _activateTime seconds through Invoke, deactivates and calls
 * Generate. The deactivating flag lets only the first matching contact schedule this.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(SphereCollider))]
public class ACTMine : CONActor
{
    [SerializeField]
    private float _activateTime;

    [SerializeField]
    private string[] collideWithTags;

    private bool deactivating;
    private SphereCollider col;

    public override void Awake()
    {
        base.Awake();
        // Because of ExecuteInEditMode this also runs in the editor; outside play mode it forces
        // the sphere collider to be a trigger.
        if (!Application.isPlaying)
        {
            this.col = base.GetComponent<SphereCollider>();
            this.col.isTrigger = true;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        bool flag = false;
        for (int i = 0; i < this.collideWithTags.Length; i++)
        {
            if (this.HasParentTag(this.collideWithTags[i], col.transform))
            {
                flag = true;
                break;
            }
        }
        if (flag && !this.deactivating)
        {
            base.Invoke("Deactivating", this._activateTime);
            this.deactivating = true;
        }
    }

    private void Deactivating()
    {
        base.gameObject.SetActive(false);
        Generate();
    }

    /// <summary>
    /// Checks the transform itself first, then each ancestor up to the root.
    /// </summary>
    private bool HasParentTag(string tag, Transform t)
    {
        Transform parent = t;
        if (parent.tag == tag)
        {
            return true;
        }
        while (parent.parent != null)
        {
            if (parent.parent.tag == tag)
            {
                return true;
            }
            parent = parent.parent;
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        if (this.col == null)
        {
            this.col = base.GetComponent<SphereCollider>();
        }
        Gizmos.color = new Color(1f, 0.6f, 0f);
        // Draws the collider's local, unscaled radius around the object's position.
        Gizmos.DrawWireSphere(base.transform.position, this.col.radius);
    }
}
