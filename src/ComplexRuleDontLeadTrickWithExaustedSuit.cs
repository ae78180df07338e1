using System;
using System.Linq;

internal class ComplexRuleDontLeadTrickWithExaustedSuit : AiPlayRule
{
    public ComplexRuleDontLeadTrickWithExaustedSuit() : base(AiLevel.Easy)
    {
    }

    /// <summary>
    /// When leading, plays the lowest card of the first of its suits that some opponent still holds,
    /// so the lead is not a suit nobody else can follow.
    /// </summary>
    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        var trickSuit = game.complexSubGame.currentTrick.Suit;
        if (trickSuit != null)
        {
            return null;
        }

        var validPlays = tp.FilterValidCards();
        PlayableCard.Suit? chosenSuit = null;
        foreach (var pair in RulesUtil.GetSuitCount(validPlays))
        {
            var suit = pair.Key;
            var count = game.players.Where(player => player.playerIndex != tp.playerIndex).Sum(player => player.hand.Count(pc => pc.suit == suit));
            if (pair.Value != 0 && count != 0)
            {
                chosenSuit = suit;
                break;
            }
        }

        if (chosenSuit != null)
        {
            return validPlays.Where(pc=> pc.suit == chosenSuit.Value).OrderBy(pc=> pc.value).FirstOrDefault();
        }
        return null;
    }
}
