/*
 * Builds the 52-card deck and picks which of the bot's cards to play. doBotMarch asks the
 * BoardAnalyser for the variant card lists tied to each hand card's value. It scores every
 * card-and-variant pair by adding four voters, then returns the best card and writes its variant
 * through the ref parameter. The voters share one parameter list, and each returns 0 outside its
 * own case, so their sums can be compared directly. Difficulty and party type arrive as the int
 * constants declared here, and combinations supplies the subset sums used by the no-variant voter.
 */
using System;
using System.Collections.Generic;
using PirraGameModel;

namespace PirraGameModel {
	public static class GeneralFunctionsAndConstants {
		/// <summary>
		/// These suit codes are mutable static ints. generateDeck's switch matches the literals 100
		/// to 103, so reassigning these fields leaves card Ids empty.
		/// </summary>
		public static int SPADES = 100;
		public static int HEARTS = 101;
		public static int CLUBS = 102;
		public static int DIAMONDS = 103;

		/// <summary>
		/// Card values run from 1 to 13. noCardVoter sums these directly, so an ACE counts as 1 and
		/// face cards count 11 to 13.
		/// </summary>
		public static int ACE = 1;
		public static int TWO = 2;
		public static int THREE = 3;
		public static int FOUR = 4;
		public static int FIVE = 5;
		public static int SIX = 6;
		public static int SEVEN = 7;
		public static int EIGHT = 8;
		public static int NINE = 9;
		public static int TEN = 10;
		public static int JACK = 11;
		public static int QUEEN = 12;
		public static int KING = 13;

		/// <summary>
		/// clubsPresentVoter plays to 21 points for BIG_PARTY and to 11 points for any other value.
		/// </summary>
		public static int SMALL_PARTY = 20;
		public static int BIG_PARTY = 21;

		public static int SINGLE = 22;
		public static int BY_WIFI = 23;
		public static int BY_NETWORK = 24;
	
		public static int CLIENT = 25;
		public static int SERVER = 26;

		public static int ENEMY_MARCH = 27;
		public static int PLAYER_MARCH = 28;

		/// <summary>
		/// Weights that the voters add or multiply: 1 per plain card, 3 per club, 9 per point card,
		/// and 30 for the strongest cases.
		/// </summary>
		public static int SIMPLE_CARD_PRIORITY = 1;
		public static int CLUB_CARD_PRIORITY = 3;
		public static int POINT_CARD_PRIORITY = 9;
		public static int EASY_HINT_PRIORITY = 10;
		public static int STRONGER_HINT_PRIORITY = 25;
		public static int HARD_HINT_PRIORITY = 30;

		public static readonly String BOT_DIFFICULTY_KEY = "BOT_DIFFICULTY_KEY";
		public static readonly String PLAYER_TYPE_KEY = "PLAYER_TYPE_KEY";
		public static readonly String CONNECTION_TYPE_KEY = "CONNECTION_TYPE_KEY";

		/// <summary>
		/// The voters test membership in these three codes, so any other difficulty only earns the
		/// scores that difficulty does not gate, such as the forClubs branches.
		/// </summary>
		public static int EASY = 32;
		public static int NORMAL = 33;
		public static int HARD = 34;

		public static readonly String ENGLISH = "English";
		public static readonly String RUSSIAN = "Russian";

		public static readonly String LANGUAGE_KEY = "LANGUAGE_KEY";
		public static readonly String PARTY_TYPE_KEY = "PARTY_TYPE_KEY";


		/// <summary>
		/// Returns 52 new cards ordered spades, hearts, diamonds, clubs, each suit running ace to
		/// king. Each Id is the suit word, an underscore and the value word, so the queen of hearts
		/// gets hearts_queen.
		/// </summary>
		public static List<Card> generateDeck ()
		{
			List<Card> ret = new List<Card>();
			String spades = "spades";
			String hearts = "hearts";
			String clubs = "clubs";
			String diamonds = "diamonds";
			String[] valueNames = new String[] {
				"ace", "2", "3", "4",
				"5", "6", "7", "8",
				"9", "10", "jack", "queen",
				"king"
			};
			int[] types = new int[] {
				SPADES, HEARTS, DIAMONDS, CLUBS
			};
			// Parallel to valueNames: the same index j gives the numeric value and its id text.
			int[] values = new int[] {
				ACE, TWO, THREE, FOUR,
				FIVE, SIX, SEVEN, EIGHT,
				NINE, TEN, JACK, QUEEN,
				KING
			};
			for (int i = 0; i < types.Length; i++)
				for (int j = 0; j < values.Length; j++)
				{
					Card card = new Card();
					card.Type = types[i];
					card.Value = values[j];

					String valueStr = valueNames[j];
					String typeStr = String.Empty;
					String cardId = string.Empty;
					switch (types[i])
					{
					case 100:
						cardId = spades + "_" + valueStr;
						break;
					case 101:
						cardId = hearts + "_" + valueStr;
						break;
					case 102:
						cardId = clubs + "_" + valueStr;
						break;
					case 103:
						cardId = diamonds + "_" + valueStr;
						break;
					}
					card.Id = cardId;

					ret.Add(card);
				}
			return ret;
		}

		/// <summary>
		/// Returns null without touching outVariant when the bot has no cards. analyser.analyse()
		/// runs before any getOrigVariant call, so the lookups see its freshly analysed state.
		/// </summary>
		public static Card doBotMarch(int botDifficulty, List<Card> boardCards, int partyType, Result botResult, Result enemyResult, List<Card> botAccumulatedCards, List<Card> enemyAccumulatedCards, List<Card> botCards, List<Card> enemyCards, bool forClubs, BoardAnalyser analyser, ref List<Card> outVariant) {
			if(botCards.Count == 0) {
				return null;
			}
			List<BotPrioritiesIndex> bpis = new List<BotPrioritiesIndex>();
			analyser.analyse();
			for (int i = 0; i < botCards.Count; i++)
			{
				List<Card> variant;
				// The lookup is by card value, so two bot cards of equal value receive the same
				// variants.
				var original = analyser.getOrigVariant(botCards[i].Value);
				if (original != null) {
					var variants = original.Variants;
					// Each dictionary entry becomes its own scored pair. An empty dictionary adds
					// nothing for this card, and a null Variants makes the foreach throw.
					foreach (var pair in variants)
					{
						variant = pair.Value;

						// The voters gate each other. With a non-empty variant, noCardVoter
						// returns 0; with an empty one, the other three return 0. So each pair is
						// scored either by the first three voters or by noCardVoter alone.
						var priority = twoPointPresentVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
						priority +=  clubsPresentVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
						priority +=  cardCountVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
						priority +=  noCardVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);

						BotPrioritiesIndex bpi = new BotPrioritiesIndex();
						bpi.Card = botCards[i];
						bpi.Priority = priority;
						bpi.Variant = variant;
						bpis.Add(bpi);
					}
				} else {
					// An empty list rather than null lets noCardVoter score this card. The pair is
					// still stored with a null variant, so choosing it sets outVariant to null.
					variant = new List<Card> ();

					var priority = twoPointPresentVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
					priority +=  clubsPresentVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
					priority +=  cardCountVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);
					priority +=  noCardVoter(botCards[i], variant, boardCards, botDifficulty, partyType, botResult, enemyResult, botAccumulatedCards, enemyAccumulatedCards, enemyCards, botCards, forClubs);

					BotPrioritiesIndex bpi = new BotPrioritiesIndex();
					bpi.Card = botCards[i];
					bpi.Priority = priority;
					bpi.Variant = null;
					bpis.Add(bpi);
				}
			}

			// Only a strictly greater score wins, so ties keep the earliest pair.
			int priorityMax = int.MinValue;
			// This is the fallback when bpis stays empty, for example when every card's dictionary
			// is empty. In that case outVariant keeps its incoming value.
			Card cardMax = botCards[0];
			foreach (var bpi in bpis)
			{
				if (bpi.Priority > priorityMax)
				{
					priorityMax = bpi.Priority;
					cardMax = bpi.Card;

					// outVariant follows each new leader, so after the loop it holds the variant
					// of the returned card's winning pair.
					outVariant = bpi.Variant;
				}
			}

			return cardMax;
		}

		/// <summary>
		/// Scores only pairs where the played card or its variant holds the two of clubs or the ten
		/// of diamonds. Every other pair, and any null or empty variant, scores 0. With forClubs,
		/// matches count 3 each; otherwise, points of 9 stack up by difficulty.
		/// </summary>
		private static int twoPointPresentVoter(Card card, List<Card> variant, List<Card> boardCards, int difficulty, int partyType, Result botResult, Result enemyResult, List<Card> botAccumulatedCards, List<Card> enemyAccumulatedCards, List<Card> enemyCards, List<Card> botCards, bool forClubs) {
			if (variant == null) {
				return 0;
			}

			var toBeHinted = false;
			foreach (Card c in variant) {
				if ((c.Value == TWO && c.Type == CLUBS) || (c.Value == TEN && c.Type == DIAMONDS)) {
					toBeHinted = true;
					break;
				}
			}

			if (!toBeHinted) {
				toBeHinted = (card.Type == CLUBS && card.Value == TWO) || (card.Type == DIAMONDS && card.Value == TEN) ;
			}

			if (!toBeHinted) {
				return 0;
			}

			if (variant == null || variant.Count == 0) {
				return 0;
			}
			int result = 0;
			// Each branch adds 3 per variant card of the played card's value. For example, playing
			// 2♥ with the variant [2♣] gives 3. The ten branches test for the ten of clubs.
			if (forClubs) {
				if (card.Type == CLUBS && card.Value == TWO) {
					foreach (Card c in variant) {
						if (c.Value == TWO) {
							result += CLUB_CARD_PRIORITY;
						}
					}
				} else if (card.Value == TWO) {
					foreach (Card c in variant) {
						if (c.Value == TWO && c.Type == CLUBS) {
							result += CLUB_CARD_PRIORITY;
						}
					}
				} else if (card.Value == TEN && card.Type == CLUBS) {
					foreach (Card c in variant) {
						if (c.Value == TEN) {
							result += CLUB_CARD_PRIORITY;
						}
					}
				} else if (card.Value == TEN) {
					foreach (Card c in variant) {
						if (c.Value == TEN && c.Type == CLUBS) {
							result += CLUB_CARD_PRIORITY;
						}
					} 
				}
			} else {
				// Per variant card, adds 9 when a two pairs with a two involving 2♣, or a ten
				// pairs with a ten involving 10♦. For example, playing 2♣ with the variant [2♥,
				// 5♠] adds 9.
				if (difficulty == EASY || difficulty == NORMAL || difficulty == HARD) {
					foreach (Card c in variant) {
						if (card.Type == CLUBS && card.Value == TWO && c.Value == TWO) {
							result += POINT_CARD_PRIORITY;
						} else if (card.Type == DIAMONDS && card.Value == TEN && c.Value == TEN) {
							result += POINT_CARD_PRIORITY;
						} else if (card.Value == TWO && c.Value == TWO && c.Type == CLUBS) {
							result += POINT_CARD_PRIORITY;
						} else if (card.Value == TEN && c.Value == TEN && c.Type == DIAMONDS) {
							result += POINT_CARD_PRIORITY;
						}
					}
				}

				// This stacks on the block above. When 2♣ is played, each TWO in the variant
				// counts 9 again, so the example above reaches 18 at NORMAL.
				if(difficulty == NORMAL || difficulty == HARD) {
					bool isCurrentCardTwoClub = card.Type == CLUBS && card.Value == TWO;
					if (isCurrentCardTwoClub) {
						foreach (Card c in variant) {
							if (c.Value == TWO) {
								result += POINT_CARD_PRIORITY;
							}
						}
					}
					bool isCurrentCardTenDiamond = card.Type == DIAMONDS && card.Value == TEN;
					if (isCurrentCardTenDiamond) {
						bool doesVariantContainClubTwo = false;
						foreach (Card c in variant) {
							if (c.Type == CLUBS && c.Value == TWO) {
								doesVariantContainClubTwo = true;
							}
						}
						// Returns straight away with the 30 bonus, so the HARD block below is
						// skipped when 10♦ is played against a variant holding 2♣.
						if (doesVariantContainClubTwo) {
							result += HARD_HINT_PRIORITY;
							return result;
						} else {
							result += POINT_CARD_PRIORITY;
						}
					}

				}

				// Adjusts the score by what the enemy hand holds, once the variant contains 2♣,
				// 10♦ or both.
				if (difficulty == HARD) {
					// посчитать что враг может подставить
					// опасность 2 клуб или 10 бубей
					// приоритет если:
					// есть опасность 2 клуб и 10 бубей
					bool hasTwoClub = false;
					bool hasTenDiamond = false;
					foreach (Card c in variant) {
						if (c.Type == CLUBS && c.Value == TWO) {
							hasTwoClub = true;
						}
						if (c.Type == DIAMONDS && c.Value == TEN) {
							hasTenDiamond = true;
						}
					}
					if (hasTenDiamond && hasTwoClub) {
						bool enemyHasTwo = false;
						bool enemyHasTen = false;
						// The test runs once per enemy card, using the flags gathered so far, so 9
						// can be added several times. For example, enemy cards [2♠, 7♥] with 2♣ in
						// the variant add 9 for each of the two cards.
						foreach(Card enemyCard in enemyCards) {
							if (enemyCard.Value == TWO) {
								enemyHasTwo = true;
							}
							if (enemyCard.Value == TEN) {
								enemyHasTen = true;
							}

							if (enemyHasTen && enemyHasTwo) {
								bool hasTwoClubs = false;
								foreach (Card vc in variant) {
									if (vc.Type == CLUBS && vc.Value == TWO) {
										hasTwoClubs = true;
										break;
									}
								}
								if (card.Value == TWO || hasTwoClubs) {
									result += POINT_CARD_PRIORITY;
								}
							} else if (enemyHasTwo) {
								bool hasTwoClubs = false;
								foreach (Card vc in variant) {
									if (vc.Type == CLUBS && vc.Value == TWO) {
										hasTwoClubs = true;
										break;
									}
								}
								if (card.Value == TWO || hasTwoClubs) {
									result += POINT_CARD_PRIORITY;
								}
							} else if(enemyHasTen) {
								if (card.Value == TEN) {
									result += POINT_CARD_PRIORITY;
								}
							}
						}
					} else
					// если есть таже ток 2 клуб
					// если в варианте вторые была карта или 2 клуб
					if(hasTwoClub) {
						bool hasTwoClubs = false;
						foreach (Card vc in variant) {
							if (vc.Value == TWO) {
								hasTwoClubs = true;
							}
						}
						if (card.Value == TWO || hasTwoClubs) {
							result += POINT_CARD_PRIORITY;
						}
					} else 
					// если есть таже ток 10 бубей
					// если считаем что враг готов прикрыть	десятку	 
					if(hasTenDiamond) {
						bool enemyHasTen = false;
						foreach(Card enemyCard in enemyCards) {
							if (enemyCard.Value == TEN) {
								enemyHasTen = true;
								break;
							}
						}
						if (card.Value == TEN || enemyHasTen) {
							result += POINT_CARD_PRIORITY;
						}
					}

				}
			}
			return result;
		}

		/// <summary>
		/// Scores only pairs whose variant is null or empty. At NORMAL and HARD it favours non-club
		/// and face cards, and gives −30 for playing 2♣ or 10♦, which ranks those below every other
		/// card.
		/// </summary>
		private static int noCardVoter(Card card, List<Card> variant, List<Card> boardCards, int difficulty, int partyType, Result botResult, Result enemyResult, List<Card> botAccumulatedCards, List<Card> enemyAccumulatedCards, List<Card> enemyCards, List<Card> botCards, bool forClubs) {
			if (variant != null && variant.Count != 0) {
				return 0;
			}

			int result = 0;
			// Если нормальный то бить карты кроме клубов
			if(difficulty == NORMAL || difficulty == HARD) {
				if (card.Type != CLUBS) {
					result += SIMPLE_CARD_PRIORITY;
				}

				if (card.Value == JACK || card.Value == QUEEN || card.Value == KING) {
					result += SIMPLE_CARD_PRIORITY;
				}

				// бить не те карты которые прибавляют очко
				if ((card.Type == CLUBS && card.Value == TWO) || (card.Type == DIAMONDS && card.Value == TEN)) {
					result -= HARD_HINT_PRIORITY;
				}
			} 
			if(difficulty == HARD) {
				if (botCards.Count == 0) {
					bool hasCardCopy = false;
					bool hasEnemyCardInHand = false;
					foreach (Card endc in enemyCards) {
						if (endc.Value == card.Value) {
							hasEnemyCardInHand = true;
							break;
						}
					}

					foreach (Card c in botCards) {
						if (c.Id != card.Id && card.Value == c.Value) {
							hasCardCopy = true;
							break;
						}
					}
					if (hasCardCopy && !hasEnemyCardInHand) {
						result += SIMPLE_CARD_PRIORITY;
					} else if (!hasEnemyCardInHand) {
						result += SIMPLE_CARD_PRIORITY;
					}
				}

				// With two or more board cards, every non-empty subset of the board plus this card
				// is summed. If a subset sum of 10 or less equals an enemy card's value, the score
				// drops by 1; otherwise it rises by 1. For example, board [3, 4] with card 2 gives
				// sums including 7, so an enemy 7 costs 1.
				if (boardCards.Count >= 2) {
					List<Card> cards = new List<Card>();
					cards.AddRange(boardCards);
					cards.Add(card);

					var combinations = new List<List<List<Card>>>();

					// The outer list holds only this one subset list, so the outer loop runs once.
					combinations.Add(GeneralFunctionsAndConstants.combinations(cards));

					var nextSeriaPossible = false;
					foreach (var ds in combinations) {
						if (nextSeriaPossible) {
							break;
						}
						foreach (var dss in ds) {
							int sum = 0;
							foreach (Card c in dss) {
								sum += c.Value;
							}
							if (sum <= 10) {
								foreach (Card endc in enemyCards) {
									if (endc.Value == sum) {
										nextSeriaPossible = true;
										break;
									}
								}
							}
						}
					}
					if (!nextSeriaPossible) {
						result += SIMPLE_CARD_PRIORITY;
					} else if (nextSeriaPossible) {
						result -= SIMPLE_CARD_PRIORITY;
					}
				} else if (boardCards.Count >= 0 && boardCards.Count < 2 && card.Value != JACK && card.Value != QUEEN && card.Value != KING) {
					int sum = card.Value;
					foreach (Card c in boardCards) {
						sum = sum + c.Value;
					}
					if (sum >= 10) {
						result += SIMPLE_CARD_PRIORITY;
					}
				}

			} 
			return result;
		}

		/// <summary>
		/// Returns all 2^n − 1 non-empty subsets in bitmask order, where bit j of i selects
		/// list[j]. For example, [a, b, c] with i = 5 (binary 101) gives [a, c]. An empty list
		/// yields no subsets, and the output doubles with each added element.
		/// </summary>
		public static List<List<T>> combinations<T>(List<T> list)
		{
			var count = (int)Math.Pow(2, list.Count) - 1;
			var combinations = new List<List<T>>();
			for (var i = 1; i < count + 1; i++) {
				combinations.Add(new List<T>());
				for (var j = 0; j < list.Count; j++)
				{
					if ((i >> j) % 2 != 0)
					{
						combinations[combinations.Count - 1].Add(list[j]);
					}
				}
			}
			return combinations;
		}

		/// <summary>
		/// Outside forClubs, the score is 1 plus the variant size, times SIMPLE_CARD_PRIORITY, for
		/// any of the three difficulties; 3 variant cards give 4. forClubs, an unknown difficulty,
		/// or a null or empty variant gives 0.
		/// </summary>
		public static int cardCountVoter(Card card, List<Card> variant, List<Card> boardCards, int difficulty, int partyType, Result botResult, Result enemyResult, List<Card> botAccumulatedCards, List<Card> enemyAccumulatedCards, List<Card> enemyCards, List<Card> botCards, bool forClubs) {
			if (variant == null || variant.Count == 0) {
				return 0;
			}
			int result = 0;
			if (!forClubs) {
				if (difficulty == EASY || difficulty == NORMAL || difficulty == HARD) {
					// + за имеющиеся карты
					int priorityForCard = 1;
					priorityForCard += variant.Count;
					result = priorityForCard * SIMPLE_CARD_PRIORITY;
				} 
			}
			return result;
		}

		/// <summary>
		/// Returns 0 when neither the played card nor the variant holds a club.
		/// </summary>
		public static int clubsPresentVoter(Card card, List<Card> variant, List<Card> boardCards, int difficulty, int partyType, Result botResult, Result enemyResult, List<Card> botAccumulatedCards, List<Card> enemyAccumulatedCards, List<Card> enemyCards, List<Card> botCards, bool forClubs) {
			if (variant == null) {
				return 0;
			}
			var containsClubs = false;
			foreach (Card c in variant) {
				if (c.Type == CLUBS) {
					containsClubs = true;
					break;
				}
			}
			if (card.Type != CLUBS && !containsClubs) {
				return 0;
			}

			if (variant == null || variant.Count == 0) {
				return 0;
			}
			int result = 0;
			if (forClubs) {
				int itsPriority = 0;

				// + за имеющиеся карты
				if (card.Type == CLUBS) {
					itsPriority++;
				}
				foreach (Card c in variant) {
					if (c.Type == CLUBS) {
						itsPriority++;
					}
				}
				result = itsPriority * HARD_HINT_PRIORITY;
			} 
			else {
				// Counts the same clubs at 3 each. NORMAL and HARD then add 1 plus the variant
				// size.
				if (difficulty == EASY || difficulty == NORMAL || difficulty == HARD) {
					// + за имеющиеся карты
					int priorityForCard = 0;
					if (card.Type == CLUBS) {
						priorityForCard++;
					}
					foreach (Card c in variant) {
						if (c.Type == CLUBS) {
							priorityForCard++;
						}
					}
					result = priorityForCard * CLUB_CARD_PRIORITY;
				}

				if(difficulty == NORMAL || difficulty == HARD) {
					int priorityColour = 1;
					priorityColour += variant.Count;
					result += priorityColour * SIMPLE_CARD_PRIORITY;
				}


				if(difficulty == HARD) {

					// The target is 21 points for BIG_PARTY and 11 otherwise. onePointLeftToWin is
					// true only when the bot's Result total is exactly one short, such as 20 of
					// 21.
					var partyTypePoints = (partyType == BIG_PARTY) ? 21 : 11;
					var onePointLeftToWin = partyTypePoints - botResult.getCurrentPoint() == 1;
					// посчитать количество всех клубов с учётом карты, варианта и колоды
					int itsAccumulatedClubCount = 0;
					if (card.Type == CLUBS) {
						itsAccumulatedClubCount++;
					}
					foreach(Card c in variant) {
						if (c.Type == CLUBS) {
							itsAccumulatedClubCount++;
						}
					}
					foreach (Card c in botAccumulatedCards) {
						if (c.Type == CLUBS) {
							itsAccumulatedClubCount++;
						}
					}
					// The card count is the accumulated pile plus the variant plus the played
					// card.
					int itsAccumulatedCardCount = botAccumulatedCards.Count + variant.Count + 1;

					// This equals more than 6 clubs together with either one point left or fewer
					// than 27 cards. These thresholds match the club and card bonuses in Party and
					// Result.
					if ((onePointLeftToWin && itsAccumulatedClubCount > 6) || (itsAccumulatedClubCount > 6 && itsAccumulatedCardCount < 27)) {
						result += HARD_HINT_PRIORITY;
					}
				}
			}
			return result;
		}

	}
}
