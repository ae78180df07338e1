/// <summary>
/// Catch-all selection rule that returns Complex for any hand.
/// </summary>
public class GameSelectionDefault : AiGameSelectionRule
{
	public GameSelectionDefault() : base(AiLevel.Easy)
	{
	}

	public override TrixGame.GameType? GetGameType(TrixPlayer trixPlayer)
	{
        return TrixGame.GameType.Complex;
	}
}
