/*
 * In partnership Trix, plays the first legal card after dropping Jacks in suits where either
 * opponent has a visible Two. The left opponent sits at index + 1 and the right at index + 3.
 */
using System.Linq;

internal class TrixRulePartnershipAvoidOpposingJack : AiPlayRule
{
    public TrixRulePartnershipAvoidOpposingJack()
        : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Trix)
            return null;

        if (game.scoreType != TrixGame.ScoringType.Partnership)
            return null;

        var currentPlayer = game.CurrentGamePlayer;
        var leftOpponent = game.players[(currentPlayer.playerIndex + 1) % 4];
        var rightOpponent = game.players[(currentPlayer.playerIndex + 3) % 4];
        var filteredValidCards = currentPlayer.FilterValidCards();
        var leftTwos = leftOpponent.hand.Where(pc => pc.visible && pc.value == PlayableCard.Value.Two);
        var rightTwos = rightOpponent.hand.Where(pc => pc.visible && pc.value == PlayableCard.Value.Two);
        var twos = leftTwos.Union(rightTwos).Select(x => x.suit).ToList();
        // RemoveAll edits the list FilterValidCards returned, so only that copy is changed.
        filteredValidCards.RemoveAll(pc => pc.value == PlayableCard.Value.Jack && twos.Any(c => c == pc.suit));
        // This answers whenever any card survives. Engine rules listed after it therefore run in
        // partnership Trix only when every legal card was a removed Jack.
        return filteredValidCards.FirstOrDefault();
    }
}
