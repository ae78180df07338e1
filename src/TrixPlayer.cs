using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BitStrap;
using JsonFx.Json;

/*
	Class that holds the player data. Has a reference to the main game.
*/

[Serializable]
public class TrixPlayer : Player, IDeserializable
{
	//Nao serializar
	[JsonIgnore]
	public TrixGame game;

	public string playerName = string.Empty;
	public int playerIndex;
	public string playerRawName;

	//Info pra salvar o estado dos cards
	public List<Int32> handCards = new List<Int32>();
	
	//Nao serializar
	[JsonIgnore]
	public CardCollection<PlayableCard> hand = new CardCollection<PlayableCard>();

	// Scoreboard stuff
	public int score;
	public int[] subScores;

	/// <summary>
	/// Leaves game unset and hand without its listener; SetupGame restores both.
	/// </summary>
	public TrixPlayer() { }
	//Update the cards the player has everytime
	public TrixPlayer(int index, TrixGame game)
	{
		this.playerIndex = index;
		this.game = game;
		// One entry per round. TrixSubGame indexes it by mainGame.CurrentRound, so rounds must
		// stay within 0..7.
		subScores = new int[8];
		// Keeps handCards, the serialized form of the hand, in step with it.
		hand.onCollectionChanged += UpdateHandCards;
	}

	private void UpdateHandCards(CardCollection<PlayableCard> collection)
	{
		// Rebuilt whole on each change, keeping the hand's order.
		handCards = hand.Select(pc => pc.id).ToList();
	}

	/// retrieve o numero de cards da mao de um naipe especifico
	public int SuitCount(PlayableCard.Suit s)
	{
		return hand.Count(p => p.suit == s);
	}

	// retorna todas as cartas que o player pode jogar na mesa, ou seja o card deve ser adequado à uma castle
	public List<PlayableCard> FilterValidCards()
	{
		return hand.Where(p => game.IsValidPlay(this, p)).ToList();
	}

	/*
		Reference the current game and its cards so that we 'turn' the cards indexes into that game's cards instances
	*/
	public void SetupGame(TrixGame tg)
	{
		game = tg;
		// First throws if a saved id has no card in the game, so handCards must match tg.cards.
		List<PlayableCard> cards = handCards.Select(pci => game.cards.First(pc => pc.id == pci)).ToList();
		hand = new CardCollection<PlayableCard>(cards);
		// The new collection has no listeners, so the sync handler is attached again.
		hand.onCollectionChanged += UpdateHandCards;
		// Ownership is restored so owner checks such as SetValidCards see these cards.
		foreach(PlayableCard pc in cards)
			pc.Owner = this;
	}

	//Must implement IDeserializable to use this
	public void OnDeserialize()
	{
	}
}
