/*
 * Checks each game behaviour by reloading scene 0 and advancing the stub engine a frame at a time.
 * NewScene registers Room.Build once and reloads it, so every test starts from a fresh scene. Run
 * turns seconds into frames at 50 a second, so each timing below is a whole number of frames.
 * Private fields are read or set by reflection and objects are found by name or type, so renaming
 * either breaks a test only when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game does, each in the example's scene.</summary>
public class GameTests
{
    /// <summary>
    /// SceneManager.scenes is static, so Room.Build is added only on the first call; one frame runs
    /// before the static GameManager.instance is returned.
    /// </summary>
    private static GameManager NewScene()
    {
        if (SceneManager.scenes.Count == 0)
            SceneManager.scenes.Add(Room.Build);
        SceneManager.LoadScene(0);
        Engine.Frame();
        return GameManager.instance;
    }

    private static void Run(float seconds)
    {
        // Seconds round to the nearest frame at 50 a second: 0.2 gives floor(10.5) = 10 frames,
        // and the added 0.5 keeps a product such as 739.99 for 14.8 s from losing a frame.
        for (int i = 0; i < Mathf.FloorToInt(seconds * 50 + 0.5f); i++)
            Engine.Frame();
    }

    private static T Find<T>() => Object.FindObjectsOfType<T>().Single();

    private static GameObject Named(string name) => Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject;

    /// <summary>
    /// A renamed field makes GetField return null, and GetValue then throws NullReferenceException.
    /// </summary>
    private static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

    private static List<string> Played(Component c) => c.GetComponent<AudioSource>().played.Select(clip => clip.name).ToList();

    /// <summary>A game of n players, all joined, whose round starts 0.1 s in.</summary>
    private static GameManager StartRound(int numberOfPlayers)
    {
        GameManager gameManager = NewScene();
        gameManager.introDelay = 0.1f;
        gameManager.StartGame(numberOfPlayers);
        for (int i = 0; i < numberOfPlayers; i++)
            gameManager.PlayerJoined((PlayerInput.Players)i);
        // Ten frames put the round about 0.1 s in when the manager is returned; later timings
        // count from there.
        Run(0.2f);
        return gameManager;
    }

    [Fact]
    public void StartGameHidesTheMenusAndPlaysTheIntroWithOneCatAPlayer()
    {
        int[] seconds = { 70, 60, 40, 30 };
        for (int n = 1; n <= 4; n++)
        {
            GameManager gameManager = NewScene();
            GameObject playerCountPanel = Named("Player Count Panel");
            gameManager.StartGame(n);
            Engine.Frame();

            Assert.False(gameManager.joinScreen.activeSelf);
            Assert.False(playerCountPanel.activeSelf);
            Assert.True(Named("Intro Animation").GetComponent<Animator>().enabled);
            Assert.Equal(n, Get<GameObject[]>(Find<IntroSequence>(), "cats").Count(c => c.activeSelf));
            Assert.Equal(seconds[n - 1].ToString(), Named("Counter").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void OnlyJoinedPlayersSpawnUnlessJoiningIsDisabled()
    {
        GameManager gameManager = NewScene();
        gameManager.introDelay = 0.1f;
        gameManager.StartGame(2);
        gameManager.PlayerJoined(PlayerInput.Players.Player2);
        Assert.Equal(Color.white, gameManager.playerJoinSprites[1].color);
        Assert.NotEqual(Color.white, gameManager.playerJoinSprites[0].color);
        Run(0.2f);

        PlayerCharacterController cat = Find<PlayerCharacterController>();
        // The lone cat takes spawn point and material 1, so both follow the player's number, not
        // the join order.
        Assert.Equal(gameManager.spawnPoints[1].position, cat.transform.position);
        Assert.Same(gameManager.catMats[1], cat.GetComponent<MeshRenderer>().material);

        gameManager = NewScene();
        gameManager.introDelay = 0.1f;
        gameManager.disablePlayersJoined = true;
        gameManager.StartGame(2);
        Run(0.2f);
        Assert.Equal(2, Object.FindObjectsOfType<PlayerCharacterController>().Length);
    }

    [Fact]
    public void TheRoundCountsDownHurriesAndEndsWithTheDoorOpen()
    {
        GameManager gameManager = StartRound(4);
        Text counter = Named("Counter").GetComponent<Text>();
        Assert.True(counter.enabled);
        Assert.Equal(gameManager.canvas.transform, Named("Start Message(Clone)").transform.parent);

        // About 5.1 s into the 30 s four-player round the counter reads 25.
        Run(5);
        Assert.Equal("25", counter.text);
        // No hurry message at about 19.9 s, one under the canvas by 20.1 s, with ten seconds left.
        Run(14.8f);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Hurry Message(Clone)");
        Run(0.2f);
        Assert.Equal(gameManager.canvas.transform, Named("Hurry Message(Clone)").transform.parent);

        Run(10);
        Assert.Equal("0", counter.text);
        Assert.All(Object.FindObjectsOfType<PlayerCharacterController>(), cat => Assert.False(cat.enabled));
        Assert.Empty(Get<List<GameObject>>(gameManager.cameraBehaviour, "targets"));
        Assert.Equal("Open", gameManager.door.lastTrigger);
    }

    [Fact]
    public void ItemsAreScoredAgainstTheirStartLeftToRightAndPlayerOneGetsTheEndControls()
    {
        GameManager gameManager = StartRound(4);
        // Index 0 is the leftmost item by target x, and the moves below match that order.
        List<Item> items = gameManager.items.OrderBy(item => item.GetTargetX()).ToList();
        Vector3[] start = items.Select(item => item.transform.position).ToArray();
        while (gameManager.door.lastTrigger == null)
            Engine.Frame();

        // Unmoved items score Valid, a 5-unit shift Hmm and a 50-unit shift Invalid; more than
        // five items would index past this array.
        Vector3[] moves = { Vector3.zero, new Vector3(5, 0, 0), new Vector3(50, 0, 0), Vector3.zero, Vector3.zero };
        for (int i = 0; i < items.Count; i++)
            items[i].transform.position = start[i] + moves[i];
        Run(2.5f);

        ScorePopUp[] popUps = Object.FindObjectsOfType<ScorePopUp>();
        // This order takes FindObjectsOfType to return pop-ups as they were made, left to right.
        Assert.Equal(new[] { "Valid", "Hmm", "Invalid", "Valid", "Valid" }, popUps.Select(p => p.GetComponent<SpriteRenderer>().sprite.name));
        Near(items[2].transform.position, popUps[2].transform.position);
        // The Hmm highlight marks item 1's start, while a pop-up sits where its item now lies.
        Near(start[1], Object.FindObjectsOfType<MeshRenderer>().Single(r => r.material == gameManager.highlightMaterialHmm).transform.position);
        Assert.True(Get<bool>(Object.FindObjectsOfType<PlayerInput>()[0], "endGame"));
    }

    [Fact]
    public void APlayerMovesPicksUpPutsDownAndThrowsAnItem()
    {
        GameManager gameManager = StartRound(1);
        PlayerCharacterController cat = Find<PlayerCharacterController>();
        Item book = gameManager.items.Single(item => item.gameObject.name == "Book");
        Player input = ReInput.players.GetPlayer(0);
        input.SetAxis("Move Vertical", 1);
        Run(1);
        input.SetAxis("Move Vertical", 0);
        Run(0.1f);
        // Moving only along z keeps x at -3 to three decimals; the cat ends about one unit
        // forward, facing +z.
        Assert.Equal(-3, cat.transform.position.x, 3);
        Assert.InRange(cat.transform.position.z, 0.8f, 1.1f);
        Near(Vector3.forward, cat.transform.forward);

        input.Press("Pick Up");
        Run(0.1f);
        // The held book rides one up and one ahead of the cat; the offset (0, 1, 1) is ahead only
        // because the cat faces +z.
        Assert.Equal(LayerMask.NameToLayer("ItemsHeld"), book.gameObject.layer);
        Near(new Vector3(-4, 0, 2), Object.FindObjectsOfType<MeshRenderer>().Single(r => r.material == gameManager.highlightMaterial).transform.position);
        Near(cat.transform.position + new Vector3(0, 1, 1), book.transform.position);

        input.Press("Pick Up");
        Run(0.1f);
        // A second press sets the book down one unit ahead and clears the highlight.
        Near(cat.transform.position + cat.transform.forward, book.transform.position);
        Assert.DoesNotContain(Object.FindObjectsOfType<MeshRenderer>(), r => r.material == gameManager.highlightMaterial);

        input.Press("Pick Up");
        Run(0.1f);
        input.Press("Throw");
        Run(2);
        // Exact equality holds because the stub physics step sets a landing body's y to exactly
        // the Ground object's height, taken here to be 0.
        Assert.Equal(0, book.transform.position.y);
        Assert.True(book.transform.position.z > cat.transform.position.z + 5);
    }

    [Fact]
    public void TheIntroEndsAndTheCloudSweepsItsWaypointsBlowingItemsAwayAndShakingTheScreen()
    {
        GameManager gameManager = NewScene();
        // A collider without an Item in the cloud's path is left alone.
        new GameObject("Bystander") { transform = { position = new Vector3(-11, 0.5f, 2) } }.AddComponent<SphereCollider>();
        Vector3[] start = gameManager.items.Select(item => item.transform.position).ToArray();
        GameObject introAnimation = Named("Intro Animation");
        MessyCloud cloud = Find<MessyCloud>();
        ScreenShaker shaker = Find<ScreenShaker>();
        gameManager.StartGame(2);
        // With the default delay the intro ends between 7.9 and 8.1 s after StartGame.
        Run(7.9f);
        Assert.True(introAnimation.activeSelf);
        Assert.False(cloud.active);
        Run(0.2f);
        Assert.False(introAnimation.activeSelf);
        Assert.True(cloud.GetComponent<ParticleSystem>().isPlaying);

        List<Vector3> path = new List<Vector3>();
        bool shook = false;
        // Sampled every frame while the cloud is active: its sound must keep playing, any nonzero
        // shake counts, and each position is logged for the waypoint check.
        while (cloud.active)
        {
            Assert.True(cloud.GetComponent<AudioSource>().isPlaying);
            shook |= shaker.FinalPositionalShake.magnitude > 0;
            Engine.Frame();
            path.Add(cloud.transform.position);
        }
        Assert.True(shook);
        // Lying within 0.01 of a logged position means the cloud must land on every waypoint at
        // some frame, not just pass near it.
        Assert.All(Get<List<Transform>>(cloud, "cloudPoints"), point => Assert.Contains(path, p => Vector3.Distance(p, point.position) < 0.01f));
        Assert.False(cloud.GetComponent<ParticleSystem>().isPlaying);
        for (int i = 0; i < start.Length; i++)
            Assert.True(Vector3.Distance(start[i], gameManager.items[i].transform.position) > 0.1f);

        // Started again, the cloud sets off anew from where it stopped.
        Vector3 end = cloud.transform.position;
        cloud.StartCloud();
        Engine.Frame();
        // One frame after restarting, the cloud is deltaTime / timePerPoint of the way from where
        // it stopped to the first waypoint; with 0.02 s frames and a timePerPoint of 2 that is 1%.
        Near(Vector3.Lerp(end, Get<List<Transform>>(cloud, "cloudPoints")[0].position, Time.deltaTime / Get<float>(cloud, "timePerPoint")), cloud.transform.position);
    }

    [Fact]
    public void TheMusicGoesFromIntroToCloudToPlaySong()
    {
        GameManager gameManager = NewScene();
        AudioPlayer audioPlayer = Find<AudioPlayer>();
        Assert.Equal(new[] { "Intro Song" }, Played(audioPlayer));
        gameManager.StartGame(1);
        // The cloud song joins between 9.1 and 9.3 s after StartGame, and the play song between
        // 15.0 and 15.4 s.
        Run(9.1f);
        Assert.Single(Played(audioPlayer));
        Run(0.2f);
        Assert.Equal(new[] { "Intro Song", "Cloud Song" }, Played(audioPlayer));
        Run(5.7f);
        Assert.Equal(2, Played(audioPlayer).Count);
        Run(0.4f);
        Assert.Equal(new[] { "Intro Song", "Cloud Song", "Play Song" }, Played(audioPlayer));
    }

    [Fact]
    public void TheCameraFollowsItsTargetsMidpointWithinBoundsAndShakes()
    {
        CameraBehaviour rig = NewScene().cameraBehaviour;
        GameObject left = new GameObject("Left") { transform = { position = new Vector3(-4, 0, 0) } };
        GameObject right = new GameObject("Right") { transform = { position = new Vector3(6, 0, 0) } };
        rig.AddTarget(left);
        rig.AddTarget(right);
        // Ten seconds lets the rig settle on the midpoint of -4 and 6, which is 1.
        Run(10);
        Near(new Vector3(1, 0, 0), rig.transform.position, 0.05f);

        // Three targets on one spot: the rig goes to that spot.
        rig.RemoveAllTargets();
        for (int i = 0; i < 3; i++)
            rig.AddTarget(new GameObject("Stacked") { transform = { position = new Vector3(5, 0, 0) } });
        Run(10);
        Near(new Vector3(5, 0, 0), rig.transform.position, 0.05f);

        // The bounds are 30 to each side, and the view must stay within them. The field of view is
        // the vertical angle, so on a 16:9 screen the view is about 91.5° wide.
        rig.RemoveAllTargets();
        rig.AddTarget(right);
        // The lone target at 40 is past the +30 bound, so the rig stops short of it.
        right.transform.position = new Vector3(40, 0, 0);
        Run(10);
        Camera camera = Camera.main;
        // tan(half width) = tan(fov / 2) × width / height; at a 60° field of view on 16:9 that is
        // 0.577 × 1.778 ≈ 1.026, about 45.7°.
        float halfWidth = Mathf.Atan(Mathf.Tan(camera.fieldOfView / 2 * Mathf.Deg2Rad) * camera.pixelWidth / camera.pixelHeight);
        // The rig stops at 30 less the sideways reach of the view's edge, sin(halfWidth) times the
        // camera's distance, to one decimal.
        Assert.Equal(30 - Mathf.Sin(halfWidth) * camera.transform.localPosition.magnitude, rig.transform.position.x, 1);

        // Without Z compensation the distance stays as it is with targets level in Z.
        float distance = camera.transform.localPosition.magnitude;
        // The private compensateYDist flag is cleared by reflection; the distance must then hold
        // to two decimals.
        typeof(CameraBehaviour).GetField("compensateYDist", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rig, false);
        Run(1);
        Assert.Equal(distance, camera.transform.localPosition.magnitude, 2);

        rig.CameraShake();
        Engine.Frame();
        Assert.NotEqual(0, Find<ScreenShaker>().FinalPositionalShake.magnitude);
    }

    [Fact]
    public void TheLogoFadesOutOverTwoSeconds()
    {
        GameManager gameManager = NewScene();
        Image logo = Named("Logo").GetComponent<Image>();
        gameManager.StartGame(1);
        Run(1);
        // Halfway through the two-second fade the alpha is about 0.5 to one decimal; by 2.1 s the
        // logo is deactivated.
        Assert.Equal(0.5f, logo.color.a, 1);
        Run(1.1f);
        Assert.False(logo.gameObject.activeSelf);
    }

    [Fact]
    public void AnItemPlaysAThrowClipWhenLetGoAndAHitClipWhenItLands()
    {
        GameManager gameManager = NewScene();
        Item item = gameManager.items[0];
        item.PickedUp(gameManager.transform);
        item.Thrown(Vector3.up * 5);
        Assert.Equal(new[] { "Throw" }, Played(item));
        // A 5 unit/s upward throw rises for about 5 / 9.81 ≈ 0.51 s, so no Hit by 0.5 s; it comes
        // once the item lands, by 1.5 s.
        Run(0.5f);
        Assert.Single(Played(item));
        Run(1);
        Assert.Equal(new[] { "Throw", "Hit" }, Played(item));
    }

    [Fact]
    public void PlayerOnesRestartAfterTheEndLoadsTheSceneAnew()
    {
        GameManager first = StartRound(4);
        // 32.5 s more carries the 30 s round past its end and the scoring, one pop-up per item.
        Run(32.5f);
        Assert.Equal(5, Object.FindObjectsOfType<ScorePopUp>().Length);

        ReInput.players.GetPlayer(0).Press("Restart");
        Engine.Frame();
        Engine.Frame();
        // A destroyed Unity object converts to false, so the reload has destroyed the first
        // manager.
        Assert.False(first);
        Assert.NotNull(GameManager.instance);
        Assert.True(GameManager.instance.joinScreen.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<ScorePopUp>());
        Assert.Empty(Object.FindObjectsOfType<PlayerCharacterController>());
    }

    [Fact]
    public void AHeldItemCantBeTakenByAnotherCatAndADisabledCatDropsItAndIgnoresInput()
    {
        GameManager gameManager = StartRound(2);
        PlayerCharacterController[] cats = Object.FindObjectsOfType<PlayerCharacterController>();
        Item book = gameManager.items.Single(item => item.gameObject.name == "Book");
        // cats[0] picks the book up first, so cats[1]'s PickUp and Throw must leave it held by
        // cats[0].
        cats[0].transform.position = new Vector3(-4, 0, 1);
        cats[1].transform.position = new Vector3(-4, 0, 0.5f);
        cats[0].PickUp();
        cats[1].PickUp();
        cats[1].Throw();
        Engine.Frame();
        Assert.Equal(LayerMask.NameToLayer("ItemsHeld"), book.gameObject.layer);
        Near(cats[0].transform.position + new Vector3(0, 1, 1), book.transform.position);

        // Disabled, cats[0] drops the book onto the Items layer and ignores its next PickUp; a
        // second later the book is on the ground.
        cats[0].Disable();
        cats[0].PickUp();
        Run(1);
        Assert.Equal(LayerMask.NameToLayer("Items"), book.gameObject.layer);
        Assert.Equal(0, book.transform.position.y);
    }
}
