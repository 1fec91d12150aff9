using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

/// <summary>
/// Reads the Rewired player with this number and hands its move axes and presses to the
/// PlayerCharacterController beside it. After EndGameControls only the Restart press is read.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    public enum Players
    {
        Player1,
        Player2,
        Player3,
        Player4
    }

    private Player player;
    private PlayerCharacterController controller;
    private bool endGame;

    void Awake()
    {
        controller = GetComponent<PlayerCharacterController>();
    }

    public void Init(Players id)
    {
        player = ReInput.players.GetPlayer((int)id);
    }

    public void EndGameControls()
    {
        endGame = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (player == null)
            return;

        if (endGame)
        {
            if (player.GetButtonDown("Restart"))
            {
                SceneManager.LoadScene(0);
            }
            return;
        }

        controller.Move(new Vector3(player.GetAxis("Move Horizontal"), 0, player.GetAxis("Move Vertical")));
        if (player.GetButtonDown("Pick Up"))
        {
            controller.PickUp();
        }
        if (player.GetButtonDown("Throw"))
        {
            controller.Throw();
        }
    }
}
