// The engine's host part, in place of the Unity editor's scene file and player loop: Build makes
// the scene in code with every field that the scripts read, and Main registers it as scene 0,
// presses the player-count button and each player's join, and runs frames until every item's
// score pop-up has appeared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Room
{
    /// <summary>
    /// The optional first argument is the player count, read with int.Parse, so text that is not a
    /// whole number throws; with no arguments two players join.
    /// </summary>
    public static void Main(string[] args)
    {
        int numberOfPlayers = args.Length > 0 ? int.Parse(args[0]) : 2;
        // Build is the first builder registered, so it is the one LoadScene(0) runs, after
        // LoadScene has destroyed every live object.
        SceneManager.scenes.Add(Build);
        SceneManager.LoadScene(0);
        // LoadScene only builds; this frame runs Awake and then Start for the new behaviours
        // before Main calls anything on GameManager.instance.
        Engine.Frame();

        GameManager.instance.StartGame(numberOfPlayers);
        for (int i = 0; i < numberOfPlayers; i++)
        {
            // The cast gives Player1 to Player4 for 0 to 3; a count above four yields enum values
            // with no named member.
            GameManager.instance.PlayerJoined((PlayerInput.Players)i);
        }
        // FindObjectsOfType counts only objects active in the hierarchy, so the inactive Score Pop
        // Up prefab is never counted, only the copies made from it.
        while (Object.FindObjectsOfType<ScorePopUp>().Length < GameManager.instance.items.Count)
        {
            Engine.Frame();
        }

        // In the order they appeared: left to right by the items' starting X.
        foreach (ScorePopUp popUp in Object.FindObjectsOfType<ScorePopUp>())
        {
            // Positions print with two decimals, such as (-8.00, 0.00, 2.00); a pop-up whose
            // sprite was never set throws on reading the name.
            Console.WriteLine("Pop-up at " + popUp.transform.position + ": " + popUp.GetComponent<SpriteRenderer>().sprite.name);
        }
    }

    /// <summary>Scene 0: the room, its items, the camera rig, the cloud, the intro and the UI.</summary>
    public static void Build()
    {
        new GameObject("Ground") { tag = "Ground" };

        GameObject rig = new GameObject("Camera Rig");
        ScreenShaker screenShaker = rig.AddComponent<ScreenShaker>();
        CameraBehaviour cameraBehaviour = rig.AddComponent<CameraBehaviour>();
        // The camera sits at the rig's origin, so moving the rig moves it; it needs both the
        // MainCamera tag and a Camera component to be found as Camera.main.
        GameObject mainCamera = Child("Main Camera", rig.transform, Vector3.zero);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        Set(cameraBehaviour, "cameraTrans", mainCamera.transform);
        Set(cameraBehaviour, "bounds", new Vector3(30, 0, 20));

        string[] itemNames = { "Lamp", "Book", "Vase", "Plant", "Chair" };
        for (int i = 0; i < itemNames.Length; i++)
        {
            GameObject item = new GameObject(itemNames[i]);
            // Five items in a row along z = 2: x = -8 + 4i gives -8, -4, 0, 4 and 8.
            item.transform.position = new Vector3(-8 + 4 * i, 0, 2);
            item.AddComponent<Rigidbody>();
            item.AddComponent<AudioSource>();
            item.AddComponent<SphereCollider>();
            item.AddComponent<MeshFilter>().mesh = Blank<Mesh>(itemNames[i]);
            item.AddComponent<MeshRenderer>().material = Blank<Material>(itemNames[i]);
            // The pick-up point is a child at local (0, 1, 1); for the Lamp at (-8, 0, 2) it lands
            // at world (-8, 1, 3).
            item.AddComponent<Item>().pickUpPoint = Child("Pick Up Point", item.transform, new Vector3(0, 1, 1)).transform;
        }

        GameObject canvas = new GameObject("Canvas");
        GameObject joinScreen = Child("Join Screen", canvas.transform, Vector3.zero);
        GameObject logo = Child("Logo", canvas.transform, Vector3.zero);
        logo.AddComponent<Image>();

        // Prefabs stay inactive, so Frame never wakes or updates them;
        // PlayerCharacterController.Init needs the MeshRenderer, and PlayerInput finds the
        // controller in Awake, so all three share this object.
        GameObject cat = Prefab("Cat");
        cat.AddComponent<MeshRenderer>();
        cat.AddComponent<PlayerCharacterController>();
        cat.AddComponent<PlayerInput>();
        // ScorePopUp.Init writes to the SpriteRenderer, so the prefab carries one.
        GameObject scorePopUp = Prefab("Score Pop Up");
        scorePopUp.AddComponent<SpriteRenderer>();
        scorePopUp.AddComponent<ScorePopUp>();

        GameManager gameManager = new GameObject("Game Manager").AddComponent<GameManager>();
        gameManager.items = new List<Item>();
        gameManager.cameraBehaviour = cameraBehaviour;
        gameManager.playerPrefab = cat;
        // Four spawn points, one per PlayerInput.Players value, at x = -3, -1, 1 and 3, z = -4.
        gameManager.spawnPoints = Enumerable.Range(0, 4)
            .Select(i => new GameObject("Spawn Point " + (i + 1)) { transform = { position = new Vector3(-3 + 2 * i, 0, -4) } }.transform).ToArray();
        gameManager.highlightMaterial = Blank<Material>("Highlight");
        gameManager.highlightMaterialValid = Blank<Material>("Highlight Valid");
        gameManager.highlightMaterialHmm = Blank<Material>("Highlight Hmm");
        gameManager.highlightMaterialInvalid = Blank<Material>("Highlight Invalid");
        gameManager.catMats = Enumerable.Range(1, 4).Select(i => Blank<Material>("Cat " + i)).ToArray();
        gameManager.scorePrefab = scorePopUp;
        gameManager.validSprite = Blank<Sprite>("Valid");
        gameManager.hmmSprite = Blank<Sprite>("Hmm");
        gameManager.invalidSprite = Blank<Sprite>("Invalid");
        gameManager.canvas = canvas;
        gameManager.joinScreen = joinScreen;
        // Four join images under the join screen, one per player, all set to gray rather than the
        // white an Image starts with.
        gameManager.playerJoinSprites = Enumerable.Range(1, 4)
            .Select(i => Child("Join " + i, joinScreen.transform, Vector3.zero).AddComponent<Image>()).ToArray();
        foreach (Image image in gameManager.playerJoinSprites)
        {
            image.color = Color.gray;
        }
        gameManager.startMessage = Prefab("Start Message");
        gameManager.hurryMessage = Prefab("Hurry Message");
        gameManager.door = new GameObject("Door").AddComponent<Animator>();
        // The cloud starts 8 s in and takes 5 s to cross the room.
        gameManager.introDelay = 14;
        Set(gameManager, "numberOfPlayersUI", Child("Player Count Panel", canvas.transform, Vector3.zero));
        Set(gameManager, "counter", Child("Counter", canvas.transform, Vector3.zero).AddComponent<Text>());
        Set(gameManager, "logoFade", logo.AddComponent<LogoFade>());

        GameObject music = new GameObject("Music");
        music.AddComponent<AudioSource>();
        AudioPlayer audioPlayer = music.AddComponent<AudioPlayer>();
        Set(audioPlayer, "introSong", Blank<AudioClip>("Intro Song"));
        Set(audioPlayer, "cloudSong", Blank<AudioClip>("Cloud Song"));
        Set(audioPlayer, "playSong", Blank<AudioClip>("Play Song"));

        // The cloud sweeps along the row of items, from left to right.
        GameObject cloud = new GameObject("Messy Cloud") { transform = { position = new Vector3(-14, 0.5f, 2) } };
        MessyCloud messyCloud = cloud.AddComponent<MessyCloud>();
        cloud.AddComponent<AudioSource>();
        Set(messyCloud, "cloud", cloud.AddComponent<ParticleSystem>());
        Set(messyCloud, "screenShaker", screenShaker);
        // Cloud points at x = -6, 2, 10 and 14, at the cloud's own height 0.5 and z = 2, so it
        // moves on the line of the items; the last lies 6 past the last item at x = 8.
        Set(messyCloud, "cloudPoints", new[] { -6, 2, 10, 14 }
            .Select(x => new GameObject("Cloud Point") { transform = { position = new Vector3(x, 0.5f, 2) } }.transform).ToList());
        // A child at the cloud's centre, so the trigger moves with it.
        GameObject cloudForce = Child("Cloud Force", cloud.transform, Vector3.zero);
        SphereCollider trigger = cloudForce.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 1.5f;
        cloudForce.AddComponent<MessyCloudForce>();

        Animator introAnimator = new GameObject("Intro Animation").AddComponent<Animator>();
        introAnimator.enabled = false;
        IntroSequence introSequence = new GameObject("Intro Sequence").AddComponent<IntroSequence>();
        Set(introSequence, "introAnimator", introAnimator);
        Set(introSequence, "messyCloud", messyCloud);
        Set(introSequence, "audioPlayer", audioPlayer);
        // Intro cats are children of the animator's object at local x = -1, 1, 3 and 5, since i
        // runs from 1.
        Set(introSequence, "cats", Enumerable.Range(1, 4)
            .Select(i => Child("Intro Cat " + i, introAnimator.transform, new Vector3(-3 + 2 * i, 0, 0))).ToArray());
        Set(gameManager, "introSequence", introSequence);
    }

    private static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>A prefab is kept inactive; only its instances take part.</summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>A placeholder asset: it has a name and nothing else.</summary>
    private static T Blank<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }

    /// <summary>Sets a serialized field, private ones too, as the editor does.</summary>
    private static void Set(object target, string field, object value)
    {
        // Only non-public instance fields are found: a public or misspelt name makes GetField
        // return null and SetValue throw NullReferenceException, and a value of the wrong type
        // makes SetValue throw ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
