/// <summary>
/// Abstract card with an id, a visibility flag and ordering that each subclass supplies.
/// </summary>
public abstract class Card
{
    public static int CURRENT_ID = 1;

    public int id;
    public bool visible;

    #region Methods

    public abstract int CompareTo(Card c2);
    public abstract int GetOrder();

    #endregion
}
