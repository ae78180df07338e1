/*
 * Central AI decision maker holding three priority-ordered rule lists, one each for doubling, game
 * selection and card play. Each query walks its list, keeping only rules whose minimumLevel
 * compares at or below aiLevel, and returns the first non-null answer. The chosen card is reported
 * through a callback. For Complex games with solo scoring, the Monte Carlo engine receives that
 * callback instead of the rules running. SetAiLevel stores the level and, for Medium or Hard only,
 * copies that level's tuning from GameConfigurations into the Monte Carlo engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BitStrap;
using UnityEngine;

public class TrixAiEngine
{
	public List<AiPlayRule> playRules = new List<AiPlayRule>();
	public List<AiDoublingRule> doublingRules = new List<AiDoublingRule>();
	public List<AiGameSelectionRule> gameSelectionRules = new List<AiGameSelectionRule>();

	/// <summary>
	/// Compared with each rule's minimumLevel, so the declared order of AiLevel decides which rules
	/// a level unlocks.
	/// </summary>
	public AiLevel aiLevel;
	MonteCarloComplexEngine monteCarloEngine;

	public TrixAiEngine(MonteCarloComplexEngine monteCarlo)
	{
		doublingRules.Add(new ComplexDoublingRuleDefault());

		gameSelectionRules.Add(new GameSelectionChooseComplex());
		gameSelectionRules.Add(new GameSelectionDefault());

		// Order is priority: the first rule to return a card wins, so specific strategies sit
		// ahead of ComplexRuleDefault and TrixRuleDefault.
		playRules.Add(new ComplexRuleSmartLeadPartnership());
		playRules.Add(new ComplexRuleSmartLeadDumpPartnership());
		playRules.Add(new ComplexRuleLeadTrickOpHasDouble());
		playRules.Add(new ComplexRuleLeadTrickSuitWith2Cards());
		playRules.Add(new ComplexRuleLeadTrickPartnership());
	    playRules.Add(new ComplexRuleDontLeadTrickWithExaustedSuit());
	    playRules.Add(new ComplexRuleLeadTrick());
		playRules.Add(new ComplexRuleSmartDumpPartnership());
		playRules.Add(new ComplexRuleSmartDumpHighCardOnLostLead());
		playRules.Add(new ComplexRuleSmartDumpHighCard());
		playRules.Add(new ComplexRuleSmartAvoidDoubledCards());
		playRules.Add(new ComplexRuleDumpHighCardOnLostTrick());
		playRules.Add(new ComplexRuleDumpDoubledCards());
		playRules.Add(new ComplexRuleNoSuitHasDoubled());
		playRules.Add(new ComplexRuleNoSuitHasDiamond());
		playRules.Add(new ComplexRuleNoSuit());
		playRules.Add(new ComplexRuleDefault());

		playRules.Add(new TrixRuleHelpPartnerWithTwo());
		playRules.Add(new TrixRulePartnershipAvoidOpposingJack());
		playRules.Add(new TrixRuleAlwaysPlayTwo());
		playRules.Add(new TrixRulePreferPairedJacks());
		playRules.Add(new TrixRuleGivePreferenceToTwos());
		playRules.Add(new TrixRuleMoreThanOneJack());
		playRules.Add(new TrixRuleDefault());

		monteCarloEngine = monteCarlo;
	}

	public List<PlayableCard> GetDoubledCards(TrixGame game, TrixPlayer trixPlayer)
	{
		List<PlayableCard> ret = null;
		// Yields null when no eligible rule answers.
		foreach(var rule in doublingRules.Where(x=>x.minimumLevel <= aiLevel))
		{
			ret = rule.GetDoubledCards(game, trixPlayer);
			if (ret != null)
				return ret;
		}
		return ret;
	}

	public TrixGame.GameType GetGameType(TrixPlayer trixPlayer)
	{
		TrixGame.GameType? gameType = null;
		foreach (var rule in gameSelectionRules.Where(x=>x.minimumLevel <= aiLevel))
		{
			gameType = rule.GetGameType(trixPlayer);
			if (gameType.HasValue)
				return gameType.Value;
		}

		// No eligible rule chose a type, so Complex becomes the default.
		if (!gameType.HasValue)
			gameType = TrixGame.GameType.Complex;

		return gameType.Value;
	}

	public void GetPlay(TrixGame game, Action<PlayableCard> callback)
	{
		// Solo Complex games bypass playRules entirely: Setup receives the callback, and the Monte
		// Carlo engine delivers the card through it.
		if (game.currentGame == TrixGame.GameType.Complex &&
		    game.scoreType == TrixGame.ScoringType.Solo)
		{
			monteCarloEngine.Setup(game.complexSubGame, callback);
			return;
		}

		PlayableCard ret = null;
		AiPlayRule rule = null;
		foreach(var pr in playRules.Where(x=>x.minimumLevel <= aiLevel))
		{
			ret  = pr.GetPlay(game);
			if(ret != null)
			{
				rule = pr;
				break;
			}
		}

		// The log names both the card and the rule that produced it, which makes rule priority
		// easy to trace.
		Debug.LogFormat("Card Choice : {0} , Rule used {1}", ret, rule);

		// If no eligible rule produced a card, the callback receives null.
		callback.Invoke(ret);
	}

	public void SetAiLevel(AiLevel level)
	{
		aiLevel = level;

		if (monteCarloEngine == null)
			return;

		// Easy changes nothing here, so knowledgeRatio and thinkingTime keep whatever values they
		// already held.
		if (aiLevel == AiLevel.Medium)
		{
			monteCarloEngine.knowledgeRatio = Singleton<GameConfigurations>.Instance.mediumAiKnowledge;
			monteCarloEngine.thinkingTime = Singleton<GameConfigurations>.Instance.mediumAiTime;
		}

		if (aiLevel == AiLevel.Hard)
		{
			monteCarloEngine.knowledgeRatio = Singleton<GameConfigurations>.Instance.hardAiKnowledge;
			monteCarloEngine.thinkingTime = Singleton<GameConfigurations>.Instance.hardAiTime;
		}
	}
}
