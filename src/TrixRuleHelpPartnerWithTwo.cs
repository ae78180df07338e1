/*
 * In partnership Trix, plays into a suit where the partner has a visible Two. The partner sits at
 * seat (index + 2) mod 4. The partner's Twos are walked in hand order, and for each one the first
 * legal card of the same suit is played. It returns null when none matches.
 */
using System.Linq;

class TrixRuleHelpPartnerWithTwo : AiPlayRule
{
    public TrixRuleHelpPartnerWithTwo()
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
        var partner = game.players[(currentPlayer.playerIndex + 2) % 4];
        var filteredValidCards = currentPlayer.FilterValidCards();
        // Only cards flagged visible are considered, so the partner's hidden Twos have no effect.
        var partnersTwos = partner.hand.Where(pc => pc.visible && pc.value == PlayableCard.Value.Two);
        foreach(var card in partnersTwos)
        {
            PlayableCard sameSuitCard = filteredValidCards.FirstOrDefault(pc => pc.suit == card.suit);
            if (sameSuitCard != null)
                return sameSuitCard;
        }
        return null;
    }
}
