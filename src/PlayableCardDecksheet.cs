/*
 * Asset that maps each suit and value to a card face sprite and holds one shared back sprite.
 * Faces sit in a flat list at index suit times 13 plus value.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayableCardDecksheet : ScriptableObject
{
    public Sprite cardBack;
    public List<Sprite> decksheet = new List<Sprite>(53);    

    private int ConvertSuitAndValueToInt(PlayableCard.Suit s, PlayableCard.Value v)
    {
        // Example: suit 2 and value 5 give 2 * 13 + 5 = 31. The list indexer needs an existing
        // entry at that index.
        int index = (int)s * 13 + (int)v;

        return index;
    }

    public void SetSprite(PlayableCard.Suit s, PlayableCard.Value v, Sprite sp)
    {
        int finalIndex = ConvertSuitAndValueToInt(s, v);

        decksheet[finalIndex] = sp;
    }

    public Sprite GetSprite(PlayableCard.Suit s, PlayableCard.Value v)
    {
        int finalindex = ConvertSuitAndValueToInt(s, v);

        return decksheet[finalindex];
    }

    public Sprite GetSprite(PlayableCard pc)
    {
        return GetSprite(pc.suit, pc.value);
    }

}
