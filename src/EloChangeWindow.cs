using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a networked game; lists the rating changes of a ranked game, and closing it leaves
/// the room.
/// </summary>
public class EloChangeWindow : BitStrap.Singleton<EloChangeWindow>
{
    //Objects References
    public GameObject panel;
    public Text changesText;

    private List<EloChange> changes = new List<EloChange>();
    private Dictionary<string, string> names = new Dictionary<string, string>();

    private void Start()
    {
        panel.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Names start as the profile id and are replaced as the profile lookups answer.
    /// </summary>
    public void Setup(List<EloChange> eloChanges)
    {
        changes = eloChanges ?? new List<EloChange>();

        foreach (EloChange change in changes)
        {
            string id = change.profileId;
            if (!names.ContainsKey(id))
                names[id] = id;

            BcProfileCache<PlayerSummaryData>.FindProfile(id, profile =>
            {
                if (profile != null)
                {
                    names[id] = profile.DisplayName;
                    Refresh();
                }
            });
        }

        Refresh();
    }

    public void Open()
    {
        Refresh();
        panel.SetActive(true);
    }

    /// <summary>
    /// The OK button: the game is over, so closing the window leaves the room.
    /// </summary>
    public void Close()
    {
        panel.SetActive(false);

        if (InterstitialsController.Instance != null)
            InterstitialsController.Instance.OnMultiplayerGameEnd();

        TrixGameView.Instance.eventHandler.Exit();
    }

    private void Refresh()
    {
        var lines = new List<string>();

        foreach (EloChange change in changes)
        {
            lines.Add(string.Format("{0}: {1} -> {2} ({3:+0;-0;0})",
                names.ContainsKey(change.profileId) ? names[change.profileId] : change.profileId, change.oldElo, change.newElo, change.newElo - change.oldElo));
        }

        changesText.text = string.Join("\n", lines.ToArray());
    }
}
