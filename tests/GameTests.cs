using System.Collections.Generic;
using System.Linq;
using PirraGameController;
using PirraGameModel;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
    // A game against the bot and the rules of the game's scripts. Each test ends with no timer of
    // GameScript still pending, so that nothing of it runs into the next test.
    public class GameTests : EngineTest
    {
        /// <summary>
        /// The Game scene is loaded only after these settings are stored; SINGLE with EASY gives a
        /// game against the easy bot.
        /// </summary>
        private static void StartSingleGame()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            PlayerPrefs.SetInt(GeneralFunctionsAndConstants.PLAYER_TYPE_KEY, GeneralFunctionsAndConstants.SINGLE);
            PlayerPrefs.SetInt(GeneralFunctionsAndConstants.BOT_DIFFICULTY_KEY, GeneralFunctionsAndConstants.EASY);
            Load("Game");
        }

        [Fact]
        public void PlayAgainstEasyBotDealsAndBotAnswersADraggedCard()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");
            // Play opens the bot difficulty dialog; Easy stores SINGLE as the player type and
            // loads a game whose model has the easy bot.
            Press("Play");
            Assert.NotNull(Engine.Find("BotDifficultyDialog"));
            Press("Easy");
            Assert.Equal(GeneralFunctionsAndConstants.SINGLE, PlayerPrefs.GetInt(GeneralFunctionsAndConstants.PLAYER_TYPE_KEY));
            GameModel model = Model(Game());
            Assert.Equal(GeneralFunctionsAndConstants.EASY, model.BotType);

            // The labels 3, 2 and 1 come about a second apart, so the later waits allow 1.5 s; the
            // deal follows the last one.
            Wait(() => Text("Label") == "3", 1, "countdown 3");
            Wait(() => Text("Label") == "2", 1.5, "countdown 2");
            Wait(() => Text("Label") == "1", 1.5, "countdown 1");
            Wait(() => model.FirstPlayer.Cards.Count == 6, 1.5, "the deal");
            // After the deal each side holds 6 cards and the deck keeps 40: 52 less the 12 dealt.
            Assert.Equal("", Text("Label"));
            Assert.Equal(6, model.SecondPlayer.Cards.Count);
            Assert.Equal(40, model.Crupier.Deck.Count);
            // The player's cards show a sprite named after the card's id; the bot's cards show the
            // back.
            Assert.All(Ids(model.FirstPlayer.Cards), id => Assert.Equal(id, SpriteOf(id)));
            Assert.All(Ids(model.SecondPlayer.Cards), id => Assert.Equal("back", SpriteOf(id)));

            // The card is picked before the turn comes; Enabled reads its private inputEnabled
            // flag.
            string mine = model.FirstPlayer.Cards[0].Id;
            Wait(() => Enabled(mine), 5, "the player's turn");
            DragUp(mine);

            // The bot answers at once: a card from its hand, laid or taking.
            Assert.Equal(5, model.FirstPlayer.Cards.Count);
            Assert.Equal(5, model.SecondPlayer.Cards.Count);
            // Two cards have moved, the player's and the bot's, each either on the board or in the
            // bot's taken pile, so the sum is 2 whether the bot laid or took.
            Assert.Equal(2, model.BoardCards.Count + model.SecondPlayer.Accumulated.Count);
            Assert.Contains(mine, Ids(model.BoardCards.Concat(model.SecondPlayer.Accumulated)));
            // The bot's card is the one of the two that isn't the player's, and it is shown face
            // up.
            string bots = Ids(model.BoardCards.Concat(model.SecondPlayer.Accumulated)).Single(id => id != mine);
            Assert.Equal(bots, SpriteOf(bots));
            // Just after the bot answers, the player's cards still take no input; the turn comes
            // back within 3 s.
            Assert.False(Enabled(model.FirstPlayer.Cards[0].Id));

            Wait(() => Enabled(model.FirstPlayer.Cards[0].Id), 3, "the player's turn after the bot");
            AssertNoErrors();
        }

        [Fact]
        public void RoundEndShowsResultDialogAndNextRoundDealsAgain()
        {
            StartSingleGame();
            GameScript game = Game();
            GameModel model = Model(game);
            Wait(() => model.FirstPlayer.Cards.Count == 6, 5, "the deal");

            // A short round: no second deal. The undealt cards go where taken cards go, so that
            // the game gets all 52 back for the next round.
            model.Crupier.Deck.Clear();
            // Field returns the live list, so AddRange and Clear change GameScript's own lists,
            // not copies.
            List<GameObject> undealt = Field<List<GameObject>>(game, "resources");
            Field<List<GameObject>>(game, "firstAccumulated").AddRange(undealt);
            undealt.Clear();

            // Six moves empty a hand of six and, with no deck left, end the round; each move
            // prefers a card for whose value the analyser gives a variant, else the first card.
            for (int move = 0; move < 6; move++)
            {
                Wait(() => Enabled(model.FirstPlayer.Cards[0].Id), 5, "the player's turn");
                // analyse runs before each lookup so that getOrigVariant answers for the board as
                // it is now.
                model.Analyser.analyse();
                Card card = model.FirstPlayer.Cards.FirstOrDefault(c => model.Analyser.getOrigVariant(c.Value) != null)
                    ?? model.FirstPlayer.Cards[0];
                DragUp(card.Id);
            }

            Wait(() => Engine.Find("ResultDialog") != null, 5, "the result dialog");
            GameObject dialog = Engine.Find("ResultDialog");
            Assert.Equal("End of the round", Text(dialog, "Header"));
            Assert.Equal("Next round", Text(dialog, "LeftButton"));
            // Each line shows the name and the points: the device model set by EngineTest for the
            // player, Bot for the bot.
            Assert.Equal(Device + ": " + model.FirstPlayerResult.getCurrentPoint(), Text(dialog, "FirstPlayer"));
            Assert.Equal("Bot: " + model.SecondPlayerResult.getCurrentPoint(), Text(dialog, "SecondPlayer"));
            // One round gives one party; the board is empty and all 12 dealt cards lie in the two
            // taken piles.
            Assert.Single(model.FirstPlayerResult.PartyList);
            Assert.Empty(model.BoardCards);
            Assert.Equal(12, model.FirstPlayer.Accumulated.Count + model.SecondPlayer.Accumulated.Count);

            // LeftButton reads Next round here: the dialog closes and a new deal gives 6 each with
            // 40 left, since all 52 came back.
            Press("LeftButton");
            Assert.Null(Engine.Find("ResultDialog"));
            Wait(() => model.FirstPlayer.Cards.Count == 6, 4, "the next deal");
            Assert.Equal(6, model.SecondPlayer.Cards.Count);
            Assert.Equal(40, model.Crupier.Deck.Count);
            // The round counter on the board moves on to 2.
            Assert.Equal("2", Text("RoundNumberOnBoard"));

            // The bot leads the new round, then it is the player's turn.
            Wait(() => model.SecondPlayer.Cards.Count == 5, 6, "the bot's lead");
            Wait(() => Enabled(model.FirstPlayer.Cards[0].Id), 4, "the player's turn");
            AssertNoErrors();
        }

        // The joining side of a WiFi game, fed by hand through GameScript's IClientListener, gives
        // a board and hand chosen here.
        [Fact]
        public void CardTapSelectsHighDragPlaysOwnVariantShortDragRepositionsDisabledIgnores()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            // BY_WIFI with CLIENT makes this device the joining side; the test then calls the
            // listener itself with the found games, the chosen host, the party size, both hands
            // and the opponent's first card.
            PlayerPrefs.SetInt(GeneralFunctionsAndConstants.PLAYER_TYPE_KEY, GeneralFunctionsAndConstants.BY_WIFI);
            PlayerPrefs.SetInt(GeneralFunctionsAndConstants.CONNECTION_TYPE_KEY, GeneralFunctionsAndConstants.CLIENT);
            Load("Game");
            GameScript game = Game();
            GameModel model = Model(game);
            // A later scan round replaces the found games shown.
            DiscoveredGame found = new DiscoveredGame { Name = "Host", Ip = "127.0.0.1", Texture = new Texture2D(100, 100) };
            game.Discovered(new List<DiscoveredGame> { found });
            GameObject shown = Engine.Find("CircleImage");
            game.Discovered(new List<DiscoveredGame> { found });
            Run(0.05);
            // The first CircleImage is gone after the second scan and a frame, and a new one is
            // shown.
            Assert.True(shown == null);
            Assert.NotNull(Engine.Find("CircleImage"));
            game.clicked("127.0.0.1", "Host");
            game.ServerAllowed(GeneralFunctionsAndConstants.SMALL_PARTY);
            // The player's cards, as the later steps use them, come from the second list; the
            // opponent's from the first.
            game.ServerDistributed(
                new List<string> { "hearts_5", "hearts_2", "hearts_3", "hearts_4", "hearts_6", "hearts_7" },
                new List<string> { "spades_5", "spades_king", "clubs_2", "clubs_3", "clubs_4", "clubs_6" });
            // After this hearts_5 lies on the board, where spades_5 later takes it.
            game.ServerMarched("hearts_5", new List<string>());
            Wait(() => Enabled("spades_5"), 6, "the player's turn");
            Run(0.1);

            // A short drag only puts the card back.
            Vector3 rest = Position("clubs_2");
            // 40 right and 60 up stays well short of the 200 of DragUp; after 0.5 s the card is
            // back where it was, to one decimal place.
            Assert.True(Engine.Drag("clubs_2", rest.x + 40, rest.y + 60));
            Run(0.5);
            Assert.Equal(rest.x, Position("clubs_2").x, 1);
            Assert.Equal(rest.y, Position("clubs_2").y, 1);
            Assert.Equal(6, model.FirstPlayer.Cards.Count);

            // A tap raises the card and highlights what it takes.
            Vector3 five = Position("spades_5");
            Assert.True(Engine.Tap("spades_5"));
            // The raise is 30 units; Color is a struct, so the yellow check compares its four
            // fields.
            Assert.Equal(five.y + 30, Position("spades_5").y, 1);
            Assert.Equal(Color.yellow, Engine.Find("hearts_5").GetComponent<SpriteRenderer>().color);

            // Tapping another card moves the selection: the five drops back and hearts_5 turns
            // white again.
            Assert.True(Engine.Tap("spades_king"));
            Assert.Equal(five.y, Position("spades_5").y, 1);
            Assert.Equal(Color.white, Engine.Find("hearts_5").GetComponent<SpriteRenderer>().color);

            // Dragged up while the king is selected, the five takes with its own variant.
            DragUp("spades_5");
            // The taken pair is sorted first, so the order of the taken pile does not matter.
            Assert.Equal(new[] { "hearts_5", "spades_5" }, Ids(model.FirstPlayer.Accumulated).OrderBy(id => id));
            Assert.Empty(model.BoardCards);
            Assert.Equal(5, model.FirstPlayer.Cards.Count);

            // The opponent's turn: the cards take no input.
            Run(0.5);
            // Half a second into the opponent's turn, with nothing sent for it, tap and drag on
            // the king change nothing: it is not raised, the hand keeps 5 and the board stays
            // empty.
            Vector3 king = Position("spades_king");
            Assert.True(Engine.Tap("spades_king"));
            Assert.Equal(king.y, Position("spades_king").y, 1);
            DragUp("spades_king");
            Run(0.1);
            Assert.Equal(5, model.FirstPlayer.Cards.Count);
            Assert.Empty(model.BoardCards);
            Assert.Equal(king.y, Position("spades_king").y, 1);
            AssertNoErrors();
        }

        [Fact]
        public void ResultButtonPausesToExitAndEndOfGameStartsNewGame()
        {
            StartSingleGame();
            GameScript game = Game();
            GameModel model = Model(game);

            // Result during play opens the dialog as Pause with Exit, and the player still has 0
            // points.
            Press("Result");
            GameObject dialog = Engine.Find("ResultDialog");
            Assert.Equal("Pause", Text(dialog, "Header"));
            Assert.Equal("Exit", Text(dialog, "LeftButton"));
            Assert.Equal(Device + ": 0", Text(dialog, "FirstPlayer"));
            // Exit asks for confirmation in an InformationDialog; No closes it and the game goes
            // on.
            Press("LeftButton");
            Assert.Null(Engine.Find("ResultDialog"));
            Assert.NotNull(Engine.Find("InformationDialog"));
            Press("No");
            Assert.Null(Engine.Find("InformationDialog"));

            // Past the win point of the party that the menu shows when none is stored (11): the end of the game.
            for (int i = 0; i < 3; i++)
            {
                // Three of these parties give the player 15 points, as the dialog then shows, past
                // the 11 that ends the game; the bot's parties are empty.
                model.FirstPlayerResult.PartyList.Add(new Party { CardsCount = 27, ClubsCount = 7, TwoClubs = true, TenDiamonds = true });
                model.SecondPlayerResult.PartyList.Add(new Party());
            }
            // onFinish is called directly instead of playing out a round; the dialog comes within
            // 3 s.
            game.onFinish();
            Wait(() => Engine.Find("ResultDialog") != null, 3, "the result dialog");
            dialog = Engine.Find("ResultDialog");
            Assert.Equal("End of the game", Text(dialog, "Header"));
            Assert.Equal("New game", Text(dialog, "LeftButton"));
            Assert.Equal(Device + ": 15", Text(dialog, "FirstPlayer"));
            // New game resets the points to 0 and the score on the board to 0 : 0.
            Press("LeftButton");
            Assert.Null(Engine.Find("ResultDialog"));
            Assert.Equal(0, model.FirstPlayerResult.getCurrentPoint());
            Assert.Equal("0 : 0", Text("Count"));

            // Exit and then Yes leave for the menu scene, recognised by its MenuController object.
            Press("Exit");
            Press("Yes");
            Assert.NotNull(Engine.Find("MenuController"));
            AssertNoErrors();
        }
    }
}
