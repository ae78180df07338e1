/*
 * In a Trix game, plays the first legal Two in the order FilterValidCards returns. It returns null
 * when there is none or the game is not Trix, so later rules decide.
 */
using System.Linq;

public class TrixRuleAlwaysPlayTwo : AiPlayRule
{
    public TrixRuleAlwaysPlayTwo()
        : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;

        var currentPlayer = game.CurrentGamePlayer;
        var filteredValidCards = currentPlayer.FilterValidCards();
        return filteredValidCards.FirstOrDefault(pc => pc.value == PlayableCard.Value.Two) ;       
    }
}
