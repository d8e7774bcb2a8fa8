/*
 * Runs a two-player card game screen in Unity, against a bot or over Wi-Fi as server or client.
 * Awake builds a GameModel from PlayerPrefs. Start creates one GameObject per card, and a
 * three-second countdown in Update then starts the model. Dealing and moves reach the screen
 * through model callbacks (onDistributed, onFinish) or network callbacks (ServerDistributed,
 * ServerMarched, ClientMarched), then through distribution, marched and handleSecondPlayerMarch.
 * These move card objects between the deck, the two hands, the board and the two taken piles with
 * iTween animations, keeping those lists in step with the model's card collections. System.Timers
 * callbacks run off the main thread, so they enqueue coroutines on UnityMainThreadDispatcher
 * instead of touching Unity objects directly.
 */
using System;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PirraGameModel;
using Object = UnityEngine.Object;

namespace PirraGameController
{
	/// <summary>
	/// Implementing every listener interface makes this one component the callback target for card
	/// clicks, dialogs, the network manager and the model's dealer.
	/// </summary>
	public class GameScript : MonoBehaviour, CircleImageClickListener, 
		ConnectionRequestDialogListener, CardCallback, IClientListener, IInformationListener, 
		IResultDialog, IServerListener, InfoWithSingleButtonScript.IInfoWithSingleButton, CrupierListener
	{
		/// <summary>
		/// Mutable target for one card's layout; every position built in this class sets Angle to
		/// 0.
		/// </summary>
		private class PositionData{
			private float x;
			private float y;
			private float angle;

			public PositionData(){
			}

			public float X {
				get {
					return x;
				}
				set {
					x = value;
				}
			}
			public float Y {
				get {
					return y;
				}
				set {
					y = value;
				}
			}
			public float Angle {
				get {
					return angle;
				}
				set {
					angle = value;
				}
			}
		}

		/// <summary>
		/// Layout math treats the play area as a 480 by 800 unit region centred on the origin, so
		/// getBeginX is -240 and getBeginY is -400 + 130 = -270.
		/// </summary>
		private const int CAM_WIDTH = 480;
		private const int CAM_HEIGHT = 800;
		private const int PANEL_HEIGHT = 130;

		//Mode Types
		public const int GAME_MODE = 0;
		/// <summary>
		/// Read by other scripts; this class never switches on these values itself.
		/// </summary>
		public const int WIFI_CONNECTION_MODE = 1;

		//Time Modes
		private const int GAMING_TIME = 0;
		/// <summary>
		/// Values for state, which showResultMode uses to pick the result dialog mode.
		/// </summary>
		private const int END_OF_PARTY = 1;
		private const int END_OF_GAME = 2;

		private float cardWidth;
		private float cardHeight;
		/// <summary>
		/// Both start at 130; calculatePositions uses sideMargin to narrow the hand's arc and
		/// initHeight to lift the bottom hand above the panel.
		/// </summary>
		private float initHeight = PANEL_HEIGHT;
		private float sideMargin = PANEL_HEIGHT;

		public static int round = 1;

		/// <summary>
		/// Values for lastTook, which records who captured last so onFinish knows where the
		/// leftover board cards go.
		/// </summary>
		private const int FIRST = 0;
		private const int SECOND = 1;
		private const int NONE = 2;
		/// <summary>
		/// -1 means no turn assigned yet; defineMarch replaces it with PLAYER_MARCH or ENEMY_MARCH
		/// and toggles it afterwards.
		/// </summary>
		private int march = -1;
		private int playerType = -1;

		public PNetworkManager networkManager;
		public GameObject gameMode;
		public Text Player1, Player2, RoundTextOnBoard, RoundNumberOnBoard, count;
		private GameModel model;
		/// <summary>
		/// Static so other scripts can read it; nextParty sets it true only when both scores are
		/// one point short of the winning score.
		/// </summary>
		public static bool forClubs;
		private System.Timers.Timer timer;
		int connectionType = -1;
		private GameObject wifiConnectionMode;
		private GameObject enemyHasLeftDialog;
		private GameObject requestDialog;
		private int connId = -1;
		private List<UnityEngine.GameObject> ipObjects;
		private List<PositionData> topCardsPositions = new List<PositionData>();
		private List<PositionData> bottomCardsPositions = new List<PositionData>();
		private List<PositionData> boardCardsPositions = new List<PositionData>();
		private List<DiscoveredGame> discoveredGames = new List<DiscoveredGame>();
		/// <summary>
		/// One of GAMING_TIME, END_OF_PARTY or END_OF_GAME.
		/// </summary>
		private int state;
		/// <summary>
		/// Card objects still in the deck: initResources fills it, distribution removes dealt
		/// cards, and handleEndOfParty rebuilds it from the taken piles.
		/// </summary>
		private List<GameObject> resources = new List<UnityEngine.GameObject>();
		public GameObject deck;
		public Text deckCount;
		private bool countDownProcessIsBegan;
		/// <summary>
		/// Seconds left in the countdown; Update decrements it and resets it to 3 when the
		/// countdown ends.
		/// </summary>
		private float timeLeft = 3;
		public Text label;
		private GameObject exitDialog;
		private GameObject resultDialog;
		/// <summary>
		/// Card objects in the bottom (local) hand, the top (opponent) hand and on the board;
		/// indexes match the PositionData lists used to lay them out.
		/// </summary>
		private List<UnityEngine.GameObject> refFirst = new List<UnityEngine.GameObject>(), 
			refSecond = new List<UnityEngine.GameObject>(), 
			refBoard = new List<UnityEngine.GameObject>();
		private List<GameObject> firstAccumulated = new List<GameObject>(), 
			secondAccumulated = new List<GameObject>();
		/// <summary>
		/// True from the start of distribution until afterDistributionFunction, so defineMarch
		/// neither enables cards nor triggers the bot while cards are still flying.
		/// </summary>
		private bool distributionProcess;
		/// <summary>
		/// Set by select once the analyser has run, so marched reuses the variant chosen during
		/// selection instead of recomputing it.
		/// </summary>
		private bool selectionProcess;
		private GameObject selected;
		private List<Card> variant;
		private int lastTook = NONE;

		//Events
		void Awake()
		{

			// Awake runs before Start, so the model exists when Start reads player names and
			// scores.
			playerType=PlayerPrefs.GetInt (GeneralFunctionsAndConstants.PLAYER_TYPE_KEY);
			initModel(playerType);
			firstAccumulated=new List<GameObject>();
			secondAccumulated=new List<GameObject>();
		}

		private void initModel(int playerType){
			model = new GameModel(playerType,PlayerPrefs.GetInt (GeneralFunctionsAndConstants.PARTY_TYPE_KEY),-1);
			model.CrupierListener = this;
			connectionType = PlayerPrefs.GetInt (GeneralFunctionsAndConstants.CONNECTION_TYPE_KEY);
			model.ConnectionType=connectionType;
			model.BotType = PlayerPrefs.GetInt (GeneralFunctionsAndConstants.BOT_DIFFICULTY_KEY);
			// The local player is named after the device model; the opponent's name is filled in
			// later from the bot label or the network.
			model.FirstPlayer.Name = SystemInfo.deviceModel;
			if (playerType == GeneralFunctionsAndConstants.SINGLE) {
					model.SecondPlayer.Name = LanguageManager.Instance ().getString ("bot");
			} else {
					// On a server the local player is the dealer; on a client the dealer is the
					// second (remote) player.
					if (connectionType == GeneralFunctionsAndConstants.SERVER) {
							model.Crupier.PlayerId = model.FirstPlayer.PlayerId;
					} else if(connectionType == GeneralFunctionsAndConstants.CLIENT){
							model.Crupier.PlayerId = model.SecondPlayer.PlayerId;
					}
			}

			cardWidth = 192f;
			// 192 / 0.7 gives about 274.3, which the layout getters halve to about 137.1.
			cardHeight = cardWidth / 0.7f;
			// With march still -1 this assigns the first turn from the dealer id.
			defineMarch ();
		}

		private void closeDeckCards(){
			deck.transform.Find ("above").GetComponent<CardScript> ().close ();
			deck.transform.Find ("below").GetComponent<CardScript> ().close ();
		}

		void Start()
		{
			// Both face-down cards of the deck graphic are closed before any play.
			closeDeckCards ();
			if(playerType==GeneralFunctionsAndConstants.SINGLE)
				{
					Player1.text = model.FirstPlayer.Name;
					Player2.text = model.SecondPlayer.Name;
					count.text = model.FirstPlayerResult.getCurrentPoint()+" : "+model.SecondPlayerResult.getCurrentPoint();
				}
				// Card objects must exist before any dealing, because distribution finds them in
				// resources by card id.
				initResources();
			if (playerType == GeneralFunctionsAndConstants.SINGLE) {
				countDownProcess ();
			} else {
				networkManager.SetListeners (this, this);
				// The prefab is found by name in everything under Prefabs, and only the first
				// match is instantiated.
				Object[] prefabs = Resources.LoadAll ("Prefabs");
				foreach (Object p in prefabs) {
						if (p.name == "WifiConnectionMode") {
								wifiConnectionMode = Instantiate (p) as GameObject;
								// Parented to the canvas so the connection UI renders as part of
								// the screen's UI.
								wifiConnectionMode.transform.parent = transform.parent.GetComponent<Canvas> ().transform;
								break;
						}
				}
				if (wifiConnectionMode != null) {
						wifiConnectionMode.GetComponent<ConnectionScript> ().Type = connectionType;
						// The client broadcasts to find games; the server broadcasts and also
						// starts listening for connections.
						if (connectionType == GeneralFunctionsAndConstants.CLIENT) {
								networkManager.StartBroadcastingClient ();
						} else {
								networkManager.StartBroadcastingServer ();
								networkManager.Server.StartServer ();

						}
				}
			}
		}
		

		/// <summary>
		/// Builds the single-button dialog naming the opponent; its button comes back through
		/// ButtonClicked.
		/// </summary>
		private void enemyHasLeftGameDialog(){
			Object[] prefabs = Resources.LoadAll ("Prefabs");
			foreach(Object p in prefabs){
				if(p.name=="InfoDialogWithSingleButton"){
					enemyHasLeftDialog = Instantiate(p) as GameObject;
					enemyHasLeftDialog.transform.parent = transform.parent;
					break;
				}
			}
			if (enemyHasLeftDialog != null) {
				enemyHasLeftDialog.GetComponent<InfoWithSingleButtonScript>().SetName(model.SecondPlayer.Name);
				enemyHasLeftDialog.GetComponent<InfoWithSingleButtonScript>().Listener = this;
			}
		}

		/// <summary>
		/// Closing the dialog is followed by leaving the scene.
		/// </summary>
		public void ButtonClicked(){
			enemyHasLeftDialog.GetComponent<InfoWithSingleButtonScript> ().Close ();
			backToMenu ();
		}
 
		public void ConnectionRequestOfClient(Texture2D texture, string name){
			DisplayConnectionRequestDialog (texture, name);
		}

		public void HasLeftGame(){			
			Debug.Log ("HasLeftGame");
			enemyHasLeftGameDialog ();
		}

		/// <summary>
		/// Server side: applies a move sent by the client. Ids are resolved to the model's own Card
		/// objects, the board cards for the capture and the opponent's card, before model.march
		/// records the move; handleSecondPlayerMarch then animates it.
		/// </summary>
		public void ClientMarched (string CardId, List<string> variant)
		{
			List<Card> variantCards = new List<Card> ();
			foreach (string id in variant) {
				foreach (Card c in model.BoardCards) {
					if (c.Id == id) {
						variantCards.Add (c);
					}
				}
			
			}
			Card card = null;
			foreach (Card c in model.SecondPlayer.Cards) {
				if (c.Id == CardId) {
					card = c;
				}
			}
			model.march (GeneralFunctionsAndConstants.ENEMY_MARCH, CardId, variantCards);

			handleSecondPlayerMarch(card, variantCards);

		}

		/// <summary>
		/// Confirmed exit: in a network game the peer is told first, then backToMenu loads the
		/// menu.
		/// </summary>
		public void OnSuccessButtonClicked ()
		{
			if (exitDialog != null) {
				exitDialog.GetComponent<InformationDailogScript> ().Close ();
			}
			if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE && model.ConnectionType == GeneralFunctionsAndConstants.SERVER) {
				networkManager.Server.SendLeftGameMessage ();
				Debug.Log ("Server lefts ");
			} else if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE && model.ConnectionType == GeneralFunctionsAndConstants.CLIENT) {
				Debug.Log ("Client lefts ");
				networkManager.Client.SendLeftGameMessage ();
			}
			backToMenu ();
		}

		public void OnUnsuccessButtonClicked ()
		{
			if (exitDialog != null) {
				exitDialog.GetComponent<InformationDailogScript> ().Close ();
			}
		}

		public void Allow(){
			AllowConnection();
		}

		public void Deny(){
			DenyConnection ();
		}

		/// <summary>
		/// Result dialog actions: mode 2 closes the dialog and asks about exiting, mode 3 starts
		/// the next party, mode 4 restarts the whole game.
		/// </summary>
		public void OnLeftButtonClicked (int mode)
		{
			switch(mode){
				case 2:
					if(resultDialog != null){
							resultDialog.GetComponent<ResultDialogScript>().Close();
					}
					showExitDialog();
					break;
				case 3:
					if(resultDialog != null) {
						resultDialog.GetComponent<ResultDialogScript>().Close();
					}
					nextParty();
					// Only in Wi-Fi mode does a new party advance the turn here.
					if(model.PlayerType == GeneralFunctionsAndConstants.BY_WIFI) {
							defineMarch ();
						}
					break;
				case 4:
					// Resetting to -1 makes defineMarch pick the first turn from the dealer again
					// instead of toggling.
					march = -1;
					model.restart();
					countDownProcess();
					if(resultDialog!=null) 
						resultDialog.GetComponent<ResultDialogScript>().Close();
					defineMarch ();
					break;
			}
		}

		public void OnClose ()
		{
			showExitDialog ();
		}
			

		/// <summary>
		/// Replaces the discovered-game list wholesale and redraws every server icon.
		/// </summary>
		public void Discovered (List<DiscoveredGame> discovered)
		{
			Debug.Log ("Discovered");
			if(discoveredGames!=null){
				discoveredGames.Clear();
			}else{
				discoveredGames = new List<DiscoveredGame>();
			}
			discoveredGames.AddRange(discovered);
			displayDiscoveredServers ();
		}

		public void ServerHasLeftGame ()
		{
			Debug.Log ("ServerHasLeftGame");
			enemyHasLeftGameDialog ();
		}

		/// <summary>
		/// Client side: the server accepted, so the connection UI and server icons go away,
		/// broadcasting stops, and the server's party type is adopted before the countdown.
		/// </summary>
		public void ServerAllowed(int PartyType){
			Destroy (wifiConnectionMode);
			model.initForClient ();
			model.PartyType = PartyType;
			networkManager.StopBroadcastingClient ();
			foreach(GameObject go in ipObjects){
				Destroy (go);
			}
			countDownProcess ();
		}

		/// <summary>
		/// The server refused, so the client connection is shut down.
		/// </summary>
		public void ServerDenied(){			
			networkManager.Client.StopClient ();
		}

		/// <summary>
		/// Client side: the server's first list is the server's own hand, so it goes to the local
		/// SecondPlayer (top), and the second list goes to the local FirstPlayer (bottom).
		/// </summary>
		public void ServerDistributed (List<string> first, List<string> second)
		{
			Destroy (resultDialog);
			List<Card> distributedBottomCards = new List<Card> ();
			List<Card> distributedTopCard = new List<Card> ();
			foreach (string s in first) {
				foreach (Card c in model.Crupier.Deck) {
					if (c.Id == s) {
						distributedTopCard.Add (c);
						model.SecondPlayer.putCard (c);
					}
				}

			}
			// Dealt cards leave the deck after the scan, not inside it, so Crupier.Deck is not
			// changed while it is being enumerated.
			foreach (Card c in model.SecondPlayer.Cards) {
					model.Crupier.Deck.Remove (c);
				}

			foreach (string s in second) {
					foreach (Card c in model.Crupier.Deck) {
						if (c.Id == s) {
							distributedBottomCards.Add (c);
							model.FirstPlayer.putCard (c);
						}
					}		
				}
			foreach (Card c in model.FirstPlayer.Cards) {
				model.Crupier.Deck.Remove (c);
			}
			// Bottom cards are passed first because distribution takes the local hand as its first
			// argument.
			distribution (distributedBottomCards, distributedTopCard);
		}

		/// <summary>
		/// Client side: same as ClientMarched, and also forces state back to GAMING_TIME.
		/// </summary>
		public void ServerMarched (string CardId, List<string> variant)
		{
			state = GAMING_TIME;
			List<Card> variantCards = new List<Card> ();
			foreach (string id in variant) {
				foreach (Card c in model.BoardCards) {
					if (c.Id == id) {
						variantCards.Add (c);
					}
				}
			}
			Card card = null;
			foreach (Card c in model.SecondPlayer.Cards) {
				if (c.Id == CardId) {
					card = c;
				}
			}
			model.march (GeneralFunctionsAndConstants.ENEMY_MARCH, CardId, variantCards);

			handleSecondPlayerMarch(card, variantCards);
		}



		private void DisplayConnectionRequestDialog(Texture2D texture, string name){
			// The requester's name is stored now so later dialogs and the score line show it.
			model.SecondPlayer.Name = name;
			Object[] prefabs = Resources.LoadAll ("Prefabs");
			foreach(Object p in prefabs){
				if(p.name=="ConnectionRequestDialog"){
					requestDialog = Instantiate(p) as GameObject;
					requestDialog.transform.parent = transform.parent;
					break;
				}
			}
			if (requestDialog != null) {
				ConnectionRequestDialogScript script = requestDialog.GetComponent<ConnectionRequestDialogScript>();
				script.SetName(name);
				script.SetTexture(texture);
				script.Listener = this;
			}
		}

		private void HideConnectionRequestDialog(){
			if (requestDialog != null) {
				Destroy(requestDialog);
			}
		}

		/// <summary>
		/// Server accepts: the connection UI and request dialog go away, the server is told,
		/// broadcasting stops, and the countdown starts.
		/// </summary>
		public void AllowConnection(){
			Destroy (wifiConnectionMode);
			HideConnectionRequestDialog ();
			networkManager.Server.AllowConnection ();
			networkManager.StopBroadcastingServer ();
			countDownProcess ();
		}

		public void DenyConnection(){
			networkManager.Server.DenyConnection();
			HideConnectionRequestDialog ();
		}		
		
		/// <summary>
		/// Rebuilds the icon for each discovered server, destroying the previous icons first.
		/// </summary>
		private void displayDiscoveredServers(){
			Debug.Log ("displayDiscoveredServers: "+discoveredGames.Count);
			int i = 0;
			if (ipObjects != null) {
				foreach (GameObject go in ipObjects) {
					Destroy (go);
				}
			}
			ipObjects = new List<GameObject> ();
			foreach(DiscoveredGame dg in discoveredGames){
				Debug.Log ("go: " + dg.Ip);
				GameObject go = Instantiate(Resources.Load ("CircleImage")) as GameObject;
				CircleImageScript script = go.GetComponent<CircleImageScript> ();
				// Each icon gets a higher sorting order than the one before it, so later icons
				// draw on top.
				go.GetComponent<SpriteRenderer>().sortingOrder = i;
				script.Ip = dg.Ip;
				script.setName (dg.Name);
				script.setTexture (dg.Texture);
				go.transform.localScale = new Vector3 (go.transform.localScale.x * 0.7f, go.transform.localScale.y * 0.7f, go.transform.localScale.z);
				// panelWidth and halfWidth are only written to the log.
				float panelWidth = wifiConnectionMode.GetComponent<RectTransform>().rect.width;
				float halfWidth = go.GetComponent<Renderer>().bounds.size.x/2f;
				Debug.Log (panelWidth+" "+halfWidth);
				float x,y;
				float z = -5f;
				// Integer Random.Range excludes its upper bound, so x and y start in 60..109; each
				// sign flips with 50% chance, then y shifts up 50, leaving y in -59..-10 or
				// 110..159.
				x = UnityEngine.Random.Range (60, 110);
				y = UnityEngine.Random.Range (60, 110);
				if(UnityEngine.Random.Range (0, 100)<50){
					x = x*-1;
				}
				if(UnityEngine.Random.Range (0, 100)<50){
					y = y*-1;
				}
				y = y + 50;
				go.transform.position = new Vector3 (x, y, z);
				script.Listener = this;
				Debug.Log ("x: "+x+"; y: "+y+";");
				ipObjects.Add (go);
				i++;
			}
		}

		/// <summary>
		/// Client clicks a server icon: the chosen name is stored and a connection request is sent
		/// to that ip.
		/// </summary>
		public void clicked (string ip, string name)
		{
			model.SecondPlayer.Name = name;
			networkManager.Client.SendRequestForConnection (ip);
		}

		/// <summary>
		/// Opens the result dialog in the mode chosen by state. At the end of a party or game it
		/// first resets card objects for the next deal, and a client reinitialises its model first.
		/// </summary>
		public void showResultMode(){
			Object[] prefabs = Resources.LoadAll ("Prefabs");
			foreach(Object p in prefabs){
				if(p.name=="ResultDialog"){
					resultDialog = Instantiate(p) as GameObject;
					resultDialog.transform.parent = transform.parent;
					break;
				}
			}
			if (resultDialog != null) {
				ResultDialogScript script = resultDialog.GetComponent<ResultDialogScript> ();
				script.FirstPlayer = model.FirstPlayer;
				script.SecondPlayer = model.SecondPlayer;
				script.FirstPlayerResult = model.FirstPlayerResult;
				script.SecondPlayerResult = model.SecondPlayerResult;
				script.Listener = this;
				switch(state){
					case GAMING_TIME:
						script.Pause ();
						break;
					case END_OF_PARTY:
						if(model.ConnectionType==GeneralFunctionsAndConstants.CLIENT){
							model.initForClient();
					}
						handleEndOfParty ();
						script.EndParty ();
						break;
					case END_OF_GAME:
						if(model.ConnectionType==GeneralFunctionsAndConstants.CLIENT){
							model.initForClient();
					}
						handleEndOfParty ();
						script.EndGame ();
						break;
				}
			}
		}

		/// <summary>
		/// Only the taken cards return to resources; they are closed, halved in scale and parked at
		/// the dealer spot, about (-452, -7.1) with the default sizes.
		/// </summary>
		private void handleEndOfParty(){
			resources.Clear ();
			resources.AddRange (firstAccumulated);
			resources.AddRange (secondAccumulated);
			firstAccumulated.Clear ();
			secondAccumulated.Clear ();
			refFirst.Clear ();
			refSecond.Clear ();
			refBoard.Clear ();
			foreach (GameObject go in resources) {
				go.GetComponent<CardScript> ().close ();
				go.transform.localScale = new Vector3 (0.5f, 0.5f, 0);
				go.transform.position = new Vector3 (getCrupierX(),getCrupierY(), go.transform.position.z);
			}


		}



		/// <summary>
		/// Builds the yes/no exit dialog from localized strings; its answers come back through
		/// OnSuccessButtonClicked and OnUnsuccessButtonClicked.
		/// </summary>
		public void showExitDialog(){
			Object[] prefabs = Resources.LoadAll ("Prefabs");
			foreach(Object p in prefabs){
				if(p.name=="InformationDialog"){
					exitDialog = Instantiate(p) as GameObject;

					InformationDailogScript script = exitDialog.GetComponent<InformationDailogScript> ();

					script.SetHeader (LanguageManager.Instance().getString("information_dialog_header"));
					script.SetCenterText (LanguageManager.Instance().getString("exit_text"));
					script.SetSuccessButtonText (LanguageManager.Instance().getString("yes"));
					script.SetUnsuccessButtonText (LanguageManager.Instance().getString("no"));
					script.Listener = this;

					exitDialog.transform.parent = transform.parent;
				}
			}
		}

		public void closeExitDialog(){
			Destroy (exitDialog);
		}



		/// <summary>
		/// Shows how many card objects remain in resources.
		/// </summary>
		public void CountDeck(){
			if(resources!=null){
				deckCount.text=resources.Count.ToString();
			}		
		}

		private void ShowDeck(bool show){
			deck.SetActive (show);
		}

		/// <summary>
		/// Only the bottom (local) hand takes clicks, so only refFirst is toggled.
		/// </summary>
		private void disableCards(){
			foreach(GameObject card in refFirst){
				CardScript cardScript = card.GetComponent<CardScript>();
				cardScript.disable();
			}
		}

		private void enableCards(){
			foreach(GameObject card in refFirst){
				CardScript cardScript = card.GetComponent<CardScript>();
				cardScript.enable();
			}
		}

		//generate deck of cards
		private void initResources(){
			// Creates one object per card from a prefab named by the card id, face down, disabled,
			// at x = -510 (left of the visible -240 edge) and z = 80 minus its deck index.
			resources.Clear ();
			List<Card> deckCards = GeneralFunctionsAndConstants.generateDeck ();
			foreach (Card deckCard in deckCards) {
					GameObject card = Instantiate (Resources.Load (deckCard.Id)) as GameObject;
					CardScript script = card.GetComponent<CardScript> ();
					script.close ();
					script.Listener = this;
					script.Card = deckCard;
					script.disable ();
					card.transform.position = new Vector3 (-510, 0, 80 - deckCards.IndexOf (deckCard));
					resources.Add (card);
			}
			 
		}

		private void countDownProcess(){

			// Any remaining connection UI is removed before the countdown shows.
			if (wifiConnectionMode != null) {
					Destroy (wifiConnectionMode);
					wifiConnectionMode = null;
			}
			ShowCount ();
			countDownProcessIsBegan = true;
		}

		/// <summary>
		/// Stops the server or client and its broadcasting; runs as a coroutine on the main thread.
		/// </summary>
		IEnumerator disconnection ()
		{
					if (connectionType == GeneralFunctionsAndConstants.SERVER) {
							networkManager.Server.StopServer ();
							networkManager.StopBroadcastingServer ();
					} else {
							networkManager.Client.StopClient ();
							networkManager.StopBroadcastingClient ();
					}
			yield return null;
		}

		/// <summary>
		/// In a network game the network shutdown runs 2000 ms later, through the dispatcher on the
		/// main thread, while the menu scene loads at once.
		/// </summary>
		public void backToMenu(){
			if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE) {
				System.Timers.Timer timer = new System.Timers.Timer ();
				timer.Interval = 2000;
				timer.Elapsed += new ElapsedEventHandler ((object sender, ElapsedEventArgs e) => {
					UnityMainThreadDispatcher.Instance ().Enqueue (disconnection ());
					timer.Stop ();
				});
				timer.Start ();
			}
			SceneManager.LoadScene("Menu");
		}

		//Defines whose march is
		private void defineMarch(){

			// The first call picks who moves first: a server or single game starts with the player
			// who is not the dealer, and a client starts with the opponent. Later calls toggle
			// between PLAYER_MARCH and ENEMY_MARCH. The bottom hand is then enabled or disabled,
			// and in single mode the bot moves at once when it is its turn and it holds cards.
			Debug.Log ("defineMarch");
			if (march == -1 && (model.ConnectionType == GeneralFunctionsAndConstants.SERVER || model.PlayerType == GeneralFunctionsAndConstants.SINGLE)) {
					march = model.Crupier.PlayerId == (model.FirstPlayer.PlayerId) ? GeneralFunctionsAndConstants.PLAYER_MARCH : GeneralFunctionsAndConstants.ENEMY_MARCH;
			} else if (march == -1 && model.ConnectionType == GeneralFunctionsAndConstants.CLIENT) {
				march = GeneralFunctionsAndConstants.ENEMY_MARCH;
			} else if (march == GeneralFunctionsAndConstants.ENEMY_MARCH) {
				march = GeneralFunctionsAndConstants.PLAYER_MARCH;
			} else if (march == GeneralFunctionsAndConstants.PLAYER_MARCH) {
				march = GeneralFunctionsAndConstants.ENEMY_MARCH;
			}

			if (!distributionProcess) {
				if (march == GeneralFunctionsAndConstants.PLAYER_MARCH) {
					enableCards ();
				} else {
					disableCards ();
				}
			} 
		
			// During dealing the bot waits; afterDistributionFunction makes its move once the
			// animation ends.
			if (model.PlayerType==GeneralFunctionsAndConstants.SINGLE && (model.SecondPlayer.Cards.Count != 0) && march == GeneralFunctionsAndConstants.ENEMY_MARCH && !distributionProcess) {
					variant = null;

					Card card = GeneralFunctionsAndConstants.doBotMarch (model.BotType,model.BoardCards, model.PartyType, model.SecondPlayerResult, model.FirstPlayerResult,
							model.SecondPlayer.Accumulated, model.FirstPlayer.Accumulated,
							                   model.SecondPlayer.Cards, model.FirstPlayer.Cards, false, model.Analyser, ref variant);
					model.march (march, card.Id, variant);
					handleSecondPlayerMarch(card, variant);
			}
			
		}

      

        private void startGame(){
			// The party label is the number of finished parties plus one; only single games and
			// servers start the model, and a client waits for ServerDistributed.
			state = GAMING_TIME;
			RoundNumberOnBoard.text=((model.FirstPlayerResult.PartyList.Count)+1).ToString();
			if(playerType==GeneralFunctionsAndConstants.SINGLE||(playerType==GeneralFunctionsAndConstants.BY_WIFI&&connectionType==GeneralFunctionsAndConstants.SERVER)){
					model.start();
			}	
		}

		/// <summary>
		/// Dealer callback after dealing: a server first sends both id lists to the client, then
		/// both sides animate the local deal.
		/// </summary>
		public void onDistributed(List<Card> firstPlayerCards, List<Card> secondPlayerCards)
		{
			if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE && model.ConnectionType == GeneralFunctionsAndConstants.SERVER) {
				List<string> cardsForFirst = new List<string> ();
				foreach (Card c in firstPlayerCards) {
					cardsForFirst.Add (c.Id);
				}
				List<string> cardsForSecond = new List<string> ();
				foreach (Card c in secondPlayerCards) {
					cardsForSecond.Add (c.Id);
				}				
	

				networkManager.Server.Distribute (cardsForFirst, cardsForSecond);
			}
			distribution (firstPlayerCards, secondPlayerCards);
		}

		/// <summary>
		/// End of the last hand: leftover board cards fly to whoever captured last, and the result
		/// dialog opens 1500 ms later, after the 0.5 s delay plus 0.5 s flight.
		/// </summary>
		public void onFinish() {
			if(lastTook==FIRST){
				foreach (GameObject c in refBoard) {
					firstAccumulated.Add (c);
					iTween.MoveTo (c, 
				               iTween.Hash ("x", getBottomOutX (), 
				             "y", getBottomOutY (), 
				             "delay", 0.5,
				             "time", 0.5, 
				             "easetype", iTween.EaseType.easeInOutExpo));
				}
			}else if(lastTook==SECOND){
				foreach (GameObject c in refBoard) {
					secondAccumulated.Add (c);
					iTween.MoveTo (c, 
				               iTween.Hash ("x", getTopOutX (), 
				             "y", getTopOutY (), 
				             "delay", 0.5,
				             "time", 0.5, 
				             "easetype", iTween.EaseType.easeInOutExpo));
				}
			}
			refBoard.Clear ();
			System.Timers.Timer timer = new System.Timers.Timer ();
			timer.Interval = 1500;
			timer.Elapsed += new ElapsedEventHandler ((object obj, ElapsedEventArgs args) => {
				UnityMainThreadDispatcher.Instance ().Enqueue (ShowResultHandle ());
				timer.Stop ();
			});
			timer.Start ();
			lastTook = NONE;
		}

		/// <summary>
		/// With a winning score of 21 for a big party and 11 otherwise, a score of 11:7 in a small
		/// party ends the game, and 10:7 only ends the party.
		/// </summary>
		public IEnumerator ShowResultHandle(){
			int WinPoint = (model.PartyType == GeneralFunctionsAndConstants.BIG_PARTY ? 21 : 11);
			if(model.FirstPlayerResult.getCurrentPoint() >= WinPoint || model.SecondPlayerResult.getCurrentPoint() >= WinPoint ){
				state = END_OF_GAME;
			}else{
				state = END_OF_PARTY;
			}
			showResultMode();
			yield return null;
		}

		private void nextParty(){
			// A client skips the countdown and waits for the server to deal.
			if(playerType==GeneralFunctionsAndConstants.SINGLE||connectionType==GeneralFunctionsAndConstants.SERVER){
				countDownProcess ();
			}
			int WinPoint = (model.PartyType == GeneralFunctionsAndConstants.BIG_PARTY ? 21 : 11);
			// For example, in a big party at 20:20 both players are one point from 21, so forClubs
			// becomes true.
			forClubs = (model.FirstPlayerResult.getCurrentPoint()+1 == WinPoint && model.SecondPlayerResult.getCurrentPoint()+1 == WinPoint);
			RoundNumberOnBoard.text=((model.FirstPlayerResult.PartyList.Count)+1).ToString();
			state=GAMING_TIME;

		}

		/// <summary>
		/// Moves dealt card objects from resources into refFirst and refSecond and animates the
		/// deal. The dealer's opponent receives cards first: each card flies to a staging point 0.2
		/// s after the previous one, and then all cards fan out together. With 6 cards each the
		/// first hand lands at 0 to 1.0 s, the second at 1.2 to 2.2 s, and all fan out at 12 × 0.25
		/// = 3 s.
		/// </summary>
		private void distribution(List<Card> myCards, List<Card> enemyCards){

            distributionProcess = true;

			if(model.Crupier.PlayerId==model.FirstPlayer.PlayerId){
				foreach(Card c in enemyCards){
					foreach(GameObject card in resources){
						if(c.Id==card.GetComponent<CardScript>().Card.Id){
							refSecond.Add(card);								
						}
					}
				}
				topCardsPositions = calculatePositions(false, refSecond.Count);
				foreach(GameObject card in refSecond){
					// Lower list index gives higher z, keeping the depth order of the hand
					// consistent.
					card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, 80 - refSecond.IndexOf(card));
					card.GetComponent<CardScript> ().disable ();
					resources.Remove(card);
				}
				disableCards();
				foreach(Card c in myCards){
					foreach(GameObject card in resources){
						if(c.Id==card.GetComponent<CardScript>().Card.Id){
							refFirst.Add(card);
						}
					}
				}
				bottomCardsPositions = calculatePositions(true, refFirst.Count);
				foreach(GameObject card in refFirst){
					card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, 80 - refFirst.IndexOf(card));
					// The local hand is turned face up but stays disabled until it is the player's
					// turn.
					card.GetComponent<CardScript>().open();
					card.GetComponent<CardScript> ().disable ();
					resources.Remove(card);
				}

				for(int i=0; i<refSecond.Count; i++)		
				{
					iTween.MoveTo(refSecond[i], iTween.Hash("x", getTopInitX(), 
					                                          "y", getTopInitY(),
					                                          "delay", i * 0.2, 
					                                          "time", 0.5, 
					                                          "easetype", iTween.EaseType.easeInOutExpo));

					iTween.MoveTo(refSecond[i], iTween.Hash("x", topCardsPositions[i].X, 
					                                "y", topCardsPositions[i].Y,
					                                "delay", (refSecond.Count + refFirst.Count) * 0.25f, 
					                                "time", 0.5, 
					                                "easetype", iTween.EaseType.easeInOutExpo));
				}

				for(int i=0; i<refFirst.Count; i++)		
				{
					iTween.MoveTo(refFirst[i], iTween.Hash("x", getBottomInitX(), 
					                                       "y", getBottomInitY(),
					                                       "delay", (refSecond.Count + i) * 0.2f,
					                                       "time", 0.5, 
					                                       "easetype", iTween.EaseType.easeInOutExpo));
					
					iTween.MoveTo(refFirst[i], iTween.Hash("x", bottomCardsPositions[i].X, 
					                                       "y", bottomCardsPositions[i].Y,
					                                       "delay", (refSecond.Count + refFirst.Count) * 0.25f, 
					                                       "time", 0.5, 
					                                       "easetype", iTween.EaseType.easeInOutExpo));
				}



			}else{
				foreach(Card c in myCards){
					foreach(GameObject card in resources){
						if(c.Id==card.GetComponent<CardScript>().Card.Id){
							refFirst.Add(card);
						}
					}
				}
				bottomCardsPositions = calculatePositions(true, refFirst.Count);
				foreach(GameObject card in refFirst){
					card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, 80 - refFirst.IndexOf(card));
					card.GetComponent<CardScript>().open();
					card.GetComponent<CardScript> ().disable ();
					resources.Remove(card);
				}
				foreach(Card c in enemyCards){
					foreach(GameObject card in resources){
						if(c.Id==card.GetComponent<CardScript>().Card.Id){
							refSecond.Add(card);								
						}
					}
				}

				topCardsPositions = calculatePositions(false, refSecond.Count);
				foreach(GameObject card in refSecond){
					card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, 80 - refSecond.IndexOf(card));
					card.GetComponent<CardScript> ().disable ();
					resources.Remove(card);
				}
				disableCards();

				for(int i=0; i<refFirst.Count; i++)		
				{
					iTween.MoveTo(refFirst[i], iTween.Hash("x", getBottomInitX(), 
					                                       "y", getBottomInitY(),
					                                       "delay", i * 0.2, 
					                                       "time", 0.5, 
					                                       "easetype", iTween.EaseType.easeInOutExpo));
					
					iTween.MoveTo(refFirst[i], iTween.Hash("x", bottomCardsPositions[i].X, 
					                                       "y", bottomCardsPositions[i].Y,
					                                       "delay", (refSecond.Count + refFirst.Count) * 0.25f, 
					                                       "time", 0.5, 
					                                       "easetype", iTween.EaseType.easeInOutExpo));
				}
				
				for(int i=0; i<refSecond.Count; i++)		
				{
					iTween.MoveTo(refSecond[i], iTween.Hash("x", getTopInitX(), 
					                                        "y", getTopInitY(),
					                                        "delay", (refFirst.Count + i) * 0.2f, 
					                                        "time", 0.5, 
					                                        "easetype", iTween.EaseType.easeInOutExpo));
					
					iTween.MoveTo(refSecond[i], iTween.Hash("x", topCardsPositions[i].X, 
					                                        "y", topCardsPositions[i].Y,
					                                        "delay", (refSecond.Count + refFirst.Count) * 0.25f, 
					                                        "time", 0.5, 
					                                        "easetype", iTween.EaseType.easeInOutExpo));
				}
			}			

            RoundNumberOnBoard.text = (model.FirstPlayerResult.PartyList.Count + 1).ToString();

			CountDeck ();
			ShowCount ();
            // For 6 local cards this is 3750 ms, after the 3 s fan-out and its 0.5 s flight.
            int delay = refFirst.Count * 500 + 750;

            System.Timers.Timer timer = new System.Timers.Timer ();
			timer.Interval = delay;
			timer.Elapsed += new ElapsedEventHandler ((object sender, ElapsedEventArgs e) => {
				// The timer fires on a worker thread, so the follow-up runs as a coroutine on the
				// main thread.
				UnityMainThreadDispatcher.Instance ().Enqueue (afterDistributionFunction ());
				timer.Stop ();
			});
			timer.Start ();
		}

		private void ShowCount(){
			Player1.text = model.FirstPlayer.Name;
			Player2.text = model.SecondPlayer.Name;
			count.text=model.FirstPlayerResult.getCurrentPoint()+" : "+model.SecondPlayerResult.getCurrentPoint();
		}

		/// <summary>
		/// Runs after the deal animation: the bot moves if it is its turn, the player's cards open
		/// if it is theirs, and the dealing flag is cleared last.
		/// </summary>
		public IEnumerator afterDistributionFunction(){
			if(march==GeneralFunctionsAndConstants.ENEMY_MARCH && model.PlayerType==GeneralFunctionsAndConstants.SINGLE){
				variant = null;

				Card card = GeneralFunctionsAndConstants.doBotMarch (model.BotType, model.BoardCards, model.PartyType, model.SecondPlayerResult, model.FirstPlayerResult,
				                                 model.SecondPlayer.Accumulated, model.FirstPlayer.Accumulated,
				                                 model.SecondPlayer.Cards, model.FirstPlayer.Cards, false, model.Analyser, ref variant);
				model.march (march, card.Id, variant);
				handleSecondPlayerMarch(card, variant);
			}
			Debug.Log ("in afterDistributionFunction " + march);

			if (march == GeneralFunctionsAndConstants.PLAYER_MARCH) {
					enableCards ();
			}

			distributionProcess = false;
			yield return null;
		}

		void Update()
		{			
			// Shows 3, 2, 1 as timeLeft crosses each whole second, then resets to 3 and starts the
			// game once it goes below 0.
			if (countDownProcessIsBegan)
			{
				timeLeft -= Time.deltaTime;
				
				if ((timeLeft < 3) && (timeLeft > 2))
				{
					label.text = "3";
				}
				else if ((timeLeft < 2) && 
				         (timeLeft > 1))
				{
					label.text = "2";
				}
				else if ((timeLeft < 1) && 
				         (timeLeft > 0))
				{
					label.text = "1";
				}
				else if(timeLeft < 0)
				{
					countDownProcessIsBegan = false;
					timeLeft = 3;
					label.text = string.Empty;
					startGame();
				}
			}
		}

		/// <summary>
		/// Off-screen exit point for the local taken pile: x = -240 + 480 + 192 + 100 = 532, y =
		/// -270 - 274.3 - 100 ≈ -644.3.
		/// </summary>
		private float getBottomOutX(){
			return getBeginX() + CAM_WIDTH + cardWidth + 100;
		}
		
		private float getBottomOutY(){
			return getBeginY() - cardHeight - 100;
		}
		
		private float getTopOutX(){
			return getBeginX() + CAM_WIDTH + cardWidth + 100;
		}
		
		/// <summary>
		/// The opponent's pile exits above the top edge at y = -270 + 800 + 100 = 630.
		/// </summary>
		private float getTopOutY(){
			return getBeginY() + CAM_HEIGHT + 100;
		}

		/// <summary>
		/// Degree-based helpers for the hand arc in calculatePositions.
		/// </summary>
		private float sinDeg(float angle){
			return Mathf.Sin (angle / 180 * Mathf.PI);
		}


		
		private float cosDeg(float angle){
			return Mathf.Cos (angle / 180 * Mathf.PI);
		}

		private float getCrupierX(){
			return getBeginX () - 20 - cardWidth;
		}
		
		private float getCrupierY(){
			return 400 + getBeginY () - cardHeight/2;
		}
		
		/// <summary>
		/// Staging point for dealt bottom cards: x = 0, y = -270 + 130 - 137.1 ≈ -277.1, the centre
		/// card's spot in a fanned bottom hand.
		/// </summary>
		private float getBottomInitX(){
			return 0;
		}
		
		private float getBottomInitY(){
			return getBeginY() + initHeight - cardHeight/2;
		}
		
		private float getTopInitX(){
			return 0;
		}
		
		/// <summary>
		/// The top staging point mirrors the bottom one: -270 + 800 - 130 - 130 + 137.1 ≈ 407.1.
		/// </summary>
		private float getTopInitY(){
			return getBeginY() + CAM_HEIGHT - PANEL_HEIGHT - initHeight + cardHeight/2;
		}
		
		private float getBeginX(){
			return -CAM_WIDTH/2;
		}
		
		private float getBeginY(){
			return -CAM_HEIGHT/2 + PANEL_HEIGHT;
		}

		/// <summary>
		/// Lays out board cards in rows of 5, 52 units apart starting at x = -130, and shrinks them
		/// to 0.3 scale. For 7 cards: max = 310, min = -230, rows = floor(1 + 7/5) = 2, step = 540
		/// / 3 = 180. Cards 0 to 4 go to y = 130 and cards 5 to 6 to y = -50.
		/// </summary>
		private void repositionBoardCards(){
			boardCardsPositions = new List<PositionData>();
			float horMargin = 110;
			float numInRow = 5;
			float horSpace = (CAM_WIDTH-2*horMargin)/numInRow;
			// refBoard.Count is divided by a float here, so 7 / 5 is 1.4, not 1, and the floor
			// rounds the row count.
			float numOfRows = Mathf.Floor((refBoard.Count%numInRow == 0 ? refBoard.Count/numInRow: 1 + refBoard.Count/numInRow));
			float max = (getBeginY()-90) +CAM_HEIGHT - initHeight;
			float min = (getBeginY()-90) + initHeight;
			float step = (max-min)/(numOfRows+1);
			for(int i=0; i<refBoard.Count; i++){
				if(i == 0){
					PositionData position = new PositionData();
					position.X = getBeginX() + horMargin;
					position.Y = max - step;					
					position.Angle = 0;
					boardCardsPositions.Add(position);
				}else{
					PositionData position = new PositionData();
					position.X = getBeginX() + horMargin + i%numInRow*horSpace;
					// For i from 1 to 4 this is floor(1.2 .. 1.8) = 1, and for i = 5 it is
					// floor(2) = 2, so a row changes every 5 cards.
					position.Y = max - Mathf.Floor((i/numInRow==0 ? i/numInRow: 1 + i/numInRow))*step;					
					position.Angle = 0;
					boardCardsPositions.Add(position);
					
				}
			}
			foreach(GameObject card in refBoard){
				// Board cards get z = 90 minus their index, so later cards sit in front.
				card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, 90 - refBoard.IndexOf(card));
			}
			for(int i=0; i<refBoard.Count; i++)		
			{
				iTween.MoveTo(refBoard[i], iTween.Hash("x", boardCardsPositions[i].X, 
				                                       "y", boardCardsPositions[i].Y,
				                                       "time", 0.3, 
				                                       "easetype", iTween.EaseType.easeInOutExpo));
				iTween.ScaleTo(refBoard[i], iTween.Hash("x", 0.3f,
				                                        "y", 0.3f,
				                                        "time", 0.3f));
			}
		}
		
		/// <summary>
		/// Finishes an opponent move: it runs as the oncomplete callback named in
		/// handleSecondPlayerMarch, or from a timer. It tidies the top hand and the board, checks
		/// for the end of a hand, and passes the turn on while cards remain or in Wi-Fi mode.
		/// </summary>
		public IEnumerator Handle()
		{
			reposition(false);
			repositionBoardCards ();	
			endCheck();
			if (refFirst.Count != 0 || refSecond.Count != 0 || model.PlayerType==GeneralFunctionsAndConstants.BY_WIFI) {
				defineMarch ();
			}
			yield return null;
		}
			
		/// <summary>
		/// Plays the local card: it records the move in the model, animates a capture or a drop,
		/// sends the move to the peer in network mode, then checks the end of the hand and passes
		/// the turn.
		/// </summary>
		public void marched (Card Card)
		{							
// Removes selected card from  screen and adds into  accumulated cards
			if (!selectionProcess) {
				model.Analyser.analyse ();
				variant = model.Analyser.getVariantForValue (Card.Value);
			}
			// An empty capture becomes null so the model and the branch below treat the move as a
			// plain drop onto the board.
			if(variant.Count==0){
				variant=null;				
			}
			model.march (GeneralFunctionsAndConstants.PLAYER_MARCH, Card.Id, variant);
			GameObject tmpCard = null;
			for (int i = 0; i < refFirst.Count; i++) {
				if (refFirst [i].GetComponent<CardScript> ().Card.Id == Card.Id) {
					tmpCard = refFirst [i];
					break;
				}
			}
			// The played card's z = 90 minus the board size puts it in front of the cards already
			// on the board.
			tmpCard.transform.position = new Vector3 (tmpCard.transform.position.x, tmpCard.transform.position.y, 90 - refBoard.Count);
			tmpCard.GetComponent<CardScript> ().disable ();
			// Capture: the played card and each captured board card fly to the local taken pile,
			// and lastTook records the local player.
			if (variant != null && variant.Count != 0) {
					refFirst.Remove (tmpCard);
					firstAccumulated.Add (tmpCard);
					iTween.MoveTo (tmpCard, 
				               iTween.Hash ("x", getBottomOutX (),
					             "y", getBottomOutY (), 
					             "time", 0.5, 
					             "easetype", iTween.EaseType.easeInOutExpo));
					List<GameObject> listrefBoard = new List<UnityEngine.GameObject> ();
					foreach (Card c in variant) {
						foreach (GameObject card in refBoard) {
							if (c.Id == card.GetComponent<CardScript> ().Card.Id) {
								iTween.MoveTo (card, 
								           iTween.Hash ("x", getBottomOutX (), 
								             "y", getBottomOutY (), 
								             "time", 0.5, 
								             "easetype", iTween.EaseType.easeInOutExpo));
								listrefBoard.Add (card);
								firstAccumulated.Add (card);
							}
						}
					}
					foreach (GameObject c in listrefBoard) {
						refBoard.Remove (c);
					}
					reposition (true);
					lastTook = FIRST;
			} else {
					refBoard.Add (tmpCard);
					refFirst.Remove (tmpCard);
					reposition (true);
			}
				
			// The board is always relaid out, closing gaps left by captured cards or fitting in
			// the new one.
			repositionBoardCards ();
				//Wifi mode
			if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE && connectionType == GeneralFunctionsAndConstants.CLIENT){
					// The peer is told only after the local move is applied, and it replays the
					// move through ServerMarched or ClientMarched.
					networkManager.Client.March (Card.Id, variant);
			} else if (model.PlayerType != GeneralFunctionsAndConstants.SINGLE && connectionType == GeneralFunctionsAndConstants.SERVER){
					networkManager.Server.March (Card.Id, variant);				
			}
			endCheck();
			if (refFirst.Count != 0 || refSecond.Count != 0 || model.PlayerType==GeneralFunctionsAndConstants.BY_WIFI) {
				defineMarch ();
			}
			// Cards stay disabled after the move even if defineMarch touched them, until the next
			// turn enables them.
			disableCards();
			selectionProcess = false;
			selected = null;
			variant = null;
		}


		/// <summary>
		/// Animates an opponent move that the model already holds: the card is found in refSecond
		/// by id and turned face up. A capture flies to the top pile after a 1.5 s pause and calls
		/// Handle when it lands; a drop goes onto the board and Handle runs 1500 ms later.
		/// </summary>
		private void handleSecondPlayerMarch(Card card, List<Card> variant){
			Debug.Log ("handleSecondPlayerMarch");
			GameObject tmpCard = null;
			int idInRef = -1;
			for (int i = 0; i < refSecond.Count; i++) {
				if (refSecond [i].GetComponent<CardScript> ().Card.Id == card.Id) {
					idInRef = i;
					tmpCard = refSecond [i];
					break;
				}
			}
			// z = 8 minus the board size here, where the local player's move uses 90.
			tmpCard.transform.position = new Vector3 (tmpCard.transform.position.x, tmpCard.transform.position.y, 8 - refBoard.Count);
			tmpCard.GetComponent<CardScript> ().disable ();
			tmpCard.GetComponent<CardScript> ().open ();
			if (variant != null && variant.Count != 0) {
					refSecond.RemoveAt (idInRef);
					secondAccumulated.Add (tmpCard);
					iTween.MoveTo (tmpCard,
				               iTween.Hash ("x", getTopOutX (), 
					             "y", getTopOutY (), 
					             "delay", 1.5,
					             "time", 0.5, 
					             "oncomplete", "Handle",
					             "oncompletetarget", gameObject, 
					             "easetype", iTween.EaseType.easeInOutExpo));
					List<UnityEngine.GameObject> listrefBoard = new List<UnityEngine.GameObject> ();
					foreach (Card c in variant) {
						foreach (GameObject go in refBoard) {
							if (c.Id == go.GetComponent<CardScript> ().Card.Id) {
								iTween.MoveTo (go, 
								               iTween.Hash ("x", getTopOutX (), 
								             "y", getTopOutY (), 
								             "time", 0.5,
								             "delay", 1.5,
								             "easetype", iTween.EaseType.easeInOutExpo));
								listrefBoard.Add (go);
								secondAccumulated.Add (go);
							}
						}
					}				
					foreach (GameObject c in listrefBoard) {
						refBoard.Remove (c);
					}
					lastTook = SECOND;
			} else {
					refSecond.RemoveAt (idInRef);
					refBoard.Add (tmpCard);
					System.Timers.Timer timer = new System.Timers.Timer ();
					timer.Interval = 1500;
					timer.Elapsed += new ElapsedEventHandler ((object obj, ElapsedEventArgs args) => {
						UnityMainThreadDispatcher.Instance ().Enqueue (Handle ());
						timer.Stop ();
					});
					timer.Start ();
			}
			// Clears any half-made local selection so it cannot carry over to the next turn.
			selectionProcess = false; 
			selected = null;
			variant = null;
		}

		/// <summary>
		/// Acts only when both hands are empty: an empty deck ends the party, otherwise the dealer
		/// deals again. In Wi-Fi mode only the server deals, and the client waits for
		/// ServerDistributed.
		/// </summary>
		private void endCheck(){
			if (model.FirstPlayer.Cards.Count == 0 && model.SecondPlayer.Cards.Count == 0) {
				if (model.PlayerType == GeneralFunctionsAndConstants.SINGLE) {
					if (model.Crupier.Deck.Count == 0) {
						model.requestForResult ();
						onFinish ();
					} else {
						model.requestForDistribution ();
					}
				} else if (model.PlayerType == GeneralFunctionsAndConstants.BY_WIFI) {
					if (model.Crupier.Deck.Count == 0) {
						model.requestForResult ();
						onFinish ();
					} else {
						if (model.ConnectionType == GeneralFunctionsAndConstants.SERVER) {
							model.requestForDistribution ();
						}
					}
				}
			}
		}

		//Only available for human players
		public void select(Card Card){

// Highlight selected card and show variants for the selected card
			bottomCardsPositions = calculatePositions (true, refFirst.Count);
			// Snaps the bottom hand back to its fan, marks the clicked card, and highlights the
			// board cards the analyser would capture with it. The analyser runs once per
			// selection, and later clicks only ask it for a new variant.
			foreach (GameObject c in refFirst) {
				CardScript script = c.GetComponent<CardScript> ();
				c.transform.position = new Vector3(bottomCardsPositions[refFirst.IndexOf(c)].X, bottomCardsPositions[refFirst.IndexOf(c)].Y, c.transform.position.z);
				if (selected != null && selected.GetComponent<CardScript> ().Card.Id != Card.Id) {
					script.unselect ();
				}
			}
			foreach (GameObject c in refFirst) {
				CardScript script = c.GetComponent<CardScript> ();
				if (script.Card.Id == Card.Id) {
					script.select ();
					selected = c;
					break;
				}
			}
			if (!selectionProcess) {
				model.Analyser.analyse ();
				selectionProcess = true;
			}
			variant = model.Analyser.getVariantForValue (Card.Value);

			foreach (GameObject c in refBoard) {
				bool found = false;
				foreach (Card card in variant) {
					if (card.Id == c.GetComponent<CardScript> ().Card.Id) {
						found = true;
					}
				}
				if (found) {
					c.GetComponent<CardScript> ().selectOnBoard ();
				} else {
					c.GetComponent<CardScript> ().unselectOnBoard ();
				}
			}
		}

		//Events
		public void reposition(){
			// Parameterless entry point that lays out the bottom hand.
			reposition(true);
		}

		/// <summary>
		/// Gives each hand card z = 80 minus its index, then animates every card to its fan
		/// position over 0.3 s.
		/// </summary>
		private void reposition(bool isBottomCards){
			if (isBottomCards) {
				foreach (GameObject c in refFirst) {
					c.transform.position = new Vector3 (c.transform.position.x, c.transform.position.y, 80 - refFirst.IndexOf (c));
				}
				bottomCardsPositions = calculatePositions (true, refFirst.Count);
				for(int i=0; i<refFirst.Count; i++)		
				{
					iTween.MoveTo(refFirst[i], iTween.Hash("x", bottomCardsPositions[i].X, 
					                                       "y", bottomCardsPositions[i].Y,
					                                       "time", 0.3, 
					                                       "easetype", iTween.EaseType.easeInOutExpo));
				}
			} else {
				foreach (GameObject c in refSecond) {
					c.transform.position = new Vector3 (c.transform.position.x, c.transform.position.y, 80 - refSecond.IndexOf (c));
				}
				topCardsPositions = calculatePositions (false, refSecond.Count);
				for(int i=0; i<refSecond.Count; i++)		
				{
					iTween.MoveTo(refSecond[i], iTween.Hash("x", topCardsPositions[i].X, 
					                                        "y", topCardsPositions[i].Y,
					                                        "time", 0.3, 
					                                        "easetype", iTween.EaseType.easeInOutExpo));
				}
			}
		}

		/// <summary>
		/// Spreads size cards along an 18° arc whose chord is 480 - 2×130 = 220 wide, giving a
		/// radius of 220 / (2·sin 9°) ≈ 703.2. For the bottom hand the centre sits at (0, -843.2),
		/// so the middle card lands at y ≈ -277.1 and the outer cards at x = ±110, y ≈ -285.8. The
		/// top hand mirrors this with its centre at y ≈ 973.2.
		/// </summary>
		private List<PositionData> calculatePositions(bool isBottomCards, int size)
		{	
			List<PositionData> data = new List<PositionData> ();

			float spanAngle = 18;
			if (isBottomCards) {
				float angleStep = spanAngle / (size - 1);
				float cardsRadius;
				float centerX, centerY;
				
				float width = CAM_WIDTH - 2 * sideMargin;
				float sum = 2 * sinDeg(spanAngle / 2);
				
				cardsRadius = width / sum;
				centerX = getBeginX () + CAM_WIDTH / 2;
				centerY = getBeginY () + initHeight - cardsRadius;
				
				// A single card is placed at the centre directly, because the angle step 18 /
				// (size - 1) has no meaning for one card.
				if (size == 1) {
						PositionData position = new PositionData ();
						position.Angle = 0;
						position.X = centerX;
						position.Y = centerY + cardsRadius - cardHeight / 2;					
						data.Add (position);
				} else {
						for (int i = 0; i < size; i++) {
								PositionData position = new PositionData ();
								position.Angle = 0;
								position.X = centerX + cardsRadius * sinDeg (i * angleStep - spanAngle / 2);
								position.Y = centerY + cardsRadius * cosDeg (i * angleStep - spanAngle / 2) - cardHeight / 2;					
								data.Add (position);
						}
				}
			} else {
				float angleStep = spanAngle / (size - 1);
				float cardsRadius;
				float centerX, centerY;
				
				float width = CAM_WIDTH - 2 * sideMargin;
				float sum = 2 * sinDeg(spanAngle / 2);
				
				cardsRadius = width / sum;
				centerX = getBeginX () + CAM_WIDTH / 2;
				centerY = getBeginY () + CAM_HEIGHT - PANEL_HEIGHT - initHeight + cardsRadius;
				
				if (size == 1) {
						PositionData position = new PositionData ();
						position.Angle = 0;
						position.X = centerX;
						position.Y = centerY - cardsRadius + cardHeight / 2;					
						data.Add (position);
				} else {
						for (int i = 0; i < size; i++) {
								PositionData position = new PositionData ();
								position.Angle = 0;
								position.X = centerX + cardsRadius * sinDeg (i * angleStep - spanAngle / 2);
								position.Y = centerY - cardsRadius * cosDeg (i * angleStep - spanAngle / 2) + cardHeight / 2;					
								data.Add (position);
						}
				}
			}
			return data;
		}

		/// <summary>
		/// Rescales the object so its renderer bounds match newSize: bounds 2 wide at scale 1 with
		/// a wanted width of 1 gives scale 0.5.
		/// </summary>
		private void setSizeToGameObject (GameObject go, Vector3 newSize)
		{
				float x = go.GetComponent<Renderer> ().bounds.size.x;
				float y = go.GetComponent<Renderer> ().bounds.size.y;
				float z = go.GetComponent<Renderer> ().bounds.size.z;
				
				Vector3 changeOfScale = go.transform.localScale;
				changeOfScale.x = newSize.x * changeOfScale.x / x;
				changeOfScale.y = newSize.y * changeOfScale.y / y;
				changeOfScale.z = newSize.z * changeOfScale.z / z;
				go.transform.localScale = changeOfScale;
	}


	}
}
