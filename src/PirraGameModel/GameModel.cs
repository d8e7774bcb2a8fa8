using System;
using System.Collections.Generic;

namespace PirraGameModel
{
	/// <summary>
	/// One game between FirstPlayer (this side) and SecondPlayer (the bot or the remote side):
	/// the deck, the hands, the board, the piles of taken cards and the results of the rounds.
	/// PLAYER_MARCH moves are FirstPlayer's, ENEMY_MARCH moves SecondPlayer's. The first player
	/// deals unless Crupier.PlayerId is changed.
	/// </summary>
	public class GameModel {
		private static readonly string FIRST_PLAYER_ID = "first_player";
		private static readonly string SECOND_PLAYER_ID = "second_player";

		private static readonly int CARDS_PER_DEAL = 6;
		private static readonly Random random = new Random();

		private Player firstPlayer;
		public Player FirstPlayer {
			get { return firstPlayer; }
		}

		private Player secondPlayer;
		public Player SecondPlayer {
			get { return secondPlayer; }
		}

		private Crupier crupier;
		public Crupier Crupier {
			get { return crupier; }
		}

		private Result firstPlayerResult;
		public Result FirstPlayerResult {
			get { return firstPlayerResult; }
		}

		private Result secondPlayerResult;
		public Result SecondPlayerResult {
			get { return secondPlayerResult; }
		}

		/// <summary>
		/// The same list object for the whole game, so the Analyser always sees the current board.
		/// </summary>
		private List<Card> boardCards;
		public List<Card> BoardCards {
			get { return boardCards; }
		}

		private BoardAnalyser analyser;
		public BoardAnalyser Analyser {
			get { return analyser; }
		}

		private int playerType;
		public int PlayerType {
			get { return playerType; }
		}

		private int partyType;
		public int PartyType {
			get { return partyType; }
			set { partyType = value; }
		}

		private int connectionType;
		public int ConnectionType {
			get { return connectionType; }
			set { connectionType = value; }
		}

		private int botType;
		public int BotType {
			get { return botType; }
			set { botType = value; }
		}

		private CrupierListener crupierListener;
		public CrupierListener CrupierListener {
			get { return crupierListener; }
			set { crupierListener = value; }
		}

		// The player who took cards last in this round; null until someone takes.
		private Player lastTaker;

		public GameModel(int playerType, int partyType, int connectionType) {
			this.playerType = playerType;
			this.partyType = partyType;
			this.connectionType = connectionType;

			firstPlayer = new Player();
			firstPlayer.PlayerId = FIRST_PLAYER_ID;
			secondPlayer = new Player();
			secondPlayer.PlayerId = SECOND_PLAYER_ID;

			firstPlayerResult = new Result(firstPlayer.PlayerId);
			secondPlayerResult = new Result(secondPlayer.PlayerId);

			crupier = new Crupier();
			crupier.PlayerId = firstPlayer.PlayerId;

			boardCards = new List<Card>();
			analyser = new BoardAnalyser(boardCards);
		}

		/// <summary>
		/// Starts a round: a new shuffled deck, empty hands, board and piles, then the first deal.
		/// Results are kept.
		/// </summary>
		public void start() {
			List<Card> deck = GeneralFunctionsAndConstants.generateDeck();
			for (int i = deck.Count - 1; i > 0; i--) {
				int j = random.Next(i + 1);
				Card tmp = deck[i];
				deck[i] = deck[j];
				deck[j] = tmp;
			}
			clearRound(deck);
			requestForDistribution();
		}

		/// <summary>
		/// The joining side's round: a full deck in generateDeck order, in which the dealt ids are
		/// looked up, and empty hands, board and piles. Results are kept.
		/// </summary>
		public void initForClient() {
			clearRound(GeneralFunctionsAndConstants.generateDeck());
		}

		/// <summary>
		/// Clears both Results for a new game.
		/// </summary>
		public void restart() {
			firstPlayerResult.Clear();
			secondPlayerResult.Clear();
		}

		/// <summary>
		/// Deals six cards to each player from the top of the deck, one at a time and the first
		/// player first. With fewer than twelve cards left the rest is split evenly. Then tells
		/// the CrupierListener.
		/// </summary>
		public void requestForDistribution() {
			List<Card> first = new List<Card>();
			List<Card> second = new List<Card>();
			List<Card> deck = crupier.Deck;
			int each = deck.Count >= 2 * CARDS_PER_DEAL ? CARDS_PER_DEAL : (deck.Count + 1) / 2;
			for (int i = 0; i < each; i++) {
				dealTo(firstPlayer, first);
				dealTo(secondPlayer, second);
			}
			if (crupierListener != null) {
				crupierListener.onDistributed(first, second);
			}
		}

		/// <summary>
		/// who (PLAYER_MARCH or ENEMY_MARCH) plays the card cardId from its hand. A null or empty
		/// variant lays it on the board; otherwise the card and the variant's board cards go to
		/// that player's Accumulated and it becomes the last taker. The variant list itself is not
		/// changed.
		/// </summary>
		public void march(int who, string cardId, List<Card> variant) {
			Player player = null;
			if (who == GeneralFunctionsAndConstants.PLAYER_MARCH) {
				player = firstPlayer;
			} else if (who == GeneralFunctionsAndConstants.ENEMY_MARCH) {
				player = secondPlayer;
			}
			if (player == null || player.Cards == null) {
				return;
			}

			int pos = -1;
			for (int i = 0; i < player.Cards.Count; i++) {
				if (player.Cards[i].Id == cardId) {
					pos = i;
					break;
				}
			}
			if (pos == -1) {
				return;
			}
			Card card = player.march(pos);

			if (variant == null || variant.Count == 0) {
				boardCards.Add(card);
				return;
			}

			player.Accumulated.Add(card);
			foreach (Card taken in variant) {
				for (int i = 0; i < boardCards.Count; i++) {
					if (boardCards[i].Id == taken.Id) {
						player.Accumulated.Add(boardCards[i]);
						boardCards.RemoveAt(i);
						break;
					}
				}
			}
			lastTaker = player;
		}

		/// <summary>
		/// Ends the round: the cards left on the board go to the last taker, and each player's
		/// Party over its Accumulated is added to its Result. The CrupierListener is not called;
		/// the caller finishes the round on its side.
		/// </summary>
		public void requestForResult() {
			if (lastTaker != null) {
				lastTaker.Accumulated.AddRange(boardCards);
			}
			boardCards.Clear();
			lastTaker = null;

			firstPlayerResult.PartyList.Add(countParty(firstPlayer.Accumulated));
			secondPlayerResult.PartyList.Add(countParty(secondPlayer.Accumulated));
		}

		private void clearRound(List<Card> deck) {
			crupier.Deck = deck;
			firstPlayer.Cards = new List<Card>();
			firstPlayer.Accumulated = new List<Card>();
			secondPlayer.Cards = new List<Card>();
			secondPlayer.Accumulated = new List<Card>();
			boardCards.Clear();
			analyser.analyse();
			lastTaker = null;
		}

		private void dealTo(Player player, List<Card> dealt) {
			if (crupier.Deck.Count == 0) {
				return;
			}
			Card card = crupier.Deck[0];
			crupier.Deck.RemoveAt(0);
			player.putCard(card);
			dealt.Add(card);
		}

		private static Party countParty(List<Card> accumulated) {
			Party party = new Party();
			int clubs = 0;
			foreach (Card c in accumulated) {
				if (c.Type == GeneralFunctionsAndConstants.CLUBS) {
					clubs++;
					if (c.Value == GeneralFunctionsAndConstants.TWO) {
						party.TwoClubs = true;
					}
				}
				if (c.Type == GeneralFunctionsAndConstants.DIAMONDS && c.Value == GeneralFunctionsAndConstants.TEN) {
					party.TenDiamonds = true;
				}
			}
			party.ClubsCount = clubs;
			party.CardsCount = accumulated.Count;
			return party;
		}
	}
}
