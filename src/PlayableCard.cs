/*
 * Models one playing card with its suit, rank, play flags and a bit mask, and converts it to and
 * from two-character text such as "QH". Suit and rank combine into one index, suit * 13 + rank,
 * which drives the mask, GetOrder and GetHashCode and gives each of the 52 cards a distinct value
 * from 0 to 51. Equality and sorting look only at suit and rank, never at id or owner.
 */
using System;
using System.Collections.Generic;
using BitStrap;
using JsonFx.Json;
//card class
[Serializable]
public class PlayableCard : Card, IComparable, IDeserializable
{
    public enum Color
    {
        Red,
        Black
    }
    public enum Suit
    {
        Hearts,
        Clubs,
        Diamonds,
        Spades   
    }
    public enum Value
    {
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King,
        Ace,
    }
	
	

    public Suit suit;
    public Value value;
    public bool played;
    public bool playable;
    /// <summary>
    /// One bit per card at index suit * 13 + rank, so the Ace of Spades is bit 3 * 13 + 12 = 51 and
    /// every card fits in a long.
    /// </summary>
    public long mask;

    public int ownerIndex = -1;
    /// <summary>
    /// Only ownerIndex is serialized. The getter looks the player up by index in the game held by
    /// the TrixGameView singleton, and -1 means no owner.
    /// </summary>
    [JsonIgnore]
    public TrixPlayer Owner { get { return ownerIndex == -1 ? null :  Singleton<TrixGameView>.Instance.game.players[ownerIndex]; } set { if (value == null) { ownerIndex = -1; } else { ownerIndex = value.playerIndex; } } }

    public Color color
    {
        get
        {
            if (suit == Suit.Diamonds || suit == Suit.Hearts)
            {
                return Color.Red;
            }
            else
            {
                return Color.Black;
            }
        }
    }

    private string stringRep = string.Empty;

    public PlayableCard() { }

    public PlayableCard(Suit s, Value v)
    {
        id = CURRENT_ID++;
        suit = s;
        value = v;
        mask = 1L << ((int)suit * 13 + (int)value);
    }

    /// <summary>
    /// Sorts by suit in enum order (Hearts, Clubs, Diamonds, Spades), then by rank from Two to Ace;
    /// any card that is not a PlayableCard compares as equal.
    /// </summary>
    public override int CompareTo(Card c2)
    {
        if (!(c2 is PlayableCard))
		{
			return 0;
		}
		PlayableCard playableCard = (PlayableCard)c2;
		int suitOrder = suit.CompareTo(playableCard.suit);
		if (suitOrder != 0)
		{
			return suitOrder;
		}
		return value.CompareTo(playableCard.value);
    }

    public override int GetOrder()
    {
        return (int)suit * 13 + (int)value;
    }

    private static Suit CharToSuit(char c)
    {
        switch (c)
        {
            case 'C':
                return Suit.Clubs;
            case 'D':
                return Suit.Diamonds;
            case 'H':
                return Suit.Hearts;
            case 'S':
                return Suit.Spades;           
            default:
                // Any unrecognized suit letter falls back to Diamonds.
                return Suit.Diamonds;
        }
    }

    private static Value CharToValue(char c)
    {
        switch (c)
        {
            case 'A':
                return Value.Ace;
            case 'T':
                return Value.Ten;
            case 'J':
                return Value.Jack;
            case 'Q':
                return Value.Queen;
            case 'K':
                return Value.King;            
            default:
                // Digits count up from '2', so '7' gives 0 + (55 - 50) = 5, which is Seven.
                return (Value)((int)Value.Two + ((int)c - (int)'2'));
        }
    }

    private static char SuitToChar(Suit s)
    {
        switch (s)
        {
            case Suit.Clubs:
                return 'C';
            case Suit.Diamonds:
                return 'D';
            case Suit.Hearts:
                return 'H';
            case Suit.Spades:
                return 'S';    
            default:
                return ' ';
        }
    }

    private static char ValueToChar(Value v)
    {
        switch (v)
        {
            case Value.Ace:
                return 'A';
            case Value.Ten:
                return 'T';
            case Value.Jack:
                return 'J';
            case Value.Queen:
                return 'Q';
            case Value.King:
                return 'K';
            default:
                // This reverses the digit case in CharToValue, so Nine (7) gives '2' + 7 = '9'.
                return (char)((int)'2' + (int)v);
        }
    }

    public override string ToString()
    {
        // Builds the text once and caches it, so the Queen of Hearts becomes "QH".
        if (string.IsNullOrEmpty(stringRep))
        {
            stringRep = string.Format("{0}{1}",ValueToChar(value),SuitToChar(suit));
        }
        return stringRep;
    }

    public override int GetHashCode()
    {
        return (int)suit * 13 + (int)value;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        PlayableCard c = obj as PlayableCard;

        // The cast to object keeps this null test from calling the overloaded == operator.
        if ((object)c == null)
        {
            return false;
        }

        return suit == c.suit && value == c.value;
    }

    public static List<PlayableCard> GenerateBasicDeck()
    {
        List<PlayableCard> cardList = new List<PlayableCard>();
        // Resets the shared id counter so the deck's cards get ids 1 to 52: Hearts first, then
        // Clubs, Diamonds and Spades, each running from Two to Ace.
        CURRENT_ID = 1;

        for (Suit j = Suit.Hearts; j <= Suit.Spades; j++)
        {
            for (Value i = Value.Two; i <= Value.Ace; i++)
            {
                cardList.Add(new PlayableCard(j, i));
            }
        }

        return cardList;
    }

    public void OnDeserialize()
    {
    }

    public static PlayableCard FromString(string card)
    {
        // Expects the rank first and then the suit, so "TS" gives the Ten of Spades; building
        // through the constructor also uses up a new id.
        return new PlayableCard(CharToSuit(card[1]),CharToValue(card[0]));
    }

    public int NumericalCardValue()
    {
        return (int)value;
    }

    int IComparable.CompareTo (object obj)
    {
        return CompareTo((Card)obj);
    }

    public static bool operator==(PlayableCard a, PlayableCard b)
    {
        // ReferenceEquals covers the case where both operands are null; the object casts below
        // keep the null checks from recursing into this operator.
        if (ReferenceEquals (a, b))
            return true;
        if (((object)a == null) || ((object)b == null))
            return false;
        return a.suit == b.suit && a.value == b.value;
    }
    public static bool operator!=(PlayableCard a, PlayableCard b)
    {
        return !(a == b);
    }
}
