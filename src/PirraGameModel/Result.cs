/*
 * Sums one player's points over a list of Party records with Party's rules: 2 for more than 26
 * cards, 1 for more than 6 clubs, 1 for each flag.
 */
using System.Collections.Generic;

namespace PirraGameModel
{
	public class Result {
		public Result(string playerId)
		{
			PlayerId = playerId;
			partyList = new List<Party>();
		}

		private string playerId;
		public string PlayerId {
			get { return playerId; }
			set { playerId = value; }
		}

		private List<Party> partyList;
		public List<Party> PartyList{
			get { return partyList; }
			set { partyList = value; }
		}

		/// <summary>
		/// clubsPresentVoter compares this total with 11 or 21. A null PartyList makes the loop
		/// throw.
		/// </summary>
		public int getCurrentPoint() {
			int point = 0;
			foreach (var party in partyList) {
				if (party.CardsCount > 26) {
					point += 2;
				}
				if (party.ClubsCount > 6) {
					point++;
				}
				if (party.TwoClubs) {
					point++;
				}
				if (party.TenDiamonds) {
					point++;
				}
			}
			return point;
		}

		public void Clear() {
			if (partyList == null || partyList.Count == 0) {
				return;
			}

			partyList.Clear();
		}

	}
}
