/*
 * Fades the attached image's alpha from 1 to 0 over two seconds once Activate is called, then
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoFade : MonoBehaviour
{
    private Image image;
    private float timer;
    private float logoDuration = 2f;

    private bool active;

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
    }

    public void Activate()
    {
        active = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!active)
            return;

        // Clamping to exactly logoDuration lets the equality check below fire.
        timer = Mathf.Min(timer + Time.deltaTime, logoDuration);

        float t = 1f - (timer / logoDuration);
        Color c = image.color;

        c.a = t;

        image.color = c;

        if (timer == logoDuration)
        {
            gameObject.SetActive(false);
        }
    }
}
