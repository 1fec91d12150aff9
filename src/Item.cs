/*
 * A throwable object scored on how close it ends to its starting pose. InitItem records that pose.
 * PickedUp turns off gravity, makes the body kinematic and spawns a ghost highlight at the target;
 * while held, the item turns each frame toward the holder's facing. PutDown and Thrown restore
 * gravity, remove the ghost and play a throw sound. GetScore turns position and rotation error
 * into a score and leaves a coloured end highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


[RequireComponent(typeof(Rigidbody))]
public class Item : MonoBehaviour
{
    private List<AudioClip> hitAudioClips = new List<AudioClip>();
    private List<AudioClip> throwAudioClips = new List<AudioClip>();
    public Transform pickUpPoint;
    private Transform target;
    private Transform tr;
    private Rigidbody rb;
    private Vector3 targetPosition;
    private Quaternion targetRotation;
    private GameObject highlight;
    public TextMeshPro percentText;
    private AudioSource audioSource;

    private ScreenShaker screenShaker;

    private Quaternion defaultRotation;

    void Awake()
    {
        // Needs the main camera to be a child of the object carrying ScreenShaker.
        this.screenShaker = Camera.main.transform.parent.GetComponent<ScreenShaker>();
        audioSource = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        tr = transform;
        defaultRotation = transform.rotation;
        // Each folder must hold at least one clip for PlaySound to index.
        hitAudioClips.AddRange(Resources.LoadAll<AudioClip>("Sounds/Hits"));
        throwAudioClips.AddRange(Resources.LoadAll<AudioClip>("Sounds/Throw"));
    }

    public void InitItem()
    {
        targetPosition = transform.position;
        targetRotation = transform.rotation;
    }

    private void Update()
    {
        if (target)
        {
            // Combines the holder's forward with the item's spawn rotation, turning at most 10°
            // per frame; within 1°, the body stops being kinematic but gravity stays off.
            Quaternion targetRot = Quaternion.LookRotation(target.forward, Vector3.up) * defaultRotation;
            if (Quaternion.Angle(transform.rotation, targetRot) > 1)
            {
                tr.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, 10);
            }
            else
            {
                if(rb.isKinematic)
                {
                    rb.isKinematic = false;
                }
            }
        }
    }

    public void PickedUp(Transform t)
    {
        // A second pickup while held is ignored.
        if (target)
            return;

        gameObject.layer = LayerMask.NameToLayer("ItemsHeld");
        target = t;
        rb.useGravity = false;
        rb.isKinematic = true;
        highlight = GameManager.instance.CreateHighlight(gameObject, targetPosition, targetRotation);
    }

    private void Dropped()
    {
        target = null;
        rb.useGravity = true;
        rb.isKinematic = false;
        Destroy(highlight);
        gameObject.layer = LayerMask.NameToLayer("Items");
        PlaySound(SoundType.THROW);
    }

    public void PutDown(Vector3 position)
    {
        tr.position = position;
        Dropped();
    }

    public void Thrown(Vector3 force)
    {
        Dropped();
        rb.AddForce(force, ForceMode.Impulse);

    }

    public float GetTargetX()
    {
        return targetPosition.x;
    }

    public Vector3 GetOffset()
    {
        return pickUpPoint.localPosition;
    }

    public float GetScore(float posFactor, float rotFactor)
    {
        float score = 1000;
        // Squared distance times the factor: being 2 units off with distFactor 10 costs 40.
        float posScore = (tr.position - targetPosition).sqrMagnitude * posFactor;
        // One minus the quaternion dot, so at most 2 × rotFactor. The score is 1000 - 40 - that,
        // just under 960.
        float rotScore = (2 - (1 + Quaternion.Dot(tr.rotation, targetRotation))) * rotFactor;
        Debug.Log("Pos: " + posScore + " Rot: " + rotScore);
        score -= (posScore + rotScore);

        //Instantiate New Item for score
        highlight = GameManager.instance.CreateEndHighlight(score, gameObject, targetPosition, targetRotation);

        return score;
    }

    public void Explode(Vector3 force)
    {
        rb.AddForce(force, ForceMode.Impulse);
    }

    private void OnCollisionEnter(Collision col)
    {
        // Only contact with objects tagged Ground plays a hit sound.
        if (col.gameObject.tag == "Ground")
        {
            PlaySound(SoundType.HIT);
        }
    }

    private void PlaySound(SoundType soundType)
    {
        switch (soundType)
        {
            case SoundType.HIT:
                audioSource.PlayOneShot(hitAudioClips[UnityEngine.Random.Range(0, hitAudioClips.Count)]);
                break;
            case SoundType.THROW:
                audioSource.PlayOneShot(throwAudioClips[UnityEngine.Random.Range(0, throwAudioClips.Count)]);
                break;
        }
    }

    private enum SoundType
    {
        HIT,
        THROW
    }
}
