using System;
using System.Collections.Generic;
using System.Linq;

public class ComplexRuleLeadTrickOpHasDouble : AiPlayRule
{
    public ComplexRuleLeadTrickOpHasDouble() : base(AiLevel.Easy)
    {
    }

    /// <summary>
    /// In solo scoring, when leading, plays the highest card below the Queen in a suit in which an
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

        var opponentDoubledCards = new List<PlayableCard>();
        foreach(var player in game.players)
        {
            if (player.playerIndex == tp.playerIndex)
            {
                continue;
            }

            opponentDoubledCards.AddRange(player.hand.Where(pc=> !pc.played && game.complexSubGame.DoubledCards.Contains(pc)));

        }

        var validPlays = tp.FilterValidCards();
        foreach (var card in opponentDoubledCards)
        {
            var cardtoBePlays = validPlays.Where(pc=> pc.suit == card.suit && pc.value < PlayableCard.Value.Queen).OrderByDescending(pc=> pc.value).FirstOrDefault();
            if(cardtoBePlays != null)
            {
                return cardtoBePlays;
            }
        }
        return null;
    }
}
