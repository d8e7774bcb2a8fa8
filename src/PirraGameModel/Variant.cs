/*
 * Stores numbered card lists for one card value, with Selected as a cursor over them. addVariant
 * files each list under the next key after the largest existing key, starting at 0.
 */
using System.Collections.Generic;

namespace PirraGameModel
{
	public class Variant {
		private int value;
		public int Value {
			get { return value; }
			set { this.value = value; }
		}

		private int selected;
		public int Selected {
			get { return selected; }
			set { selected = value; }
		}

		private Dictionary<int, List<Card>> variants;
		public Dictionary<int, List<Card>> Variants {
			get { return variants; }
			set { variants = value; }
		}

		public void addVariant (List<Card> variantCards)
		{
			if (variants == null) {
				variants = new Dictionary<int, List<Card>> ();
			}
			if (variants.Count == 0) {
				variants [0] = variantCards;
			} else {
				int count = 0;
				foreach (KeyValuePair<int, List<Card>> pair in variants) {
					if (pair.Key > count) {
						count = pair.Key;
					}
				}
				count += 1;
				variants [count] = variantCards;
			}
		}

		/// <summary>
		/// Advances Selected and wraps it to 0, assuming variants exists with keys 0 to Count − 1;
		/// calling this before addVariant throws. With 3 lists, Selected 2 wraps to 0, and the
		/// first call returns key 1.
		/// </summary>
		public List<Card> nextVariant ()
		{
			if (selected == variants.Count - 1) {
				selected = 0;
			} else {
				selected += 1;
			}

			return variants [selected];
		}
	}
}
