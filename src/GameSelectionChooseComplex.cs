/*
 * Chooses the Complex game when the hand holds cards in three or fewer suits, for example clubs,
 * hearts and spades only. Otherwise it returns null so the next selection rule decides.
 */
using System.Linq;

public class GameSelectionChooseComplex : AiGameSelectionRule
{
	public GameSelectionChooseComplex()
		: base(AiLevel.Easy)
	{
	}
	
	public override TrixGame.GameType? GetGameType(TrixPlayer trixPlayer)
	{
		return RulesUtil.GetSuitCount(trixPlayer.hand).Count(kvp=>kvp.Value > 0) <= 3 ? TrixGame.GameType.Complex : (TrixGame.GameType?)null;
	}
}
