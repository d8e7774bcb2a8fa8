/*
 * Tests the card-game model directly, with no scene: the analyser's capture rule, marches, the
 * crupier's deals, end-of-round scoring and the bot's choice of move. Most tests build a model
 * through ModelWithBoard, which calls initForClient, adds the board and then runs analyse. The
 * analyser's lookups read what the last analyse found, so analyse has to run again after the board
 * changes, as the march and rebuild tests do. Cards are looked up by id in one generated deck, and
 * sets of cards are compared as sorted id strings, so their order inside a set does not matter.
 */
using System.Collections.Generic;
using System.Linq;
using PirraGameModel;
using Xunit;

namespace Game.Tests
{
	public class ModelTests
	{
		/// <summary>
		/// Every card of a freshly generated deck, keyed by Id; ToDictionary throws if two cards
		/// share an id.
		/// </summary>
		private static readonly Dictionary<string, Card> deck =
			GeneralFunctionsAndConstants.generateDeck().ToDictionary(c => c.Id);

		/// <summary>
		/// Ids in the order generateDeck yields them. The deal test uses this order to see a
		/// shuffle, and the scoring test uses it to see an unshuffled deck after initForClient.
		/// </summary>
		private static readonly List<string> order =
			GeneralFunctionsAndConstants.generateDeck().Select(c => c.Id).ToList();

		/// <summary>
		/// An unknown id throws KeyNotFoundException, which fails the test that used it.
		/// </summary>
		private static Card C(string id) { return deck[id]; }

		private static List<Card> Cards(params string[] ids) { return ids.Select(C).ToList(); }

		/// <summary>
		/// Sorts the ids before joining them, so the set {spades_4, hearts_3} becomes
		/// "hearts_3,spades_4" whatever order the analyser stored it in.
		/// </summary>
		private static string Key(IEnumerable<Card> set) { return string.Join(",", set.Select(c => c.Id).OrderBy(s => s)); }

		/// <summary>
		/// One key per stored set, with the keys sorted, so the comparison does not depend on the
		/// order of the Variants dictionary.
		/// </summary>
		private static List<string> Sets(Variant v) { return v.Variants.Values.Select(Key).OrderBy(s => s).ToList(); }

		private static GameModel ModelWithBoard(params string[] board)
		{
			// A single-mode, small-party model; the board is added only after initForClient has
			// set up its state.
			var model = new GameModel(GeneralFunctionsAndConstants.SINGLE, GeneralFunctionsAndConstants.SMALL_PARTY, -1);
			model.initForClient();
			// Cards go on in the order given, and the march tests rely on that order when they
			// check where a laid card lands.
			model.BoardCards.AddRange(Cards(board));
			// Must run last, because getOrigVariant and getVariantForValue return what this call
			// found.
			model.Analyser.analyse();
			return model;
		}

		/// <summary>
		/// Keeps each onDistributed pair in call order, so a test can count deals and compare each
		/// hand with the players' cards.
		/// </summary>
		private class Recorder : CrupierListener
		{
			public List<(List<Card> first, List<Card> second)> Deals = new List<(List<Card>, List<Card>)>();
			public void onDistributed(List<Card> first, List<Card> second) { Deals.Add((first, second)); }
			public void onFinish() { }
		}

		// --- capture rule ---

		[Fact]
		public void NumberCardTakesEverySetAddingUpToItsValue()
		{
			// With 3, 4, 7, 2 and 5 on the board, a 7 has three sets (7; 2+5; 3+4), and a 10 has
			// 7+3 and 2+3+5; the king and the jack are not counted.
			var model = ModelWithBoard("hearts_3", "spades_4", "clubs_7", "diamonds_2", "hearts_5", "spades_king", "hearts_jack");
			Assert.Equal(new[] { "clubs_7", "diamonds_2,hearts_5", "hearts_3,spades_4" },
				Sets(model.Analyser.getOrigVariant(7)));
			// face cards never count in a sum
			Assert.Equal(new[] { "clubs_7,hearts_3", "diamonds_2,hearts_3,hearts_5" },
				Sets(model.Analyser.getOrigVariant(10)));
		}

		[Fact]
		public void FaceCardTakesOneCardOfItsRankOnly()
		{
			// A face card matches only single cards of the same rank, so two jacks give two
			// one-card sets and the ace and 10 give none.
			var model = ModelWithBoard("hearts_jack", "spades_jack", "clubs_queen", "diamonds_ace", "hearts_10");
			Assert.Equal(new[] { "hearts_jack", "spades_jack" }, Sets(model.Analyser.getOrigVariant(GeneralFunctionsAndConstants.JACK)));
			Assert.Equal(new[] { "clubs_queen" }, Sets(model.Analyser.getOrigVariant(GeneralFunctionsAndConstants.QUEEN)));
			// Where nothing matches, getOrigVariant returns null, while getVariantForValue returns
			// a non-null empty list.
			Assert.Null(model.Analyser.getOrigVariant(GeneralFunctionsAndConstants.KING));
			var none = model.Analyser.getVariantForValue(GeneralFunctionsAndConstants.KING);
			Assert.NotNull(none);
			Assert.Empty(none);
		}

		[Fact]
		public void RepeatedLookupsWalkTheVariantsUntilAnalyseRebuilds()
		{
			var model = ModelWithBoard("hearts_3", "spades_4", "clubs_7", "diamonds_2", "hearts_5");
			var seen = new List<string>();
			// Four lookups with three sets: the first three return each set once, and the fourth
			// wraps around to the first.
			for (int i = 0; i < 4; i++)
				seen.Add(Key(model.Analyser.getVariantForValue(7)));
			Assert.Equal(new[] { "clubs_7", "diamonds_2,hearts_5", "hearts_3,spades_4" }, seen.Take(3).OrderBy(s => s));
			Assert.Equal(seen[0], seen[3]);
			Assert.Equal(Key(model.Analyser.getOrigVariant(7).Variants[0]), seen[0]); // the walk starts at the first set

			// Removing the card alone does not update the sets; analyse rebuilds them, and the 7
			// on its own no longer appears.
			model.BoardCards.Remove(C("clubs_7"));
			model.Analyser.analyse();
			Assert.Equal(new[] { "diamonds_2,hearts_5", "hearts_3,spades_4" }, Sets(model.Analyser.getOrigVariant(7)));
		}

		// --- march ---

		[Fact]
		public void MarchWithoutVariantLaysTheCardOnTheBoard()
		{
			var model = ModelWithBoard("spades_9");
			model.FirstPlayer.Cards.AddRange(Cards("hearts_5", "clubs_8"));
			model.SecondPlayer.Cards.AddRange(Cards("diamonds_4"));
			// A null variant and an empty list both mean "no capture": the card leaves the hand
			// and is appended to the end of the board.
			model.march(GeneralFunctionsAndConstants.PLAYER_MARCH, "hearts_5", null);
			model.march(GeneralFunctionsAndConstants.ENEMY_MARCH, "diamonds_4", new List<Card>());

			Assert.Equal(new[] { "clubs_8" }, model.FirstPlayer.Cards.Select(c => c.Id));
			Assert.Empty(model.SecondPlayer.Cards);
			Assert.Equal(new[] { "spades_9", "hearts_5", "diamonds_4" }, model.BoardCards.Select(c => c.Id));
			Assert.Empty(model.FirstPlayer.Accumulated);
			Assert.Empty(model.SecondPlayer.Accumulated);
			// the analyser sees the laid cards
			model.Analyser.analyse();
			// The laid 4 and 5 now add up to 9 beside the 9 of spades.
			Assert.Equal(new[] { "diamonds_4,hearts_5", "spades_9" }, Sets(model.Analyser.getOrigVariant(9)));
		}

		[Fact]
		public void MarchWithVariantMovesCardAndSetToThatPlayersPile()
		{
			var model = ModelWithBoard("hearts_3", "spades_4", "clubs_king");
			model.FirstPlayer.Cards.AddRange(Cards("hearts_7"));
			model.SecondPlayer.Cards.AddRange(Cards("diamonds_7", "spades_2"));
			// The only set summing to 7 on this board is 3+4; the king is never counted.
			var variant = model.Analyser.getVariantForValue(7);
			// The enemy march moves the played 7 and the chosen set into the second player's pile
			// and leaves the king on the board.
			model.march(GeneralFunctionsAndConstants.ENEMY_MARCH, "diamonds_7", variant);

			Assert.Equal(new[] { "spades_2" }, model.SecondPlayer.Cards.Select(c => c.Id));
			Assert.Equal("diamonds_7,hearts_3,spades_4", Key(model.SecondPlayer.Accumulated));
			Assert.Equal(new[] { "clubs_king" }, model.BoardCards.Select(c => c.Id));
			// march does not empty the list it was given; the caller's variant still holds both
			// cards.
			Assert.Equal(2, variant.Count);
			Assert.Empty(model.FirstPlayer.Accumulated);
			Assert.Single(model.FirstPlayer.Cards);
		}

		// --- deal ---

		[Fact]
		public void StartDealsSixEachFromANewShuffledDeck()
		{
			var model = new GameModel(GeneralFunctionsAndConstants.SINGLE, GeneralFunctionsAndConstants.SMALL_PARTY, -1);
			var rec = new Recorder();
			// The listener is set before initForClient and start, so it receives the deal that
			// start makes.
			model.CrupierListener = rec;
			model.initForClient();
			// These cards are placed before start so the test can check that start clears the
			// board and the piles.
			model.BoardCards.Add(C("hearts_2"));
			model.FirstPlayer.Accumulated.Add(C("hearts_3"));
			model.start();

			var (first, second) = Assert.Single(rec.Deals);
			Assert.Equal(first, model.FirstPlayer.Cards);
			Assert.Equal(second, model.SecondPlayer.Cards);
			Assert.Equal(6, first.Count);
			Assert.Equal(6, second.Count);
			// 52 cards minus two hands of 6 leaves 40 in the deck.
			Assert.Equal(40, model.Crupier.Deck.Count);
			Assert.Empty(model.BoardCards);
			Assert.Empty(model.FirstPlayer.Accumulated);
			var all = first.Concat(second).Concat(model.Crupier.Deck).Select(c => c.Id).ToList();
			// The sorted ids of the hands and the deck must equal the sorted ids of a full deck,
			// so each card appears exactly once.
			Assert.Equal(order.OrderBy(s => s), all.OrderBy(s => s));
			Assert.NotEqual(order, all); // shuffled (fails with odds 1 in 52!)
		}

		[Fact]
		public void LastDealSplitsTheRestEvenlyAndEmptiesTheDeck()
		{
			var model = new GameModel(GeneralFunctionsAndConstants.SINGLE, GeneralFunctionsAndConstants.SMALL_PARTY, -1);
			var rec = new Recorder();
			model.CrupierListener = rec;
			model.initForClient();
			var dealt = new List<string>();
			// Five deals straight from initForClient's full deck. The hands are emptied between
			// deals so each deal's cards can be collected.
			for (int i = 0; i < 5; i++)
			{
				model.requestForDistribution();
				dealt.AddRange(model.FirstPlayer.Cards.Concat(model.SecondPlayer.Cards).Select(c => c.Id));
				model.FirstPlayer.Cards.Clear();
				model.SecondPlayer.Cards.Clear();
			}
			// Four deals of 6 each use 48 cards; the last 4 are split 2 and 2, which leaves the
			// deck empty.
			Assert.Equal(new[] { 6, 6, 6, 6, 2 }, rec.Deals.Select(d => d.first.Count));
			Assert.Equal(new[] { 6, 6, 6, 6, 2 }, rec.Deals.Select(d => d.second.Count));
			Assert.Empty(model.Crupier.Deck);
			Assert.Equal(52, dealt.Distinct().Count());
		}

		// --- end of round ---

		[Fact]
		public void ResultGivesBoardToLastTakerAndScoresTheRound()
		{
			var model = ModelWithBoard("clubs_5", "diamonds_10", "clubs_2");
			model.FirstPlayer.Cards.AddRange(Cards("hearts_5"));
			model.SecondPlayer.Cards.AddRange(Cards("spades_9"));
			// The first player starts with five clubs and the second with every heart but the 5,
			// every spade but the 9, and three low diamonds.
			model.FirstPlayer.Accumulated.AddRange(Cards("clubs_ace", "clubs_3", "clubs_4", "clubs_6", "clubs_7"));
			model.SecondPlayer.Accumulated.AddRange(deck.Values.Where(c => c.Type == GeneralFunctionsAndConstants.HEARTS && c.Value != 5)
				.Concat(deck.Values.Where(c => c.Type == GeneralFunctionsAndConstants.SPADES && c.Value != 9)).Concat(Cards("diamonds_ace", "diamonds_2", "diamonds_3")));
			// The player takes the 5 of clubs with the 5 of hearts, so the first player is the
			// last to take.
			model.march(GeneralFunctionsAndConstants.PLAYER_MARCH, "hearts_5", Cards("clubs_5"));
			// The enemy lays the 9 of spades, so the board holds the 2 of clubs, the 10 of
			// diamonds and the 9 of spades at the end.
			model.march(GeneralFunctionsAndConstants.ENEMY_MARCH, "spades_9", null);
			// The whole board goes to the last taker: the first pile becomes 5 + 2 + 3 = 10 cards,
			// 7 of them clubs including the 2, plus the 10 of diamonds; the second pile has 12 +
			// 12 + 3 = 27.
			model.requestForResult();

			Assert.Empty(model.BoardCards);
			Assert.Contains(model.FirstPlayer.Accumulated, c => c.Id == "spades_9");
			var p1 = Assert.Single(model.FirstPlayerResult.PartyList);
			var p2 = Assert.Single(model.SecondPlayerResult.PartyList);
			Assert.Equal((7, 10, true, true), (p1.ClubsCount, p1.CardsCount, p1.TwoClubs, p1.TenDiamonds));
			Assert.Equal((0, 27, false, false), (p2.ClubsCount, p2.CardsCount, p2.TwoClubs, p2.TenDiamonds));
			Assert.Equal(3, p1.GetCurrentPoint());
			Assert.Equal(3, model.FirstPlayerResult.getCurrentPoint());
			Assert.Equal(2, model.SecondPlayerResult.getCurrentPoint());

			// a new game clears the results; the joining side's reset keeps them
			model.initForClient();
			// initForClient keeps the round results but empties the piles and puts back a fresh
			// deck in generation order.
			Assert.Equal(3, model.FirstPlayerResult.getCurrentPoint());
			Assert.Empty(model.FirstPlayer.Accumulated);
			Assert.Equal(order, model.Crupier.Deck.Select(c => c.Id));
			// Only restart clears the party lists of both results.
			model.restart();
			Assert.Empty(model.FirstPlayerResult.PartyList);
			Assert.Empty(model.SecondPlayerResult.PartyList);
		}

		// --- bot ---

		private static Card Bot(GameModel model, int difficulty, out List<Card> variant)
		{
			// A ref argument must be assigned before the call; it stays null when the bot lays a
			// card instead of taking.
			variant = null;
			// The bot plays the second player, so its own side's result, pile and hand are passed
			// before the first player's.
			return GeneralFunctionsAndConstants.doBotMarch(difficulty, model.BoardCards, model.PartyType,
				model.SecondPlayerResult, model.FirstPlayerResult, model.SecondPlayer.Accumulated, model.FirstPlayer.Accumulated,
				model.SecondPlayer.Cards, model.FirstPlayer.Cards, false, model.Analyser, ref variant);
		}

		[Fact]
		public void BotHasNoMoveWithAnEmptyHand()
		{
			var model = ModelWithBoard("hearts_3");
			// With no card in hand the bot returns no card and leaves the variant null.
			Assert.Null(Bot(model, GeneralFunctionsAndConstants.HARD, out var variant));
			Assert.Null(variant);
		}

		[Fact]
		public void BotTakesTheTenOfDiamondsOverABiggerCapture()
		{
			// The 9 of hearts could take the three-card set 4+3+2, while the 10 of spades can take
			// only the 10 of diamonds; the bot picks the 10 of diamonds.
			var model = ModelWithBoard("hearts_4", "diamonds_10", "spades_3", "hearts_2");
			model.SecondPlayer.Cards.AddRange(Cards("hearts_9", "spades_10"));
			model.FirstPlayer.Cards.AddRange(Cards("clubs_8"));
			var card = Bot(model, GeneralFunctionsAndConstants.NORMAL, out var variant);
			Assert.Equal("spades_10", card.Id);
			Assert.Equal("diamonds_10", Key(variant));
		}

		[Fact]
		public void BotLaysACardWhenNothingCanBeTaken()
		{
			// Nothing on the board matches: no 3 or 4 is present, 3 and 4 have no sum partner, and
			// no jack is on the board, so each bot card can only be laid.
			var model = ModelWithBoard("spades_5", "hearts_queen");
			model.SecondPlayer.Cards.AddRange(Cards("clubs_3", "hearts_jack", "diamonds_4"));
			model.FirstPlayer.Cards.AddRange(Cards("clubs_8"));
			var card = Bot(model, GeneralFunctionsAndConstants.NORMAL, out var variant);
			Assert.Equal("hearts_jack", card.Id);
			Assert.Null(variant);
			// Laying the chosen card through march appends it after the queen.
			model.march(GeneralFunctionsAndConstants.ENEMY_MARCH, card.Id, variant);
			Assert.Equal(new[] { "spades_5", "hearts_queen", "hearts_jack" }, model.BoardCards.Select(c => c.Id));
		}

		[Fact]
		public void BotLaysItsBestCardWhenNoMoveScoresAboveZero()
		{
			// Neither the 2 nor the 3 of clubs can take anything against the king; the bot lays
			// the 3.
			var model = ModelWithBoard("spades_king");
			model.SecondPlayer.Cards.AddRange(Cards("clubs_2", "clubs_3"));
			model.FirstPlayer.Cards.AddRange(Cards("hearts_8"));
			Assert.Equal("clubs_3", Bot(model, GeneralFunctionsAndConstants.NORMAL, out var variant).Id);
			Assert.Null(variant);
		}

		[Fact]
		public void BotValuesTakingAClubAboveALongerCaptureWithoutClubs()
		{
			// The 10 can take a longer set built from the aces, the 3 and the 4, none of them a
			// club, while the king of hearts can take only the king of clubs; the bot takes the
			// king.
			var model = ModelWithBoard("clubs_king", "hearts_ace", "spades_ace", "diamonds_ace", "spades_3", "hearts_4");
			model.SecondPlayer.Cards.AddRange(Cards("hearts_10", "hearts_king"));
			model.FirstPlayer.Cards.AddRange(Cards("hearts_8"));
			var card = Bot(model, GeneralFunctionsAndConstants.NORMAL, out var variant);
			Assert.Equal("hearts_king", card.Id);
			Assert.Equal("clubs_king", Key(variant));
		}
	}
}
