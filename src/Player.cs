/// <summary>
/// Base of the seats of every game; PlayableCardView compares it by reference with a card's owner.
/// </summary>
public class Player
{
}
