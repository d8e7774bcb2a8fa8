using System.Collections.Generic;

namespace PirraGameModel
{
	/// <summary>
	/// Told by the model about a deal: firstPlayerCards are the new cards of the model's
	/// FirstPlayer, secondPlayerCards those of its SecondPlayer.
	/// </summary>
	public interface CrupierListener {
		void onDistributed(List<Card> firstPlayerCards, List<Card> secondPlayerCards);

		void onFinish();
	}
}
