using System.Collections.Generic;

public static class TrixUtil
{
    /// <summary>
    /// Fisher-Yates shuffle of the list in place. Range(0, i + 1) picks from 0..i, so a card may
    /// stay where it is.
    /// </summary>
    public static void Shuffle(List<PlayableCard> cards)
    {
        for (int i = cards.Count - 1; i > 0; i--)
        {
            int rnd = UnityEngine.Random.Range(0, i + 1);

            PlayableCard aux = cards[i];
            cards[i] = cards[rnd];
            cards[rnd] = aux;
        }
    }
}
