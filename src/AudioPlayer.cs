/*
 * Plays three clips in turn on one AudioSource: the intro clip at Start, then, once
 * StartAudioPlayerSequence is called, the cloud clip after introSongDuration seconds, and the play
 * clip one second after a further cloudSongDuration.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioClip introSong;

    [SerializeField]
    private AudioClip cloudSong;

    [SerializeField]
    private AudioClip playSong;

    private AudioSource audioSource;
    private float timer;

    public float introSongDuration = 9.2f;
    public float cloudSongDuration = 5f;

    private bool introSongPlaying = true;
    private bool cloudSongPlaying;
    private bool active;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.PlayOneShot(introSong);
    }

    public void StartAudioPlayerSequence()
    {
        active = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!active)
            return;
        
        // The timer counts only from activation, so introSongDuration is measured from the
        // StartAudioPlayerSequence call and not from Start.
        timer += Time.deltaTime;

        if (introSongPlaying && timer > introSongDuration)
        {
            introSongPlaying = false;
            audioSource.Stop();
            audioSource.PlayOneShot(cloudSong);

            cloudSongPlaying = true;
            // Reset so cloudSongDuration is timed from the switch to the cloud clip.
            timer = 0f;
        }
        else if (cloudSongPlaying && timer > cloudSongDuration)
        {
            audioSource.Stop();
            cloudSongPlaying = false;
            // After cloudSongPlaying is cleared, neither branch runs again. The string must match
            // the private method name below.
            Invoke("PlayPlaySong", 1f);
        }
    }

    private void PlayPlaySong()
    {
        audioSource.PlayOneShot(playSong);
    }
}
