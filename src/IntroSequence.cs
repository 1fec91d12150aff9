/*
 * Starts the intro. The music sequence and the animator begin at once, one cat is shown per player
 * (the first numberOfPlayers entries, the rest hidden), and after startDelay seconds the
 * animator's object is hidden and the cloud starts.
 */
using UnityEngine;

public class IntroSequence : MonoBehaviour
{
    [SerializeField]
    private Animator introAnimator;

    [SerializeField]
    private MessyCloud messyCloud;

    [SerializeField]
    private AudioPlayer audioPlayer;

    [SerializeField]
    private GameObject[] cats;
    public float startDelay = 8;


    public void StartSequence(int numberOfPlayers)
    {
        //Start some music
        Invoke("StartCloud", startDelay);
        audioPlayer.StartAudioPlayerSequence();
        introAnimator.enabled = true;
        for (int i = 0; i < cats.Length; i++)
        {
            if (i < numberOfPlayers)
            {
                cats[i].SetActive(true);
            }
            else
            {
                cats[i].SetActive(false);
            }
        }
    }

    private void StartCloud()
    {
        introAnimator.gameObject.SetActive(false);
        messyCloud.StartCloud();
    }
}
