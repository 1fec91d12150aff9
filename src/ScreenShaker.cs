using UnityEngine;

/// <summary>
/// Sits on the camera rig. Trauma (0..1) decays over time; the shake grows with trauma squared and
/// is zero at rest.
/// </summary>
public class ScreenShaker : MonoBehaviour
{
    [SerializeField]
    private float maxOffset = 0.5f;

    [SerializeField]
    private float maxAngle = 3f;

    // Trauma lost per second, so a full shake dies out after 1 s.
    [SerializeField]
    private float traumaDecay = 1f;

    private float trauma;

    public Vector3 FinalPositionalShake { get; private set; } = Vector3.zero;
    public Quaternion FinalRotationShake { get; private set; } = Quaternion.identity;

    public void AddTrauma(float amount)
    {
        trauma = Mathf.Clamp01(trauma + amount);
    }

    // Update is called once per frame
    void Update()
    {
        trauma = Mathf.Max(0, trauma - traumaDecay * Time.deltaTime);
        float shake = trauma * trauma;

        FinalPositionalShake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * maxOffset * shake;
        FinalRotationShake = Quaternion.Euler(Random.Range(-1f, 1f) * maxAngle * shake, Random.Range(-1f, 1f) * maxAngle * shake,
            Random.Range(-1f, 1f) * maxAngle * shake);
    }
}
