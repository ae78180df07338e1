/*
 * Picks a lead card in a Complex game with partnership scoring. It keeps only the current player's
 * legal cards in suits that both opponents still hold, then passes that shortlist to
 * ComplexRuleLeadTrickPartnership.DecidePlay to choose the card. It returns null, which lets the
 * engine try its next rule, when the game or scoring type differs, when the trick already has a
 * suit, or when no suit qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComplexRuleSmartLeadPartnership : AiPlayRule
{
    public ComplexRuleSmartLeadPartnership()
        : base(AiLevel.Easy)
    {
    }

    public override PlayableCard GetPlay(TrixGame game)
    {
        if (game.CurrentGameType != TrixGame.GameType.Complex ||
            game.scoreType != TrixGame.ScoringType.Partnership)
            return null;

        var currentPlayer = game.CurrentGamePlayer;

        // Check to see if the player leads the trick, if dont dont do anything
        if (game.complexSubGame.currentTrick.Suit.HasValue)
            return null;

        // The partner sits two seats on in a four-seat ring, so seat 3 pairs with seat 1.
        var partner = game.players[(currentPlayer.playerIndex + 2) % 4];
        var ops = GetPartnershipOpponents(game);
        List<PlayableCard.Suit> suits = new List<PlayableCard.Suit>
        {
            PlayableCard.Suit.Clubs,
            PlayableCard.Suit.Diamonds,
            PlayableCard.Suit.Hearts,
            PlayableCard.Suit.Spades,                
        };

        var op1 = RulesUtil.GetSuitCount(ops[0].hand);
        var op2 = RulesUtil.GetSuitCount(ops[1].hand);
            
        // Counts come from each opponent's whole hand list. A suit survives only when op1 and op2
        // both count at least one card of it, so a suit that either opponent has run out of is
        // dropped.
        suits = suits.Where(x => ops.TrueForAll(pl=>op1[x] > 0 && op2[x] > 0)).ToList();
        if (suits.Count == 0)
            return null;
        
        // Cards that FilterValidCards allows are narrowed to the surviving suits before DecidePlay
        // sees them.
        var filteredValidCards = currentPlayer.FilterValidCards().Where(pc => suits.Contains(pc.suit)).ToList();
        
     return ComplexRuleLeadTrickPartnership.DecidePlay(game, filteredValidCards);
    }
}
