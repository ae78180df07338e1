/*
 * Shows the score panel that matches the game's scoring type and animates it open and closed. When
 * a game is created, it passes the game to both panels, activates the solo or partnership one, and
 * subscribes to the game's end. The game's end shows the board with exitAfterHide set, so the next
 * Hide leads out of the game.
 */
using UnityEngine;

public class TrixScoreboard : BitStrap.Singleton<TrixScoreboard>
{
    //Objects Data
    public SoloScoreboard soloPanel;
    public PartnershipScoreboard partnershipPanel;

    public string openTrigger;
    public string closeTrigger;

    private GameObject panel;
    private TrixGame game;

    /// <summary>
    /// Records which trigger was sent last, so Show and Hide fire their trigger only on a change.
    /// </summary>
    private bool state = false;
    private bool exitAfterHide;
    private Animator animator;

    // Use this for initialization
    private void Start()
    {
        TrixGameView.Instance.onGameCreated += OnGameCreated;

        soloPanel.gameObject.SetActive(false);
        partnershipPanel.gameObject.SetActive(false);

        animator = GetComponent<Animator>();
        state = false;
    }

    private void OnGameCreated(TrixEventHandler g)
    {
        game = g.game;

        soloPanel.game = game;
        partnershipPanel.game = game;

        // Only the chosen panel is activated; Start deactivated both.
        panel = game.scoreType == TrixGame.ScoringType.Solo
            ? soloPanel.gameObject
            : partnershipPanel.gameObject;

        panel.SetActive(true);

        game.onGameEnded += ShowAndClose;
    }

    public void Toggle()
    {
        if (state)
            Hide();
        else
            Show();
    }

    public void Show()
    {
        if (state)
            return;

        animator.SetTrigger(openTrigger);
        state = true;
    }

    private void ShowAndClose()
    {
        exitAfterHide = true;
        Show();
    }

    public void Hide()
    {
        if (!state)
            return;
        
        Debug.Log("AA CLOSE");
        // After the game has ended, a networked game closes the board and opens EloChangeWindow.
        // Any other handler exits directly without sending the close trigger or resetting state.
        if (exitAfterHide)
        {
            var handler = TrixGameView.Instance.eventHandler as TrixNetworker;

            if (handler != null)
            {
                animator.SetTrigger(closeTrigger);
                state = false;
                EloChangeWindow.Instance.Open();
            }
            else
            {
                TrixGameView.Instance.eventHandler.Exit();
            }
        }
        else
        {
            animator.SetTrigger(closeTrigger);
            state = false;
        }
    }
}
