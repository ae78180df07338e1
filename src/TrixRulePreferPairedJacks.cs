/*
 * In Trix, plays a legal Jack whose Queen of the same suit is also in the hand. The first such
 * Jack in legal-card order is chosen, and the rule returns null when no Jack is paired.
 */
using System.Linq;

public class TrixRulePreferPairedJacks : AiPlayRule
{
    public TrixRulePreferPairedJacks() : base(AiLevel.Easy)
    {}
    
    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;

        var currentPlayer = game.CurrentGamePlayer;
        var filteredValidCards = currentPlayer.FilterValidCards();
        
        foreach (var jack in filteredValidCards.Where(pc => pc.value == PlayableCard.Value.Jack))
        {
            PlayableCard queen = currentPlayer.hand.FirstOrDefault(pc => pc.value == PlayableCard.Value.Queen && pc.suit == jack.suit);
            if (queen != null)
                return jack;
        }
        return null;
    }
}
