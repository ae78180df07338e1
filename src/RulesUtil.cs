/*
 * Static helpers that tally a hand by suit and pick a short suit. Both suit pickers build on
 * GetSuitCount and skip suits where the hand has no cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RulesUtil 
{
    public static Dictionary<PlayableCard.Suit, int> GetSuitCount(IEnumerable<PlayableCard> hand)
    {
        var handCounts = new Dictionary<PlayableCard.Suit, int>();
        // Every suit in the enum gets an entry, zeros included, so callers can index any defined
        // suit without a missing-key error.
        foreach (PlayableCard.Suit suit in Enum.GetValues(typeof(PlayableCard.Suit)))
            handCounts[suit] = hand.Count(c => c.suit == suit);
        return handCounts;
    }
    
    public static PlayableCard.Suit GetSuitWithFewerCards(IEnumerable<PlayableCard> hand)
    {
        var handCounts = GetSuitCount(hand);
        // Tied suits keep the dictionary's enumeration order. An empty hand yields the default
        // KeyValuePair, whose Key is the suit enum's default value.
        return handCounts.Where(kvp => kvp.Value > 0).OrderBy(kvp => kvp.Value).FirstOrDefault().Key;
    }

    
    public static PlayableCard.Suit GetSuitWithFewerCardsAndNoPointFigures(List<PlayableCard> hand)
    {
        var handCounts = GetSuitCount(hand);
        var orderedSuits = handCounts.Where(kvp => kvp.Value > 0).OrderBy(kvp => kvp.Value);
        foreach(var item in orderedSuits)
        {
            var suit = item.Key;
            
            if (suit == PlayableCard.Suit.Hearts)
            {
                 // Hearts is skipped when any card in the hand has the string form "QH" or "KH".
                 if(hand.Any(pc=> pc.ToString()=="QH" || pc.ToString()=="KH"))
                    continue;
            }
            
            // Any other suit is skipped when the hand holds that suit's Queen.
            if (hand.Any(pc => pc.suit == suit && pc.value == PlayableCard.Value.Queen))
                continue;
            return suit;       
        }
        // Reached when every held suit was skipped, in which case the shortest held suit is
        // returned anyway.
        return orderedSuits.FirstOrDefault().Key;
    }

}
