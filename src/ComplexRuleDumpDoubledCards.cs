/*
 * When following in the Complex game, drops a doubled card under a higher card already in the
 * trick, trying the doubled valid cards from highest value down; it returns null when leading or
 * when none fits.
 */
using System;
using System.Linq;

public class ComplexRuleDumpDoubledCards : AiPlayRule
{
    public ComplexRuleDumpDoubledCards() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        PlayableCard.Suit? trickSuit = game.complexSubGame.currentTrick.Suit;
        if (trickSuit == null)
        {
            return null;
        }

        var currentTrick = game.complexSubGame.currentTrick;

        var validPlays = tp.FilterValidCards();
        var chosenCards = validPlays.Where(pc=> game.complexSubGame.DoubledCards.Contains(pc)).OrderByDescending(pc=> pc.value).ToList();
        foreach (var card in chosenCards)
        {
            // True when an earlier play of the same suit outranks this card.
            var willWinTrick = currentTrick.plays.Any(te => te.Card.suit == card.suit && te.Card.value > card.value);
            if (willWinTrick)
            {
                return card;
            }
        }
        return null;
    }
}
