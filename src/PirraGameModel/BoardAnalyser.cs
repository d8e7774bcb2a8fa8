using System.Collections.Generic;

namespace PirraGameModel
{
	/// <summary>
	/// Finds what a card of each value can take from the board. A number card (ACE to TEN) takes
	/// any set of board number cards whose values add up to its own, a single card of the same
	/// value included; a JACK, QUEEN or KING takes one board card of the same rank. analyse() must
	/// run after the board changes; until then the previous sets are kept.
	/// </summary>
	public class BoardAnalyser {
		private List<Card> boardCards;

		private Dictionary<int, Variant> variants;

		public BoardAnalyser(List<Card> boardCards) {
			this.boardCards = boardCards;
			variants = new Dictionary<int, Variant>();
		}

		/// <summary>
		/// Rebuilds the sets for every value from the current board. Each value gets a new Variant,
		/// whose first nextVariant() gives the first set found.
		/// </summary>
		public void analyse() {
			variants = new Dictionary<int, Variant>();

			for (int value = GeneralFunctionsAndConstants.ACE; value <= GeneralFunctionsAndConstants.TEN; value++) {
				// Only cards not above the value can be part of a set, which keeps the subsets few.
				List<Card> candidates = new List<Card>();
				foreach (Card c in boardCards) {
					if (isNumberCard(c) && c.Value <= value) {
						candidates.Add(c);
					}
				}
				foreach (List<Card> set in GeneralFunctionsAndConstants.combinations(candidates)) {
					int sum = 0;
					foreach (Card c in set) {
						sum += c.Value;
					}
					if (sum == value) {
						addSet(value, set);
					}
				}
			}

			foreach (Card c in boardCards) {
				if (!isNumberCard(c)) {
					List<Card> set = new List<Card>();
					set.Add(c);
					addSet(c.Value, set);
				}
			}

			// nextVariant() moves before it reads, so starting on the last key makes the first
			// call wrap to key 0.
			foreach (Variant variant in variants.Values) {
				variant.Selected = variant.Variants.Count - 1;
			}
		}

		/// <summary>
		/// The Variant holding every set that a card of this value takes, or null when it takes
		/// nothing.
		/// </summary>
		public Variant getOrigVariant(int value) {
			Variant variant;
			if (variants.TryGetValue(value, out variant)) {
				return variant;
			}
			return null;
		}

		/// <summary>
		/// The next set for this value, cycling through the same Variant until analyse() runs
		/// again, or an empty list when nothing can be taken.
		/// </summary>
		public List<Card> getVariantForValue(int value) {
			Variant variant = getOrigVariant(value);
			if (variant == null) {
				return new List<Card>();
			}
			return variant.nextVariant();
		}

		private void addSet(int value, List<Card> set) {
			Variant variant;
			if (!variants.TryGetValue(value, out variant)) {
				variant = new Variant();
				variant.Value = value;
				variants[value] = variant;
			}
			variant.addVariant(set);
		}

		private static bool isNumberCard(Card card) {
			return card.Value >= GeneralFunctionsAndConstants.ACE && card.Value <= GeneralFunctionsAndConstants.TEN;
		}
	}
}
