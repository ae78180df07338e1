using System;
using System.Collections.Generic;
using System.Linq;

public class ComplexRuleLeadTrickOpHasDouble : AiPlayRule
{
    public ComplexRuleLeadTrickOpHasDouble() : base(AiLevel.Easy)
    {
    }

    /// <summary>
    /// In solo scoring, when leading, plays the highest card below 10 in a suit in which an
    /// opponent holds an unplayed doubled card, hoping to draw it out.
    /// </summary>
    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        if (game.scoreType != TrixGame.ScoringType.Solo)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        var trickSuit = game.complexSubGame.currentTrick.Suit;
        if (trickSuit != null)
        {
            return null;
        }

        var suitsWhereOpHad10orAbove = new List<PlayableCard>();
        foreach(var player in game.players)
        {
            if (player.playerIndex == tp.playerIndex)
            {
                continue;
            }

            suitsWhereOpHad10orAbove.AddRange(player.hand.Where(pc=> !pc.played && game.complexSubGame.DoubledCards.Contains(pc)));

        }

        var validPlays = tp.FilterValidCards();
        foreach (var card in suitsWhereOpHad10orAbove)
        {
            var cardtoBePlays = validPlays.Where(pc=> pc.suit == card.suit && (int)pc.value < 10).OrderByDescending(pc=> pc.value).FirstOrDefault();
            if(cardtoBePlays != null)
            {
                return cardtoBePlays;
            }
        }
        return null;
    }
}
