namespace PirraGameModel
{
	/// <summary>
	/// One playing card. Id is "&lt;suit&gt;_&lt;value&gt;" as GeneralFunctionsAndConstants.generateDeck
	/// builds it, Type is a suit code (SPADES to DIAMONDS) and Value runs from ACE (1) to KING (13).
	/// </summary>
	public class Card {
		private string id;
		public string Id {
			get { return id; }
			set { id = value; }
		}

		private int type;
		public int Type {
			get { return type; }
			set { type = value; }
		}

		private int value;
		public int Value {
			get { return value; }
			set { this.value = value; }
		}
	}
}
