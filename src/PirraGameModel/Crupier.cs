using System.Collections.Generic;

namespace PirraGameModel
{
	/// <summary>
	/// The dealer: PlayerId names the player who deals, Deck holds the cards not dealt yet, the
	/// next card to deal first.
	/// </summary>
	public class Crupier {
		private string playerId;
		public string PlayerId {
			get { return playerId; }
			set { playerId = value; }
		}

		private List<Card> deck;
		public List<Card> Deck {
			get { return deck; }
			set { deck = value; }
		}

		public Crupier() {
			deck = new List<Card>();
		}
	}
}
