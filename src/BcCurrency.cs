/// <summary>
/// Currency counts: the current balance plus purchased, consumed and awarded totals.
/// </summary>
public class BcCurrency {
    public int balance;
    public int purchased;
    public int consumed;
    public int awarded;
}
