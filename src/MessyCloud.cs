/*
 * Moves a particle cloud along a list of waypoints once StartCloud is called, giving each leg an
 * equal share of the total time. While it moves, it keeps its audio playing and adds screen shake
 * at a fixed interval until the last point is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessyCloud : MonoBehaviour
{
    [SerializeField]
    private List<Transform> cloudPoints = new List<Transform>();
    [SerializeField]
    private float timeToReachEnd = 5;
    [SerializeField]
    private ParticleSystem cloud;
    private int currentCloudPoint;
    private Vector3 lastPoint;
    private Vector3 nextPoint;
    private float timePerPoint;
    private float timer;

    [SerializeField]
    private ScreenShaker screenShaker;
    [SerializeField]
    private float shakeEveryXSecond = 0.2f;
    private float shakeTimer;

    public bool active;

    private AudioSource cloudAudioSource;

    public void StartCloud()
    {
        active = true;
        cloud.Play();
        currentCloudPoint = 0;
        timer = 0;
        // With timeToReachEnd 5 and four points, each leg lasts 1.25 seconds.
        timePerPoint = timeToReachEnd / cloudPoints.Count;
        // The first leg starts from wherever the cloud currently sits, not from a waypoint.
        lastPoint = cloud.transform.position;
        nextPoint = cloudPoints[currentCloudPoint].position;

        cloudAudioSource = cloud.GetComponent<AudioSource>();
    }

    void Update()
    {
        if (active)
        {
            if (!cloudAudioSource.isPlaying)
            {
                cloudAudioSource.Play();
            }
            // Clamping to timePerPoint makes lerpValue reach exactly 1, which the equality check
            // below relies on to advance to the next leg.
            timer = Mathf.Min(timer + Time.deltaTime, timePerPoint);
            float lerpValue = timer / timePerPoint;
            cloud.transform.position = Vector3.Lerp(lastPoint, nextPoint, lerpValue);
            if (lerpValue == 1)
            {
                Debug.Log("HERE");
                if (currentCloudPoint < cloudPoints.Count - 1) // not at end
                {
                    Debug.Log("HERE");
                    currentCloudPoint++;
                    // The reached point becomes the next leg's start, so legs join without a jump.
                    lastPoint = nextPoint;
                    nextPoint = cloudPoints[currentCloudPoint].position;
                    timer = 0;
                }
                else // reached end
                {
                    cloud.Stop();
                    active = false;
                }
            }

            shakeTimer += Time.deltaTime;
            // The shake timer runs apart from the path timer and resets to zero, dropping any
            // overshoot.
            if (shakeTimer > shakeEveryXSecond)
            {
                shakeTimer = 0;
                screenShaker.AddTrauma(1);
            }
        }
    }
}
