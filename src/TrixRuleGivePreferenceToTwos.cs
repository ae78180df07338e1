/*
 * In Trix, leads from a suit where the hand holds a Two. For example, holding the Two of hearts
 * with legal cards 5 of clubs then 9 of hearts, it plays the 9 of hearts.
 */
using System.Collections.Generic;
using System.Linq;

public class TrixRuleGivePreferenceToTwos : AiPlayRule
{
    public TrixRuleGivePreferenceToTwos() : base(AiLevel.Easy)
    {}
    
    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;

        var currentPlayer = game.CurrentGamePlayer;
        var filteredValidCards = currentPlayer.FilterValidCards();
        // Suits are taken from the whole hand, not only from the legal cards.
        List<PlayableCard.Suit> suitsWithTwo = currentPlayer.hand.Where(pc => pc.value == PlayableCard.Value.Two).Select(pc => pc.suit).ToList();
        if(suitsWithTwo.Count == 0)
            return null;
        
        // Null when no legal card matches a Two's suit.
        return filteredValidCards.FirstOrDefault(pc => suitsWithTwo.Contains(pc.suit));
    }
}
