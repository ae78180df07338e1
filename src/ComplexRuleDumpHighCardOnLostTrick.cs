/*
 * In partnership Complex games, once IsLastPlay holds and IsPlayerWinningTrick holds for the
 * player two seats on, plays the highest-valued valid card that is neither a queen nor the card
 * whose text is KH; otherwise it returns null.
 */
using System.Linq;

public class ComplexRuleDumpHighCardOnLostTrick : AiPlayRule
{
    public ComplexRuleDumpHighCardOnLostTrick() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        if(game.scoreType != TrixGame.ScoringType.Partnership)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        var playerWinningTrick = game.players[(tp.playerIndex + 2) % 4];

        var currentTrick = game.complexSubGame.currentTrick;

        if (!IsLastPlay(currentTrick) || !IsPlayerWinningTrick(currentTrick, playerWinningTrick))
        {
            return null;
        }

        var validPlays = tp.FilterValidCards();
        return validPlays.Where(pc=> pc.value != PlayableCard.Value.Queen && pc.ToString() != "KH").OrderByDescending(pc => pc.value).FirstOrDefault();
    }
}
