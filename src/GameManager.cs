/*
 * Runs a round. Awake makes this the single instance and records each Item's current pose as its
 * target. StartGame starts the intro and the GameLoop coroutine, which spawns the players after
 * introDelay, shows a hurry message ten seconds before time runs out, ends the round and then
 * scores every item. Items call back into CreateHighlight and CreateEndHighlight for ghost copies
 * at their targets. playersJoined is created only in StartGame, so PlayerJoined needs StartGame to
 * have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using System.Linq;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public List<Item> items;

    /// <summary>
    /// Its length is the chosen player count; GameLoop and StartRound read it.
    /// </summary>
    private bool[] playersJoined;

    public float explodeForce = 100;
    public CameraBehaviour cameraBehaviour;
    public GameObject playerPrefab;
    private List<PlayerCharacterController> players;
    public Transform[] spawnPoints;

    //Highlights
    public Material highlightMaterial;
    public Material highlightMaterialValid;
    public Material highlightMaterialInvalid;
    public Material highlightMaterialHmm;

    public Material[] catMats;

    public GameObject scorePrefab;

    public Sprite validSprite;
    public Sprite hmmSprite;
    public Sprite invalidSprite;

    public float distFactor = 10;
    public float rotFactor = 1;
    /// <summary>
    /// Scores strictly above validThreshold are valid and those strictly above hmmThreshold are
    /// hmm; the rest are invalid.
    /// </summary>
    public float validThreshold = 800;
    public float hmmThreshold = 600;

    public float introDelay = 1;

    private float gameTimer;

    /// <summary>
    /// Round length in seconds indexed by player count minus one: 1 player gives 70 and 4 players
    /// give 30, so the count must be 1 to 4.
    /// </summary>
    private int[] timeToComplete = new int[] { 70, 60, 40, 30 }; 

    public GameObject joinScreen;
    public Image[] playerJoinSprites;

    public GameObject startMessage;
    public GameObject hurryMessage;
    public GameObject canvas;

    public Animator door;
    /// <summary>
    /// When set, every slot spawns whether it joined or not.
    /// </summary>
    public bool disablePlayersJoined;

    [Header("Intro Sequence")]
    [SerializeField]
    private IntroSequence introSequence;

    [SerializeField]
    private LogoFade logoFade;

    [SerializeField]
    private GameObject numberOfPlayersUI;

    [Header("UI")]
    [SerializeField]
    private Text counter;

    private bool roundPlaying;

    private void Awake()
    {
        Cursor.visible = true;
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A duplicate destroys itself and returns before touching items or the counter.
            Destroy(gameObject);
            return;
        }
        // Adds every active Item in the scene to any already in the list; InitItem then freezes
        // each one's current pose as its scoring target.
        items.AddRange(FindObjectsOfType<Item>());

        foreach(Item i in items)
        {
            i.InitItem();
        }

        counter.enabled = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void PlayerJoined(PlayerInput.Players id)
    {
        // A repeated join for the same slot is ignored.
        if (playersJoined[(int)id])
            return;

        playersJoined[(int)id] = true;
        playerJoinSprites[(int)id].color = Color.white;
    }

    public void StartGame(int numberOfPlayers)
    {
        introSequence.StartSequence(numberOfPlayers);
        // Must be sized before GameLoop reads its Length.
        playersJoined = new bool[numberOfPlayers];
        joinScreen.SetActive(false);
        logoFade.Activate();

        numberOfPlayersUI.SetActive(false);

        gameTimer = timeToComplete[numberOfPlayers - 1];
        // For example, 2 players give a 60-second counter.
        counter.text = Mathf.FloorToInt(gameTimer).ToString();

        Cursor.visible = false;

        StartCoroutine(GameLoop());
    }

    private IEnumerator GameLoop()
    {
        Debug.Log("Play intro");
        yield return new WaitForSeconds(introDelay);
        StartRound();
        print(playersJoined.Length);
        float timeToWait = timeToComplete[playersJoined.Length - 1];
        // For 3 players, the hurry message appears 30 s after the round starts; the second wait is
        // always 10 s, so the round ends at 40 s.
        yield return new WaitForSeconds(timeToWait - 10);
        Instantiate(hurryMessage, canvas.transform);
        yield return new WaitForSeconds(timeToWait - (timeToWait - 10));
        Debug.Log("Round over");

        EndRound();
        StartCoroutine(CalculateScore());
    }

    private void StartRound()
    {
        counter.enabled = true;

        roundPlaying = true;

        Instantiate(startMessage, canvas.transform);

        players = new List<PlayerCharacterController>();

        //Setup the players
        for (int i = 0; i < playersJoined.Length; i++)
        {
            // Slot i uses spawnPoints[i] and catMats[i], so both need at least as many entries as
            // players.
            if (disablePlayersJoined || playersJoined[i])
            {
                PlayerCharacterController player = Instantiate(playerPrefab, spawnPoints[i].position,
                    spawnPoints[i].rotation).GetComponent<PlayerCharacterController>();
                player.Init(catMats[i]);
                player.GetComponent<PlayerInput>().Init((PlayerInput.Players)i);
                players.Add(player);

                cameraBehaviour.AddTarget(player.gameObject);
            }
        }
    }

    private void EndRound()
    {
        foreach (PlayerCharacterController player in players)
        {
            player.Disable();
        }
        // With no targets, the camera falls back to the origin at its fixed distance.
        cameraBehaviour.RemoveAllTargets();
        door.SetTrigger("Open");
    }

    private void ExplodeItems()
    {
        foreach (Item item in items)
        {
            // Each item gets an impulse scaled by explodeForce.
            item.Explode(explodeForce * Utils.GetPointOnUnitSphereCap(Vector3.up, 90));
        }
    }
    
    /// <summary>
    /// Copies the mesh and scale into a new unparented object at the target pose, and fills every
    /// material slot with highlightMaterial.
    /// </summary>
    public GameObject CreateHighlight(GameObject visuals, Vector3 targetPosition, Quaternion targetRotation)
    {
     
        GameObject newItem = new GameObject();
        newItem.AddComponent<MeshFilter>().mesh = visuals.GetComponent<MeshFilter>().mesh;

        Material [] mats = visuals.GetComponent<MeshRenderer>().materials;

        newItem.AddComponent<MeshRenderer>().materials = mats;

        newItem.transform.position = targetPosition;
        newItem.transform.rotation = targetRotation;
        newItem.transform.localScale = visuals.transform.localScale;

        Material[] newMats = newItem.GetComponent<MeshRenderer>().materials;

        for (int i = 0; i < newMats.Length; i++)
        {
            newMats[i] = highlightMaterial;
        }

        newItem.GetComponent<MeshRenderer>().materials = newMats;

        return newItem;
    }

    public GameObject CreateEndHighlight(float score, GameObject visuals, Vector3 targetPosition, Quaternion targetRotation)
    {
        GameObject newItem = CreateHighlight(visuals, targetPosition, targetRotation);

        // This value is always replaced by one of the three bands below. For example, a score of
        // 700 gets the hmm material.
        Material newMat = highlightMaterial;

        if (score > validThreshold)
        {
            newMat = highlightMaterialValid;
        }
        else if (score > hmmThreshold)
        {
            newMat = highlightMaterialHmm;
        }
        else
        {
            newMat = highlightMaterialInvalid;
        }

        Material[] newMats = newItem.GetComponent<MeshRenderer>().materials;

        for (int i = 0; i < newMats.Length; i++)
        {
            newMats[i] = newMat;
        }

        newItem.GetComponent<MeshRenderer>().materials = newMats;

        return newItem;
    }

    public IEnumerator CalculateScore()
    {
        WaitForSeconds delay = new WaitForSeconds(0.2f);
        yield return new WaitForSeconds(1f);

        // Sorting by target x makes the pop-ups run in order of increasing x, 0.2 s apart, after a
        // 1 s pause.
        Item[] sortedItems = items.OrderBy(item => item.GetTargetX()).ToArray();

        int validScore = 0;
        int hmmScore = 0;
        int invalidScore = 0;

        for (int i = 0; i < sortedItems.Length; i++)
        {
            float score = sortedItems[i].GetScore(distFactor, rotFactor);
            Debug.Log(sortedItems[i].gameObject.name + ": " + score);
            if (score > validThreshold)
            {
                validScore++;
                CreateScorePopUp(sortedItems[i].transform.position, validSprite);
            }
            else if (score > hmmThreshold)
            {
                hmmScore++;
                CreateScorePopUp(sortedItems[i].transform.position, hmmSprite);
            }
            else
            {
                invalidScore++;
                CreateScorePopUp(sortedItems[i].transform.position, invalidSprite);
            }
            yield return delay;
        }
        EndOfGame();
    }

    private void CreateScorePopUp(Vector3 pos, Sprite sprite)
    {
        Instantiate (scorePrefab, pos, Quaternion.identity).GetComponent<ScorePopUp>().Init(sprite);
    }

    private void EndOfGame()
    {
        // Only the first player's input is switched, so at least one player must have spawned.
        players[0].GetComponent<PlayerInput>().EndGameControls();
    }

    private void Update()
    {
        if (roundPlaying)
        {
            // Clamped at 0; CeilToInt shows 1 while 0.3 s remain.
            gameTimer = Mathf.Max(0, gameTimer - Time.deltaTime);
            counter.text = Mathf.CeilToInt(gameTimer).ToString();
        }
    }
}
