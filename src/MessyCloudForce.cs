/*
 * Lets a trigger under the cloud launch items it touches while the cloud is active.
 */
using UnityEngine;

public class MessyCloudForce : MonoBehaviour
{
    [SerializeField]
    private float forceMultiplier = 10;

    private MessyCloud messyCloud;

    void Start()
    {
        // Expects the parent object to carry the MessyCloud.
        messyCloud = transform.parent.GetComponent<MessyCloud>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (messyCloud.active)
        {
            try
            {
                // Colliders without an Item are skipped through the caught exceptions.
                other.GetComponent<Item>().Explode(Utils.GetPointOnUnitSphereCap(Vector3.up, 90) * forceMultiplier);
            }
            catch(MissingComponentException)
            {
            }
            catch(System.NullReferenceException)
            {
            }
        }
    }
}
