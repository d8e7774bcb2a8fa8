/*
 * Keeps a player's id, name, hand and accumulated cards; the constructor creates both lists empty.
 * putCard appends to the hand, rebuilding the list if Cards was set to null.
 */
using System;
using System.Collections.Generic;

namespace PirraGameModel
{
	public class Player {
		private string playerId;
		public string PlayerId {
			get { return playerId; }
			set { playerId = value; }
		}

		private string name;
		public string Name {
			get { return name; }
			set { name = value; }
		}

		private List<Card> cards;
		public List<Card> Cards {
			get { return cards; }
			set { cards = value; }
		}

		private List<Card> accumulated;
		public List<Card> Accumulated {
			get { return accumulated; }
			set { accumulated = value; }
		}

		public Player() {
			accumulated = new List<Card>();
			cards = new List<Card>();
		}

		public void putCard(Card card) {
			if (cards == null) {
				cards = new List<Card>();
			}
			cards.Add(card);
		}

		/// <summary>
		/// Removes and returns the card at pos, or null when the list is null or pos is past the
		/// end. A negative pos is not checked, so List indexing throws.
		/// </summary>
		public Card march(int pos) {
			if (cards == null || cards.Count <= pos) {
				return null;
			}
			Card ret = cards[pos];
			cards.RemoveAt(pos);

			return ret;
		}
	}
}
