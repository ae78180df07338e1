/// <summary>
/// In-app purchase response that carries the player's currency data.
/// </summary>
public class BcIapResponse
{
    public BcPlayerCurrency playerCurrency;
}
