/*
 * When leading in the Complex game, picks a suit with
 * RulesUtil.GetSuitWithFewerCardsAndNoPointFigures over the valid cards and plays its lowest card;
 * it returns null when following or in other game types.
 */
using System.Linq;

public class ComplexRuleLeadTrick : AiPlayRule
{
    public ComplexRuleLeadTrick() : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if(game.CurrentGameType != TrixGame.GameType.Complex)
        {
            return null;
        }

        var tp = game.CurrentGamePlayer;
        var trickSuit = game.complexSubGame.currentTrick.Suit;
        if (trickSuit != null)
        {
            return null;
        }

        var validPlays = tp.FilterValidCards();
        var chosenSuit = RulesUtil.GetSuitWithFewerCardsAndNoPointFigures(validPlays);
        return validPlays.Where(pc=> pc.suit == chosenSuit).OrderBy(pc=> pc.value).FirstOrDefault();
    }
}
