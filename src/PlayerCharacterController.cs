using UnityEngine;

/// <summary>
/// Moves the cat on the ground plane by the input that PlayerInput hands it and carries one item at
/// a time. After Disable it drops what it holds and ignores all input.
/// </summary>
public class PlayerCharacterController : MonoBehaviour
{
    [SerializeField]
    private float speed = 5;

    [SerializeField]
    private float reach = 2;

    [SerializeField]
    private float putDownDistance = 1;

    // Local to the cat: up and forward.
    [SerializeField]
    private Vector3 throwForce = new Vector3(0, 4, 8);

    private Vector3 move;
    private Item heldItem;

    public void Init(Material material)
    {
        GetComponent<MeshRenderer>().material = material;
    }

    public void Move(Vector3 direction)
    {
        move = direction;
    }

    // Update is called once per frame
    void Update()
    {
        if (move.sqrMagnitude > 0)
        {
            transform.position += move * speed * Time.deltaTime;
            transform.rotation = Quaternion.LookRotation(move, Vector3.up);
        }

        if (heldItem)
        {
            heldItem.transform.position = transform.position + transform.rotation * heldItem.GetOffset();
        }
    }

    /// <summary>
    /// Puts the held item down in front, or else picks up the nearest free item within reach.
    /// </summary>
    public void PickUp()
    {
        if (!enabled)
            return;

        if (heldItem)
        {
            heldItem.PutDown(transform.position + transform.forward * putDownDistance);
            heldItem = null;
            return;
        }

        float nearest = reach;
        foreach (Item item in GameManager.instance.items)
        {
            float dist = Vector3.Distance(transform.position, item.transform.position);
            // Items that another cat holds are on the ItemsHeld layer.
            if (dist < nearest && item.gameObject.layer != LayerMask.NameToLayer("ItemsHeld"))
            {
                nearest = dist;
                heldItem = item;
            }
        }

        if (heldItem)
        {
            heldItem.PickedUp(transform);
        }
    }

    public void Throw()
    {
        if (!enabled || !heldItem)
            return;

        heldItem.Thrown(transform.rotation * throwForce);
        heldItem = null;
    }

    public void Disable()
    {
        if (heldItem)
        {
            heldItem.PutDown(heldItem.transform.position);
            heldItem = null;
        }
        enabled = false;
    }
}
