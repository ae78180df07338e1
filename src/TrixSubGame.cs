using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

/*
	Implementation of our first subgame. Contains info about behaviors such as if a play is valid, next player's turn, etc
*/
[Serializable]
public class TrixSubGame : Game<PlayableCard, TrixPlayer>
{
	//Nao serializar
	[JsonIgnore]
	public TrixGame mainGame;

	//Serializar score!
	public List<Int32> playersScore = new List<Int32>();

	public Dictionary<string, Castle> castles;

	public int turnsPassed;
	public int currentPlayerIndex;
	public bool gameStarted;

	//Nao serializar
	[JsonIgnore]
	public System.Action onGameBegin;
	[JsonIgnore]
	public System.Action onCardReveal;
	[JsonIgnore]
	public System.Action<TrixPlayer> onPlayerTurn;
	[JsonIgnore]
	public System.Action<TrixPlayer> onPlayerSkip;

	// Quantos players terminaram o jogo
	public int playersThatFinished;
	
	/// <summary>
	/// Four slots, one per seat. RestartGame and PlayCard index them by player index.
	/// </summary>
	public TrixSubGame()
	{ 
		playersScore.Add(0);
		playersScore.Add(0);
		playersScore.Add(0);
		playersScore.Add(0);
	}

	//Nao serializar
	[JsonIgnore]
	public List<TrixPlayer> players = new List<TrixPlayer>();

	public static int NumericalCardValue(PlayableCard pc)
	{
		return (int)pc.value;
	}

	/// <summary>
	/// Valid only after SetMainGame filled players and while currentPlayerIndex is 0..3.
	/// </summary>
	public TrixPlayer CurrentPlayer { get { return players[currentPlayerIndex]; } }

	/// <summary>
	/// Metodo para definir o player q inicia o jogo. Invocado externamente
	/// </summary>
	/// <param name="tp">O player que tem o 2 de paus</param>
	public void SetLeadPlayer(TrixPlayer tp)
	{
		// Assumes playerIndex equals the player's position in players.
		currentPlayerIndex = tp.playerIndex;
	}

	/*
		Function used as listener for when a turn is completed
	*/
	void IncrementTurn()
	{
		// Counts every turn, skipped ones included.
		turnsPassed ++;

		//Checks if all plays are done so we can reveal the 2 cards, but first, lets check if one team doesn't have all the cards
		//Cause if they have, they are probably doing laye and we shouldn't reveal these cards...
		if(turnsPassed == 4 && mainGame.scoreType == TrixGame.ScoringType.Partnership)
		{
			int t0 = 0;
			int t1 = 0;
			List<PlayableCard> twosCards = mainGame.gameCards.Where(p => p.value == PlayableCard.Value.Two).ToList();
			foreach(PlayableCard tc in twosCards)
			{
				if (tc.Owner == players[0] || tc.Owner == players[2])
					t0 ++;
				else
					t1 ++;
			}

			//Nao revelar se for por layer...
			if(t0 != 4 && t1 != 4)
			{
				//Bing!
				foreach(PlayableCard tc in twosCards)
					tc.visible = true;
			
				if(onCardReveal != null)
					onCardReveal();
			}
		}
	}

	/*
		find the next player capable of playing a valid card, skipping the players that can't play.
	*/
	void FindNextPlayer()
	{
		// Tries at most four players after the current one. Each player without a valid play
		// counts as a turn and fires onPlayerSkip. After four skips the index is back on the first
		// player tried, who gets the turn anyway.
		currentPlayerIndex = (currentPlayerIndex+1) % 4;
		int it = 0;
		while( !HasValidPlay(CurrentPlayer) && it < 4 )
		{
			IncrementTurn();
			TrixPlayer skiped = CurrentPlayer;
			currentPlayerIndex = (currentPlayerIndex+1) % 4;
			it ++;

			if(onPlayerSkip != null)
				onPlayerSkip(skiped);
		}

		SetValidCards(CurrentPlayer);

		if(onPlayerTurn != null)
			onPlayerTurn(CurrentPlayer);
	}

	//Overriden; All game board inits should be done here; This function is called by the main game
	public override void RestartGame()
	{
		// currentPlayerIndex is not reset here; it must already point at the lead player, e.g.
		// through SetLeadPlayer.
		playersThatFinished = 0;

		castles = new Dictionary<string, Castle>();
		
		for(int i = 0;i < 4; i++)
		{
			playersScore[i] = 0;
		}

		turnsPassed = 0;

		gameStarted = true;

		//Cria um castle para cada naipe (corazon, diamante, etc)
		for (PlayableCard.Suit s = PlayableCard.Suit.Hearts; s <= PlayableCard.Suit.Spades; s++)
		{
			castles[s.ToString()] = new Castle(this, s);
		}

		if(onGameBegin != null)
			onGameBegin();

		//Se nao tem play na subgame, notifica outros players, troca a vez e volta a verificar
		if (!HasValidPlay(players[currentPlayerIndex])) 
		{
			// An opening player with no valid card is skipped like any other: counted as a turn,
			// then FindNextPlayer picks the next.
			if(onPlayerSkip != null)
				onPlayerSkip(CurrentPlayer);

			IncrementTurn();
			FindNextPlayer();
		} 
		else //Caso contrario marca as cartas validas e inicia a vez dele
		{
			SetValidCards(CurrentPlayer);

			if(onPlayerTurn != null)
				onPlayerTurn(CurrentPlayer);
		}
	}

	/// <summary>
	/// Called when the game is set to resume
	/// </summary>
	public override void Resume()
	{
		if(gameStarted)
		{
			SetValidCards(CurrentPlayer);

			if(onPlayerTurn != null)
				onPlayerTurn(CurrentPlayer);
		}
	}

	// Controla o score dos players e realiza as jogadas
	public override void PlayCard(TrixPlayer p, PlayableCard c)
	{
		// Out-of-turn and non-fitting cards are ignored silently.
		if (!IsValidPlay(p, c))
			return;

		//Atualiza o estado da carta, coloca no castle e remove da mao do player
		c.Owner = null;
		c.played = true;
		c.visible = true;
		c.playable = false;
		// Added to its castle before leaving the hand. hand.Remove also resyncs the player's
		// handCards.
		castles[c.suit.ToString()].AddCard(c);
		p.hand.Remove(c);

		if(onCardPlayed != null)
			onCardPlayed(p, c);

		//Did player finished?
		if (p.hand.Count == 0)
		{
			// Quanto mais cedo terminar o jogo, mais pontos ganha 
			int earnedScore = 200 - (50 * playersThatFinished);
			playersScore[p.playerIndex] = earnedScore;
			p.score += earnedScore;
			p.subScores[mainGame.CurrentRound] = earnedScore;
			playersThatFinished ++;

			//When everyone else is done, lets finish the game...
			if(playersThatFinished == 3)
			{
				//The last one with cards will be left with 50 points
				for(int i = 0;i < players.Count; i ++)
				{
					// The one player still at 0 for this round is the one left with cards, since
					// finishers always have at least 100.
					if(players[i].subScores[mainGame.CurrentRound] == 0)
					{
						players[i].subScores[mainGame.CurrentRound] = 50;
						playersScore[i] = 50;
						players[i].score += 50;
					}
				}

				//Notifica q o jogo terminou e da pra ver os scores
				if (onGameEnded!=null)
					onGameEnded();

				// Cleared so the turn advance below is skipped once the game is over.
				gameStarted = false;
			}

		}
		
		//This last call will send next's player turn and setup its top card. Must be last cause the player changes then, but we want to send
		//THIS player card info to the event.
		//#If some playable cards aren't updating its "selectable" state after a play, check this condition below...
		if(gameStarted)
		{
			IncrementTurn();
			FindNextPlayer();
		}
	}

	// verifica se um player possui algum play valido na mao naquele momento
	bool HasValidPlay(TrixPlayer p)
	{
		foreach (PlayableCard pc in p.hand)
		{
			if (IsValidPlay(p, pc)) return true;
		}
		return false;
	}

	//Overriden
	public override bool IsValidPlay(TrixPlayer p, PlayableCard c)
	{
		// Also rejects any player but the current one, so HasValidPlay is false off-turn.
		return p.playerIndex == CurrentPlayer.playerIndex && castles[c.suit.ToString()].IsValid(c);
	}

	public void SetMainGame(TrixGame tg)
	{
		mainGame = tg;
		players = tg.players;

		//Castle
		if(castles != null)
		{
			// Castle.game is not serialized, so loaded castles get their back-reference here.
			foreach(var c in castles.Values)
			{
				c.game = this;
			}
		}
	}

	// valida e marca quais cartas da mao do player podem ser jogadas
	void SetValidCards(TrixPlayer p)
	{
		// Walks every game card, so the cards of other players are switched off as well.
		foreach(PlayableCard pc in mainGame.gameCards)
		{
			if (pc.Owner == p && IsValidPlay(p, pc))
				pc.playable = true;
			else
				pc.playable = false;
		}
	}

	/*
		Classe para cartas "coletivas"
	*/
	public class Castle
	{
		[JsonIgnore]
		public TrixSubGame game;
		
		public PlayableCard.Suit suit;
		/// <summary>
		/// Ids are ordered from the highest value at index 0 to the lowest at the end.
		/// </summary>
		public List<int> cardsIndex = new List<int>();

		public List<PlayableCard> Cards {
			// Resolves ids on every read. Needs game.mainGame set, and throws if an id is missing.
			get { return cardsIndex.Select(pci => game.mainGame.gameCards.First(pc => pc.id == pci)).ToList(); }
		}

		public Castle() {}

		public Castle(TrixSubGame g, PlayableCard.Suit s)
		{
			game = g;
			suit = s;
		}

		public void AddCard(PlayableCard pc)
		{
			if (!IsValid(pc)) return;

			// The opening Jack is stored here. It then equals both first and last, so neither
			// branch below adds it again.
			if(cardsIndex.Count == 0)
				cardsIndex.Add(pc.id);
			int first = TrixSubGame.NumericalCardValue(Cards.First());
			int last = TrixSubGame.NumericalCardValue(Cards.Last());
			int cardValue = TrixSubGame.NumericalCardValue(pc);

			if (cardValue == first + 1) //Add to the higher value slot
				cardsIndex.Insert(0, pc.id);
			else if (cardValue == last - 1) // Add to the lower value slot
				cardsIndex.Add(pc.id);
		}

		public bool IsValid(PlayableCard pc)
		{
			// An empty castle only accepts a Jack.
			if (cardsIndex.Count == 0) return pc.value == PlayableCard.Value.Jack;
			
			int first = TrixSubGame.NumericalCardValue(Cards.First());
			int last = TrixSubGame.NumericalCardValue(Cards.Last());
			int cardValue = TrixSubGame.NumericalCardValue(pc);
			// Only a value one above the highest or one below the lowest extends the run.
			if (cardValue == first + 1 || cardValue == last - 1)
				return true;

			return false;
		}
	}
}
