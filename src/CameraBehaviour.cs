/*
 * Moves a rig so that a tilted child camera keeps its targets in view. Each FixedUpdate,
 * CalculateAverages averages the target positions, pulls that average toward outlying targets and
 * turns the largest pairwise spread into a pull-back distance. CalculateOffset converts that
 * distance into the camera's local offset, and StayWithinBounds clamps the focus point inside a
 * box. UpdatePositionAndRotation then eases the rig and the camera toward the result. Shake from a
 * ScreenShaker on the same object is added on top each step and removed again before the next
 * lerp, so the easing works on the unshaken pose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraBehaviour : MonoBehaviour
{
    //-----VARIABLES
    /// <summary>
    /// This contains all the targets the camera has to follow
    /// </summary>
    [Header("ObjectsToFollow")]
    [SerializeField]
    private List<GameObject> targets = new List<GameObject>();

    /// <summary>
    /// Rebuilt by CalculateAverages from targets, minus any that are skipped; its count picks how
    /// the focus point is averaged.
    /// </summary>
    private List<GameObject> activeTargets = new List<GameObject>();

    /// <summary>
    /// This is the transform of the camera that gets positioned and rotated
    /// </summary>
    [Header("Camera Transform")]
    [SerializeField]
    private Transform cameraTrans;

    /// <summary>
    /// This is the angle of the camera
    /// </summary>
    [Header("Camera Settings"), Range(30, 90)]
    public float cameraTiltAngle = 50;
    /// <summary>
    /// minDist is always added to the spread, and maxDist scales the extra pull-back that grows
    /// with the spread.
    /// </summary>
    [SerializeField] private float maxDist = 90;
    [SerializeField] private float minDist = 10;
    /// <summary>
    /// Stays 1 unless compensateYDist is set; then it runs from 1 up to maxDistanceMultiplier as
    /// the z gap between targets grows.
    /// </summary>
    private float distanceMultiplier = 1;
    [SerializeField] private float maxDistanceMultiplier = 1.35f;
    /// <summary>
    /// Used as an exponent on each target's normalised distance from the mean, so higher values let
    /// only the furthest targets pull the focus point.
    /// </summary>
    [SerializeField, Range(0, 15)] private float furtestTargetWeightMultiplier = 5;
    /// <summary>
    /// Rig lerp rate per fixed step, multiplied by fixedDeltaTime.
    /// </summary>
    [SerializeField, Range(1, 10)] private float moveSpeed = 1;
    [SerializeField] private bool compensateYDist = true;

    private Vector3 offset = Vector3.zero;
    private Vector3 averageTarget = Vector3.zero;
    private float longestDistance = 0;


    //-----Boundries
    /// <summary>
    /// This variable defines the boundries of the camera
    /// </summary>
    [Header("Boundries")]
    [SerializeField]
    private Vector3 bounds = Vector3.one;

    /// <summary>
    /// Centre of the bounds box, before the extra z shift from boundsMovementMax.
    /// </summary>
    [SerializeField] private Vector3 boundsOffset = Vector3.zero;
    [SerializeField] private float boundsMovementMax = 2;

    /// <summary>
    /// Making this variable public for the sake of the gizmos only
    /// </summary>
    public Vector3 Bounds
    {
        get { return bounds; }
    }

    [SerializeField]
    private bool skipDisabledTargets;

    //----BoundriesChange
    private float boundsMovementMultiplier = 0;
    private float boundsRotation = 0;
    /// <summary>
    /// Set once in Start. For example, bounds (20, 0, 15) gives 2 × sqrt(400 + 225) = 50, doubled
    /// to 100.
    /// </summary>
    private float boundsDiagonal = 0;

    //-----Preventing duplicates
    private static bool hasBeenCreated = false;

    //-----Screenshake Script
    private ScreenShaker screenShaker;
    // The shake added in the last step, taken off again before the next lerp.
    private Vector3 appliedPositionalShake = Vector3.zero;
    private Quaternion appliedRotationShake = Quaternion.identity;

    private float initialLongestDistance = 0;

    //----GIZMOS
    private Vector3 averageTargetGizmoPosition;
    private Vector3 weightedTargetGizmoPosition;



    void Start()
    {
        if (!hasBeenCreated)
        {
            screenShaker = GetComponent<ScreenShaker>();
            // Zeroing y keeps the diagonal and the gizmo box flat in x and z.
            bounds.y = 0;
            boundsDiagonal = Vector3.Distance(bounds, -bounds) * 2;
            UpdateCamera();
            // Snaps the camera to the first offset, so the first frames do not ease in from its
            // scene position.
            ForceUpdatePositionAndRotation();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Puts the rig at the origin and the camera at the current offset and tilt, with positional
    /// shake only.
    /// </summary>
    private void ResetCameraPosition()
    {
        transform.position = Vector3.zero;
        cameraTrans.localPosition = offset + screenShaker.FinalPositionalShake;
        cameraTrans.rotation = Quaternion.Euler(cameraTiltAngle, 0, 0);
    }

    public void AddTarget(GameObject target)
    {
        // No duplicate check, so a target added twice is counted twice in the average.
        targets.Add(target);
    }

    public void RemoveTarget(GameObject target)
    {
        // List.Remove takes out only the first occurrence.
        targets.Remove(target);
    }

    public void RemoveAllTargets()
    {
        targets.Clear();
    }

    private void UpdateCamera()
    {
        // The order matters: StayWithinBounds needs longestDistance and the offset, and the final
        // lerp uses the clamped averageTarget.
        CalculateAverages();
        CalculateOffset();
        StayWithinBounds();
        UpdatePositionAndRotation();
    }

    /// <summary>
    /// Runs on the physics step because the lerps are scaled by fixedDeltaTime.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateCamera();
    }

    /// <summary>
    /// Calculate all the averages for position (Mid between all targets) and longest distance between the targets
    /// </summary>
    private void CalculateAverages()
    {
        //RESET
        longestDistance = 0;
        float yDist = 0;
        averageTarget = Vector3.zero;
        Vector3 weightTarget = Vector3.zero;

        // With no targets, the focus point is the origin and the distance a fixed 35, with no
        // minDist or multiplier added. activeTargets keeps its previous contents because it is
        // cleared only below.
        if (targets.Count == 0)
        {
            longestDistance = 35;
            return;
        }

        activeTargets.Clear();

        float furthestTargetFront = Mathf.Infinity;
        float furthestTargetBack = Mathf.NegativeInfinity;
        float totalZ = 0;
        int total = 0;

        //Check each target
        for (int i = 0; i < targets.Count; i++)
        {
            //Setting the target position
            GameObject obj = targets[i];
            // Skip a target only when it is inactive and skipDisabledTargets is set.
            if (!obj.activeSelf && skipDisabledTargets) continue;

            Transform targetTrans = targets[i].transform;
            activeTargets.Add(targetTrans.gameObject);
            averageTarget += targetTrans.position;


            // j starts at i and the self-pair is skipped, so each pair is compared once. A single
            // target therefore leaves longestDistance and totalZ at 0.
            for (int j = i; j < targets.Count; j++)
            {
                GameObject otherObj = targets[j];
                if (otherObj == obj) continue;

                if (!otherObj.activeSelf && skipDisabledTargets)
                    continue;
                //Setting the next target
                float dist = Vector3.Distance(targetTrans.position, targets[j].transform.position);
                if (dist > longestDistance)
                {
                    longestDistance = dist;
                }
                // yDist ends up as the largest z gap between any two targets.
                float zDist = Mathf.Abs(targetTrans.position.z - targets[j].transform.position.z);
                if (yDist < zDist)
                {
                    yDist = zDist;
                }

                float z = targetTrans.position.z;
                if(z > furthestTargetBack)
                {
                    furthestTargetBack = z;
                }
                if(z < furthestTargetFront)
                {
                    furthestTargetFront = z;
                }
                // totalZ adds the first target's z once per pair. For z = 2, 4, 6 the pairs (0,1),
                // (0,2), (1,2) give 2 + 2 + 4 = 8.
                totalZ += z;
                total++;
            }
        }

        if (compensateYDist)
        {
            // For example, with bounds.z 15 and a z gap of 15: 15 / 30 = 0.5, which Remap turns
            // into 1 + 0.5 × 0.35 = 1.175.
            distanceMultiplier = Mathf.Clamp(yDist / (bounds.z * 2), 0, 1);
            if (totalZ >= 0)
            {
                boundsMovementMultiplier = Mathf.Clamp(totalZ / bounds.z, 0, 1);
            }
            distanceMultiplier = Remap(distanceMultiplier, 0, 1, 1, maxDistanceMultiplier);
        }


        longestDistance += minDist;
        // For example, with a spread of 20 and minDist 10, the distance is 30; with a diagonal of
        // 100, maxDist 90 and multiplier 1, this adds 30 / 100 × 80 = 24, giving 54.
        float multiplierDist = ((longestDistance / boundsDiagonal) * ((maxDist * distanceMultiplier) - minDist));

        longestDistance += multiplierDist;


        // With more than two targets, the plain mean is shifted toward the outliers; with one or
        // two targets it stays the plain mean.
        if (activeTargets.Count > 2)
        {
            weightTarget = Vector3.zero;

            averageTarget /= activeTargets.Count;

            averageTargetGizmoPosition = averageTarget;

            float[] dists = new float[activeTargets.Count];
            Vector3[] dirs = new Vector3[activeTargets.Count];

            float furthestTargetDist = 0;
            for (int i = 0; i < activeTargets.Count; i++)
            {
                Vector3 dir = activeTargets[i].transform.position - averageTarget;
                Debug.DrawRay(activeTargets[i].transform.position, dir, Color.green);
                dirs[i] = dir;
                float dist = dir.magnitude;
                dists[i] = dist;

                if (dist > furthestTargetDist)
                {
                    furthestTargetDist = dist;
                }
            }

            for (int i = 0; i < activeTargets.Count; i++)
            {
                // The guard avoids dividing by zero when all targets coincide. With exponent 5, a
                // target at half the furthest distance contributes 0.5^5 ≈ 0.03 of its offset,
                // while the furthest target contributes all of it.
                float newDist = furthestTargetDist > 0 ? Remap(dists[i], 0, furthestTargetDist, 0, 1) : 0;
                weightTarget += dirs[i] * (Mathf.Pow(newDist, furtestTargetWeightMultiplier));
            }
            weightTarget /= activeTargets.Count;

            averageTarget += weightTarget;

            weightedTargetGizmoPosition = averageTarget;
        }
        else if (activeTargets.Count > 0)
        {
            averageTarget /= activeTargets.Count;
        }
        else
        {
            // When every target is skipped, the rig's own position is used, so it holds still
            // unless the clamp moves it.
            averageTarget = transform.position;
        }
    }

    /// <summary>
    /// Linear map between ranges, with no clamping. For example, Remap(0.5, 0, 1, 1, 1.35) = 1.175.
    /// </summary>
    public float Remap(float value, float oldFrom, float oldTo, float newFrom, float newTo)
    {
        return (((value - oldFrom) / (oldTo - oldFrom)) * (newTo - newFrom)) + newFrom;
    }

    /// <summary>
    /// //Calculate the offset of the local camera position
    /// </summary>
    private void CalculateOffset()
    {
        //Setting the local camera position
        float theta = (cameraTiltAngle - 90) * Mathf.Deg2Rad;

        float y = Mathf.Sin(theta) * longestDistance;
        float z = Mathf.Cos(theta) * longestDistance;

        offset = new Vector3(0, z, y);
    }

    private void StayWithinBounds()
    {
        // These shadow positions and bound vectors feed only the debug rays at the end.
        Vector3 shadowLocalCamPosX = new Vector3(offset.x, offset.y, 0) + new Vector3(averageTarget.x, averageTarget.y, 0);
        Vector3 shadowLocalCamPosZ = new Vector3(0, offset.y, offset.z) + new Vector3(0, averageTarget.y, averageTarget.z);

        // The box slides in z by up to boundsMovementMax as the targets' summed z grows; the gizmo
        // draws the same box.
        Vector3 changedBoundriesOffset = boundsOffset + new Vector3(0, 0, boundsMovementMax * boundsMovementMultiplier);

        Vector3 leftBound = shadowLocalCamPosX - new Vector3(-bounds.x + changedBoundriesOffset.x, 0, 0);
        Vector3 rightBound = shadowLocalCamPosX - new Vector3(bounds.x + changedBoundriesOffset.x, 0, 0);
        Vector3 frontBound = shadowLocalCamPosZ - new Vector3(0, 0, bounds.z + changedBoundriesOffset.z);
        Vector3 backBound = shadowLocalCamPosZ - new Vector3(0, 0, -bounds.z + changedBoundriesOffset.z);

        //Setting horizontal limits
        float vertFOV = Camera.main.fieldOfView;
        // Horizontal FOV from vertical FOV and aspect ratio. For example, 60° at 16:9 gives about
        // 91.5°.
        float horzFOV = 2 * Mathf.Atan(Mathf.Tan((vertFOV * Mathf.Deg2Rad) / 2) * Camera.main.pixelWidth / Camera.main.pixelHeight) * Mathf.Rad2Deg;

        // cos(angleH) equals sin(horzFOV / 2), so each limit below is moved inward by that
        // fraction of the distance.
        float angleH = 90 - (horzFOV / 2);
        float angleUpV = cameraTiltAngle + (vertFOV / 2);
        float angleDownV = cameraTiltAngle - (vertFOV / 2);

        // If the margins exceed the box width, the two limits cross, and the right clamp, applied
        // last, decides.
        float leftHorzLimit = -bounds.x + changedBoundriesOffset.x + (Mathf.Cos(angleH * Mathf.Deg2Rad) * longestDistance);
        if(averageTarget.x < leftHorzLimit)
        {
            averageTarget.x = leftHorzLimit;
        }

        float rightHorzLimit = bounds.x + changedBoundriesOffset.x - (Mathf.Cos(angleH * Mathf.Deg2Rad) * longestDistance);
        if (averageTarget.x > rightHorzLimit)
        {
            averageTarget.x = rightHorzLimit;
        }

        // These use the lower and upper view-edge angles and subtract the camera's current
        // smoothed local z; the back clamp runs last if the limits cross.
        float frontVertLimit = bounds.z + changedBoundriesOffset.z - (Mathf.Cos(angleDownV * Mathf.Deg2Rad) * longestDistance) - cameraTrans.localPosition.z;
        if (averageTarget.z > frontVertLimit)
        {
            averageTarget.z = frontVertLimit;
        }

        float backVertLimit = -bounds.z + changedBoundriesOffset.z - (Mathf.Cos(angleUpV * Mathf.Deg2Rad) * longestDistance) - cameraTrans.localPosition.z;
        if (averageTarget.z < backVertLimit)
        {
            averageTarget.z = backVertLimit;
        }
        

        // Scene-view rays only: from each box edge to its bound vector, and in red along the
        // computed view-edge directions.
        Debug.DrawRay(new Vector3(-bounds.x + changedBoundriesOffset.x, 0, 0), leftBound);
        Debug.DrawRay(new Vector3(-bounds.x + changedBoundriesOffset.x, 0, 0), new Vector3(Mathf.Cos(angleH * Mathf.Deg2Rad), Mathf.Sin(angleH * Mathf.Deg2Rad), 0) * 10, Color.red);
        Debug.DrawRay(new Vector3(bounds.x + changedBoundriesOffset.x, 0, 0), rightBound);
        Debug.DrawRay(new Vector3(bounds.x + changedBoundriesOffset.x, 0, 0), new Vector3(-Mathf.Cos(angleH * Mathf.Deg2Rad), Mathf.Sin(angleH * Mathf.Deg2Rad), 0) * 10, Color.red);

        Debug.DrawRay(new Vector3(0, 0, bounds.z + changedBoundriesOffset.z), frontBound);
        Debug.DrawRay(new Vector3(0, 0, bounds.z + changedBoundriesOffset.z),
            new Vector3(0, Mathf.Sin(angleDownV * Mathf.Deg2Rad), -Mathf.Cos(angleDownV * Mathf.Deg2Rad)) * 10, Color.red);
        Debug.DrawRay(new Vector3(0, 0, -bounds.z + changedBoundriesOffset.z), backBound);
        Debug.DrawRay(new Vector3(0, 0, -bounds.z + changedBoundriesOffset.z),
            new Vector3(0, Mathf.Sin(angleUpV * Mathf.Deg2Rad), -Mathf.Cos(angleUpV * Mathf.Deg2Rad)) * 10, Color.red);
    }

    /// <summary>
    /// Update position this camera as well as the average target position
    /// </summary>
    private void UpdatePositionAndRotation()
    {
        //Setting position
        cameraTrans.localPosition = Vector3.Lerp(cameraTrans.localPosition - appliedPositionalShake, offset, Time.fixedDeltaTime * 10) + screenShaker.FinalPositionalShake;
        cameraTrans.rotation = Quaternion.Lerp(cameraTrans.rotation * Quaternion.Inverse(appliedRotationShake), Quaternion.Euler(cameraTiltAngle, 0, 0), Time.fixedDeltaTime * 10) * screenShaker.FinalRotationShake;
        appliedPositionalShake = screenShaker.FinalPositionalShake;
        appliedRotationShake = screenShaker.FinalRotationShake;
        // With moveSpeed 1 and a 0.02 step, the rig closes 2% of the gap per step.
        transform.position = Vector3.Lerp(transform.position, averageTarget, Time.fixedDeltaTime * moveSpeed);
    }

    /// <summary>
    /// Places the camera at once, without easing.
    /// </summary>
    private void ForceUpdatePositionAndRotation()
    {
        //Setting position
        cameraTrans.localPosition = offset + screenShaker.FinalPositionalShake;
        cameraTrans.rotation = Quaternion.Euler(cameraTiltAngle, 0, 0) * screenShaker.FinalRotationShake;
    }

    public void CameraShake(float impact = 1)
    {
        // The default impact of 1 is passed straight to the shaker as trauma.
        screenShaker.AddTrauma(impact);
    }

    public Vector3 GetAverageTarget()
    {
        // This is the clamped focus point from the last step, not the rig's position.
        return averageTarget;
    }

    //Testing
    private void OnDrawGizmos()
    {
        // Same shifted box that StayWithinBounds clamps against; the yellow and blue spheres
        // update only with more than two targets.
        Gizmos.DrawWireCube(boundsOffset + new Vector3(0, 0, boundsMovementMax * boundsMovementMultiplier), bounds * 2);

        Gizmos.DrawSphere(averageTarget, 0.4f);

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(weightedTargetGizmoPosition, 0.4f);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(averageTargetGizmoPosition, 0.4f);
    }
}
