/*
 * Holds one party's tallies: clubs and cards counted, plus flags for the two of clubs and the ten
 * of diamonds.
 */
namespace PirraGameModel
{
	public class Party  {
		private int clubsCount;
		public int ClubsCount {
			get { return clubsCount; }
			set { clubsCount = value; }
		}

		private int cardsCount;
		public int CardsCount {
			get { return cardsCount; }
			set { cardsCount = value; }
		}

		private bool twoClubs;
		public bool TwoClubs {
			get { return twoClubs; }
			set { twoClubs = value; }
		}

		private bool tenDiamonds;
		public bool TenDiamonds {
			get { return tenDiamonds; }
			set { tenDiamonds = value; }
		}

		/// <summary>
		/// Gives 1 for each flag, 1 for seven or more clubs, and 2 for more than 26 cards, so 8
		/// clubs, 27 cards and the two of clubs give 4.
		/// </summary>
		public int GetCurrentPoint() {
			int pointsForCurrentHand = 0;
			if (tenDiamonds) {
				pointsForCurrentHand++;
			}
			if (twoClubs) {
				pointsForCurrentHand++;
			}
			if (clubsCount >= 7) {
				pointsForCurrentHand++;
			}
			if (cardsCount > 26) {
				pointsForCurrentHand += 2;
			}
			return pointsForCurrentHand;
		}
	}
}
