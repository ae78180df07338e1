/*
 * Shows the kingdom choice panel and sends the picked game type either to a callback passed to
 * Show or, when there is none, to the game's event handler. Start subscribes to game creation.
 * Each created game then gets two hooks: its kingdom-choice event can show a warning, and its
 * kingdom-chosen event hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class KingdomSelectionView : BitStrap.Singleton<KingdomSelectionView>
{
    //Objects References
    public Text selectionWarningText;
    public GameObject selectionPanel;

    /// <summary>
    /// Single-use callback. SelectGameType clears it after it fires, so the next selection without
    /// a new Show goes to the event handler instead.
    /// </summary>
    private Action<int> onKingdomSelection;
    private PlayTimer playTimer;

    private void Awake()
    {
        ForceSingletonInstance();
    }

    // Use this for initialization
    private void Start()
    {
        TrixGameView.Instance.onGameCreated += OnGameCreated;
        Hide();
    }

    private void OnGameCreated(TrixEventHandler g)
    {
        g.onKingdomChoice += VerifyAndShowWarning;
        g.onKingdomChosen += Hide;
    }

    private void VerifyAndShowWarning(TrixPlayer player)
    {
        var index = TrixGameView.Instance.PlayerToIndex(player);

        // The warning appears only when the choosing player's seat is not of Remote type.
        if (TrixGameView.Instance.players[index].playerType != TrixPlayerView.Type.Remote)
            selectionWarningText.gameObject.SetActive(true);
    }

    public void Show(Action<int> onSelection)
    {
        playTimer = PlayTimer.Instance;
        onKingdomSelection = onSelection;
        selectionPanel.SetActive(true);
    }

    public void SelectGameType(int t)
    {
        Hide();

        if (onKingdomSelection != null)
        {
            onKingdomSelection(t);
            onKingdomSelection = null;
        }
        else
            TrixGameView.Instance.eventHandler.ChoseKingdom((TrixGame.GameType) t);
    }

    private void Hide()
    {
        selectionPanel.SetActive(false);
        selectionWarningText.gameObject.SetActive(false);
    }
}
