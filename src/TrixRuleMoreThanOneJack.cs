/*
 * In Trix with two or more legal Jacks, chooses which Jack to play. It prefers the suit whose
 * lowest card in the hand is smallest, since that suit has the furthest to go.
 */
using System.Linq;

public class TrixRuleMoreThanOneJack : AiPlayRule
{
    public TrixRuleMoreThanOneJack()
        : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;

        var currentPlayer = game.CurrentGamePlayer;
        var filteredValidCards = currentPlayer.FilterValidCards();
        var jacks = filteredValidCards.Count(pc => pc.value == PlayableCard.Value.Jack);
        if (jacks <= 1)
            return null;

        // Ace is the starting bound, and each Jack's suit is compared by its lowest held value.
        // For example, with legal Jacks of clubs (hand 3, J) and diamonds (7, J), clubs sets the
        // target to 3, diamonds' 7 fails, and the Jack of clubs is played.
        var targetValue = PlayableCard.Value.Ace;
        var chosenSuit = PlayableCard.Suit.Spades;
        foreach (var card in filteredValidCards.Where(pc => pc.value == PlayableCard.Value.Jack))
        {
            var sameSuitCards = currentPlayer.hand.Where(pc => pc.suit == card.suit).OrderBy(pc => pc.value);
            var smallestValueWithSameSuit = sameSuitCards.First().value;
            // Using <= means a tie moves the choice to the later Jack.
            if (smallestValueWithSameSuit <= targetValue)
            {
                targetValue = smallestValueWithSameSuit;
                chosenSuit = card.suit;
            }
        }

        return currentPlayer.FilterValidCards().FirstOrDefault(pc => pc.value == PlayableCard.Value.Jack && pc.suit == chosenSuit);      
    }
}
