/*
 * Builds every scene and prefab from code, with no saved assets. Register first makes the two
 * shared blank sprites. It then gives Resources one factory per card and per dialog prefab, and
 * gives SceneManager one builder per scene name; this file never calls those factories or builders
 * itself. They read the static sprites when they run, so Register must come before any of them.
 * Each builder creates plain GameObjects through AddObject, AddText and AddButton, attaches the
 * game's MonoBehaviours and fills their public fields, so those scripts start with their
 * references already set; menu and game buttons get their listeners here, dialog buttons do not.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using PirraGameModel;
using PirraGameController;

/// <summary>
/// The scenes and assets of the game, built in code: the engine host calls Register() and
/// then loads "Loading". The art is blank placeholder sprites.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A blank 100x100 default avatar, set first in Register. The menu's Avatar object, the
    /// CircleImage prefab and the Wifi client panel all show it.
    /// </summary>
    private static Sprite noAvatar;
    /// <summary>
    /// The card back, made by RegisterCards. BuildCard reads it each time it runs, so a card built
    /// before RegisterCards would get null.
    /// </summary>
    private static Sprite backSprite;

    public static void Register()
    {
        noAvatar = MakeSprite(new Texture2D(100, 100), "no-avatar");
        Resources.Add("menu/no-avatar", noAvatar);

        // Cards come first because RegisterCards sets backSprite, which the Game scene's deck
        // cards need. The prefab factories use only noAvatar, which is set just above.
        RegisterCards();
        RegisterPrefabs();

        SceneManager.AddScene("Loading", () =>
        {
            AddObject("LoadingPage", null).AddComponent<LoadingPageScript>();
        });
        SceneManager.AddScene("Menu", BuildMenu);
        SceneManager.AddScene("Game", BuildGame);
        SceneManager.AddScene("LearningEnglish", () =>
        {
            AddObject("LearningEnglish", null);
        });
        SceneManager.AddScene("LearningRussian", () =>
        {
            AddObject("LearningRussian", null);
        });
    }

    private static void BuildMenu()
    {
        // Each build makes one Canvas. The panel holds the buttons and is also given to the
        // controller as menuPanel.
        Transform canvas = AddCanvas();
        GameObject panel = AddObject("MenuPanel", canvas);

        // Dialogs go to MenuController's parent, the Canvas.
        MenuController menu = AddObject("MenuController", canvas).AddComponent<MenuController>();
        menu.menuPanel = panel;

        // Every menu button's label starts empty. Play, Wifi, Learning, Exit, Language and
        // PartyType call the controller's methods when clicked.
        AddButton("Play", panel.transform, "", menu.ShowSingleGameDialog);
        AddButton("Online", panel.transform, "", null);
        AddButton("Wifi", panel.transform, "", menu.ShowViaWifiDialog);
        AddButton("Learning", panel.transform, "", menu.ShowLearScene);
        AddButton("Exit", panel.transform, "", menu.ShowExitDialog);
        AddButton("Language", panel.transform, "", menu.SwitchLanguage);
        AddButton("PartyType", panel.transform, "", menu.SwitchPartyType);

        GameObject avatar = AddObject("Avatar", canvas);
        avatar.AddComponent<SpriteRenderer>().sprite = noAvatar;
        // The user name Text is a child of the avatar object and reaches GoogleAuthCircleImage
        // through its text field.
        avatar.AddComponent<GoogleAuthCircleImage>().text = AddText("UserName", avatar.transform, "");
    }

    private static void BuildGame()
    {
        AddObject("Main Camera", null).AddComponent<Camera>();
        AddObject("UnityMainThreadDispatcher", null).AddComponent<UnityMainThreadDispatcher>();
        Transform canvas = AddCanvas();

        // The network manager starts before GameScript, which uses it in its Start.
        GameObject network = AddObject("NetworkManager", null);
        PNetworkManager manager = network.AddComponent<PNetworkManager>();
        // Client, Server and discovery are added to the manager's own object and set on its fields
        // here.
        manager.client = network.AddComponent<Client>();
        manager.server = network.AddComponent<Server>();
        manager.discovery = network.AddComponent<PNetworkDiscovery>();

        GameObject deck = AddObject("Deck", null);
        deck.transform.position = new Vector3(-452, -7, 90);
        // Builds two cards, "below" then "above", each with a null front, so their CardScript has
        // a back but no front sprite. Each card is moved onto the deck after parenting. With the
        // deck at (-452, -7, 90), both end at exactly that world position, stacked.
        foreach (string name in new string[] { "below", "above" })
        {
            GameObject card = BuildCard(name, null);
            card.transform.parent = deck.transform;
            card.transform.position = deck.transform.position;
        }

        GameScript game = AddObject("GameScript", canvas).AddComponent<GameScript>();
        game.networkManager = manager;
        game.deck = deck;
        game.Player1 = AddText("Player1", canvas, "");
        game.Player2 = AddText("Player2", canvas, "");
        // The round label, and the Result and Exit button labels below, are read from
        // LanguageManager once, when the scene is built.
        game.RoundTextOnBoard = AddText("RoundTextOnBoard", canvas, LanguageManager.Instance().getString("round"));
        game.RoundNumberOnBoard = AddText("RoundNumberOnBoard", canvas, "");
        game.count = AddText("Count", canvas, "");
        game.deckCount = AddText("DeckCount", canvas, "");
        game.label = AddText("Label", canvas, "");

        AddButton("Result", canvas, LanguageManager.Instance().getString("result"), game.showResultMode);
        AddButton("Exit", canvas, LanguageManager.Instance().getString("exit"), game.showExitDialog);
    }

    private static void RegisterCards()
    {
        // One 100x140 texture is shared by the back and every front sprite.
        Texture2D texture = new Texture2D(100, 140);
        backSprite = MakeSprite(texture, "back");

        // Registers one prefab factory for each card that generateDeck returns, keyed by the
        // card's Id.
        foreach (Card card in GeneralFunctionsAndConstants.generateDeck())
        {
            // id and front are declared inside the loop, so each factory closes over its own
            // card's values, not the last card's.
            string id = card.Id;
            Sprite front = MakeSprite(texture, id);
            Resources.AddPrefab(id, () => BuildCard(id, front));
        }
    }

    /// <summary>
    /// The card starts at the scene root showing its back. front is null for the Game scene's deck
    /// cards and is the card's own sprite when a prefab factory calls this.
    /// </summary>
    private static GameObject BuildCard(string name, Sprite front)
    {
        GameObject go = AddObject(name, null);
        go.AddComponent<SpriteRenderer>().sprite = backSprite;
        CardScript script = go.AddComponent<CardScript>();
        script.front = front;
        script.back = backSprite;
        return go;
    }

    /// <summary>
    /// Each factory makes a fresh root object per call and fills its script's fields. Every dialog
    /// button is made without a listener; WifiDialogScript, for one, adds its own in Start. Only
    /// the Close and OK buttons get a label here.
    /// </summary>
    private static void RegisterPrefabs()
    {
        Resources.AddPrefab("CircleImage", () =>
        {
            GameObject go = AddObject("CircleImage", null);
            go.AddComponent<SpriteRenderer>().sprite = noAvatar;
            CircleImageScript script = go.AddComponent<CircleImageScript>();
            script.NameText = AddText("Name", go.transform, "");
            return go;
        });

        Resources.AddPrefab("Prefabs/InformationDialog", () =>
        {
            GameObject go = AddObject("InformationDialog", null);
            InformationDailogScript script = go.AddComponent<InformationDailogScript>();
            script.Header = AddText("Header", go.transform, "");
            script.CenterText = AddText("CenterText", go.transform, "");
            script.SuccessButton = AddButton("Yes", go.transform, "", null);
            script.UnsuccessButton = AddButton("No", go.transform, "", null);
            script.CloseButton = AddButton("Close", go.transform, "X", null);
            return go;
        });

        Resources.AddPrefab("Prefabs/InfoDialogWithSingleButton", () =>
        {
            GameObject go = AddObject("InfoDialogWithSingleButton", null);
            InfoWithSingleButtonScript script = go.AddComponent<InfoWithSingleButtonScript>();
            script.CenterText = AddText("CenterText", go.transform, "");
            script.OkButton = AddButton("OK", go.transform, "OK", null);
            return go;
        });

        Resources.AddPrefab("Prefabs/ResultDialog", () =>
        {
            GameObject go = AddObject("ResultDialog", null);
            ResultDialogScript script = go.AddComponent<ResultDialogScript>();
            script.Header = AddText("Header", go.transform, "");
            script.FirstPlayerText = AddText("FirstPlayer", go.transform, "");
            script.SecondPlayerText = AddText("SecondPlayer", go.transform, "");
            script.LeftButton = AddButton("LeftButton", go.transform, "", null);
            script.CloseButton = AddButton("Close", go.transform, "X", null);
            return go;
        });

        Resources.AddPrefab("Prefabs/ConnectionRequestDialog", () =>
        {
            GameObject go = AddObject("ConnectionRequestDialog", null);
            ConnectionRequestDialogScript script = go.AddComponent<ConnectionRequestDialogScript>();
            // The avatar is an Image on its own child object. Unlike the Wifi client panel's
            // avatar, no sprite is set here.
            script.Avatar = AddObject("Avatar", go.transform).AddComponent<Image>();
            script.CenterText = AddText("CenterText", go.transform, "");
            script.AllowButton = AddButton("Allow", go.transform, "", null);
            script.DenyButton = AddButton("Deny", go.transform, "", null);
            return go;
        });

        Resources.AddPrefab("Prefabs/WifiConnectionMode", () =>
        {
            GameObject go = AddObject("WifiConnectionMode", null);
            // This is the only prefab root that gets a RectTransform, sized 480x800 from the
            // origin.
            go.AddComponent<RectTransform>().rect = new Rect(0, 0, 480, 800);
            ConnectionScript script = go.AddComponent<ConnectionScript>();

            // The client panel carries a ClientPanelScript holding its avatar, Cancel button and
            // text. The server panel has only a Text, which ConnectionScript holds.
            script.ClientPanel = AddObject("ClientPanel", go.transform);
            ClientPanelScript client = script.ClientPanel.AddComponent<ClientPanelScript>();
            client.image = AddObject("Avatar", script.ClientPanel.transform).AddComponent<Image>();
            client.image.sprite = noAvatar;
            client.btn = AddButton("Cancel", script.ClientPanel.transform, "", null);
            client.text = AddText("Text", script.ClientPanel.transform, "");

            script.ServerPanel = AddObject("ServerPanel", go.transform);
            script.ServerText = AddText("Text", script.ServerPanel.transform, "");
            return go;
        });

        Resources.AddPrefab("Prefabs/WifiDialog", () =>
        {
            GameObject go = AddObject("WifiDialog", null);
            WifiDialogScript script = go.AddComponent<WifiDialogScript>();
            script.Header = AddText("Header", go.transform, "");
            script.CreateButton = AddButton("Create", go.transform, "", null);
            script.JoinButton = AddButton("Join", go.transform, "", null);
            script.CloseButton = AddButton("Close", go.transform, "X", null);
            return go;
        });

        Resources.AddPrefab("Prefabs/BotDifficultyDialog", () =>
        {
            GameObject go = AddObject("BotDifficultyDialog", null);
            BotDifficultyDialogScript script = go.AddComponent<BotDifficultyDialogScript>();
            script.Header = AddText("Header", go.transform, "");
            script.EasyButton = AddButton("Easy", go.transform, "", null);
            script.NormalButton = AddButton("Normal", go.transform, "", null);
            script.HardButton = AddButton("Hard", go.transform, "", null);
            script.CloseButton = AddButton("Close", go.transform, "X", null);
            return go;
        });
    }

    /// <summary>
    /// With a null parent the object stays at the scene root. Every object in this file is created
    /// here.
    /// </summary>
    private static GameObject AddObject(string name, Transform parent)
    {
        GameObject go = new GameObject(name);

        if (parent != null)
        {
            go.transform.parent = parent;
        }

        return go;
    }

    /// <summary>
    /// Each call makes a new root Canvas; BuildMenu and BuildGame each make exactly one.
    /// </summary>
    private static Transform AddCanvas()
    {
        GameObject go = AddObject("Canvas", null);
        go.AddComponent<Canvas>();
        return go.transform;
    }

    private static Text AddText(string name, Transform parent, string text)
    {
        Text component = AddObject(name, parent).AddComponent<Text>();
        component.text = text;
        return component;
    }

    // A button with its label in a child Text; action may be null.
    private static Button AddButton(string name, Transform parent, string label, UnityAction action)
    {
        // The label lives in a child named "Text". This is the Text that WifiDialogScript finds
        // with GetComponentInChildren to set the label.
        GameObject go = AddObject(name, parent);
        Button button = go.AddComponent<Button>();
        AddText("Text", go.transform, label);

        // A null action leaves onClick with no listeners, for scripts that add their own later.
        if (action != null)
        {
            button.onClick.AddListener(action);
        }

        return button;
    }

    /// <summary>
    /// Makes a sprite over the whole texture with its pivot at the centre. For the 100x140 card
    /// texture the rect is (0, 0, 100, 140), and the pivot (0.5, 0.5) falls at pixel (50, 70).
    /// </summary>
    private static Sprite MakeSprite(Texture2D texture, string name)
    {
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        // The name (the card id, "back" or "no-avatar") is the only thing that tells these blank
        // sprites apart.
        sprite.name = name;
        return sprite;
    }
}
