/*
 * In a solo Complex game, checks each other player who has not yet played to the current trick and
 * the cards in their hand that appear in DoubledCards. For each such card, it plays the current
 * player's highest valid card of that suit valued Queen or lower, but only if the current player
 * has at least as many of those as the other player holds in the suit. The first match wins;
 * otherwise the result is null. No check is made on whether a suit has been led.
 */
using System.Linq;

internal class ComplexRuleSmartAvoidDoubledCards : AiPlayRule
{
    public ComplexRuleSmartAvoidDoubledCards() : base(AiLevel.Easy)
    { }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Solo)
            return null;

        TrixPlayer CurrentPlayer = game.CurrentGamePlayer;
        ComplexSubGame.Trick currentTrick = game.complexSubGame.currentTrick;
        var currentCards = CurrentPlayer.FilterValidCards();

        foreach (var player in game.players)
        {
            // Don't lead to a player that can double
            if (player.playerIndex == CurrentPlayer.playerIndex) continue;
            // Players already in currentTrick.plays cannot answer this card, so only those still
            // to play are weighed.
            if (currentTrick.plays.Any(te => te.playerIndex == player.playerIndex)) continue;

            var DoubledCards = player.hand.cards.Where(pc => game.complexSubGame.DoubledCards.Contains(pc)).ToList();

            foreach (var card in DoubledCards)
            {
                // Keeps only cards up to the Queen, ordered high to low, so the first one is the
                // highest card under that cap.
                var sameSuitHasMatchingOrHigherCards = currentCards.Where(pc => pc.suit == card.suit && pc.value <= PlayableCard.Value.Queen).OrderByDescending(pc => pc.value).ToList();

                int sameSuitCount = sameSuitHasMatchingOrHigherCards.Count;
                int playerCountSuit = player.SuitCount(card.suit);
                // Example: the other player holds three Hearts including a doubled one, and the
                // current player has 10, 8 and 4 of Hearts valid; 3 >= 3 holds, so the 10 is
                // returned. With only two such Hearts the next card is tried.
                if (sameSuitCount > 0 && sameSuitCount >= playerCountSuit)
                {
                    return sameSuitHasMatchingOrHigherCards.FirstOrDefault();
                }
            }
        }

        return null;
    }
}
