/*
 * Polls the pause overlay's three buttons every frame. Each one first hides the overlay, then
 * resume unpauses through the game controller, restart fades into the game scene, and exit
 * activates the end screen object.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public SimpleButton playButton;
    public SimpleButton restartButton;
    public SimpleButton exitButton;

    private void Start()
    {
    }

    private void Update()
    {
        if (this.playButton.isPressed())
        {
            base.gameObject.SetActive(false);
            GameController.instance.unpauseGame();
        }
        if (this.restartButton.isPressed())
        {
            base.gameObject.SetActive(false);
            GameController.instance.transition.fadeIn("game");
        }
        if (this.exitButton.isPressed())
        {
            base.gameObject.SetActive(false);
            GameController.instance.endScreen.gameObject.SetActive(true);
        }
    }
}
