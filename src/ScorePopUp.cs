/*
 * Shows the sprite given to Init on the SpriteRenderer beside it.
 */
using UnityEngine;

public class ScorePopUp : MonoBehaviour
{
    public void Init(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
