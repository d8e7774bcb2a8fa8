using System.Collections.Generic;

namespace PirraGameModel
{
	/// <summary>
	/// One scored choice of the computer opponent: the hand card, the capture it makes (null when
	/// the card is laid) and the sum of the voters for that pair.
	/// </summary>
	public class BotPrioritiesIndex {
		private Card card;
		public Card Card {
			get { return card; }
			set { card = value; }
		}

		private int priority;
		public int Priority {
			get { return priority; }
			set { priority = value; }
		}

		private List<Card> variant;
		public List<Card> Variant {
			get { return variant; }
			set { variant = value; }
		}
	}
}
