/*
 * Chooses the Trix game when the hand holds at most one Two. With two or more Twos it returns null
 * and leaves the choice to later rules.
 */
using System.Linq;

public class GameSelectionChooseTrix : AiGameSelectionRule
{
	public GameSelectionChooseTrix()
		: base(AiLevel.Easy)
	{
	}
	
	public override TrixGame.GameType? GetGameType(TrixPlayer trixPlayer)
	{
		return trixPlayer.hand.Count(pc => pc.value == PlayableCard.Value.Two) <= 1 ? TrixGame.GameType.Trix : (TrixGame.GameType?)null;
	}
}
