using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the last cleared trick of the Complex: each play, doubled cards and the winner.
/// </summary>
public class ComplexLastTrickView : BitStrap.Singleton<ComplexLastTrickView>
{
    //Objects References
    public GameObject panel;
    public Text trickText;

    private void Start()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// Opens only when a trick has been cleared.
    /// </summary>
    public void Toggle()
    {
        if (panel.activeSelf)
        {
            panel.SetActive(false);
            return;
        }

        TrixGame game = TrixGameView.Instance.game;
        if (game == null || game.complexSubGame.tricks.Count == 0)
            return;

        ComplexSubGame.Trick trick = game.complexSubGame.tricks.Last();
        var summary = new StringBuilder();

        foreach (ComplexSubGame.TrickEntry play in trick.plays)
        {
            summary.AppendFormat("{0}: {1}{2}\n", play.Player.playerName, play.Card, play.doubled ? " (x2)" : "");
        }

        summary.AppendFormat("Winner: {0}", trick.Winner.playerName);
        trickText.text = summary.ToString();
        panel.SetActive(true);
    }

    private void Update()
    {
        // The button only exists during the Complex, so the view closes with it.
        if (panel.activeSelf && !(TrixGameView.Instance.game != null
            && TrixGameView.Instance.game.CurrentGame is ComplexSubGame))
            panel.SetActive(false);
    }
}
