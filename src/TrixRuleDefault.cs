/*
 * Last-resort Trix play: the first legal card. It is null only outside Trix or when
 * FilterValidCards returns nothing.
 */
using System.Linq;

public class TrixRuleDefault : AiPlayRule
{
    public TrixRuleDefault() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;
        
        var currentPlayer = game.CurrentGamePlayer;
        return currentPlayer.FilterValidCards().FirstOrDefault();
    }
}
