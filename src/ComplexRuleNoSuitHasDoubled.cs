/*
 * When the current player in a Complex game cannot follow the led suit, plays the highest valid
 * card listed in the subgame's DoubledCards; returns null when no suit has been led, the player
 * can follow, or no such card is held.
 */
using System.Linq;
using System.Collections.Generic;

public class ComplexRuleNoSuitHasDoubled : AiPlayRule
{
    public ComplexRuleNoSuitHasDoubled() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;

        if (game.complexSubGame.currentTrick.Suit == null)
            return null;

        var TrickSuit = game.complexSubGame.currentTrick.Suit.Value;

        List<PlayableCard> Valids = CurrentPlayer.FilterValidCards();

        if (Valids.Any(pc => pc.suit == TrickSuit)) return null;

        IEnumerable<PlayableCard> DoubledCards = Valids.Where(card => game.complexSubGame.DoubledCards.Contains(card) && card.suit != TrickSuit);

        // Highest value first, so the most valuable doubled card goes out first; null when the
        // filter is empty.
        return DoubledCards.OrderByDescending(x => x.value).FirstOrDefault();
    }
}
