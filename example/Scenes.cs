/*
 * Registers with the engine the layer numbers, two scene builders and the prefabs, all made in
 * code. Scene 0 shows a load bar driven by a Loader. Scene 1 builds the ScriptMaster object with
 * the game's managers, the UI screens whose buttons call those managers, and the two cameras.
 * Prefabs are built once per process and stored under the resource paths that
 * PhotonNetwork.Instantiate loads. Screens lists the top-level screen names that Host's show
 * command looks for.
 */
using System.Linq;
using FrigateFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part that a Unity project keeps in its editor: the layers, the two scenes and the prefabs
/// at the paths that the scripts load, built in code and wired as the scenes would wire them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name here must match a screen made with Ui in MainScene; Host reports the ones
    /// GameObject.Find returns.
    /// </summary>
    public static readonly string[] Screens =
    {
        "MainMenu", "ServerBrowser", "Lobby", "Create Room Win", "YouWin", "YouLost", "Game", "Disconnected",
        "JoinRoom", "HashExplanation", "CreditsMenu", "OptionsMenu",
    };

    public static void Register()
    {
        // The layer numbers passed to SpriteObject below (8 for World, 9 for Map, 10 for Deck)
        // must agree with these entries.
        Engine.Layers["Default"] = 0;
        Engine.Layers["World"] = 8;
        Engine.Layers["Map"] = 9;
        Engine.Layers["Deck"] = 10;
        // Scene 0 is the one Host's Start passes to Engine.Start.
        Engine.Scenes[0] = LoadingScene;
        Engine.Scenes[1] = MainScene;
        // Prefabs outlive a Host restart, so a later Register keeps the ones already built rather
        // than making them again.
        if (Engine.Prefabs.Count == 0)
        {
            Engine.BuildingPrefabs = true;
            BuildPrefabs();
            Engine.BuildingPrefabs = false;
        }
    }

    private static void LoadingScene()
    {
        var bar = Ui("LoadBar", null).AddComponent<Bar>();
        bar.Fill = (RectTransform)Ui("Fill", bar.transform).transform;
        // An anchorMax x of 0 keeps the fill empty until the first Display call sets the done
        // part.
        bar.Fill.anchorMax = new Vector2(0, 1);
        bar.Label = Label("Loading", bar.transform, "");
        new GameObject("Loader").AddComponent<Loader>();
    }

    private static void MainScene()
    {
        var master = new GameObject("ScriptMaster");
        // ownerId stays 0, so this view is a scene view that PhotonView.isMine counts as the
        // master's. The fixed IDs 1, 2 and 3 lie below the 1001 that PhotonNetwork.Instantiate
        // gives first, counting up from 1000.
        master.AddComponent<PhotonView>().viewID = 1;
        var menu = master.AddComponent<MenuChanger>();
        var mainMenu = master.AddComponent<MainMenuManager>();
        master.AddComponent<NetworkManager>();
        master.AddComponent<GameManager>();
        master.AddComponent<MapGenerator>();
        // The FireController's mask covers only the Deck layer, the layer of the ship parts made
        // by DeckObject.
        master.AddComponent<FireController>().LayerMask = LayerMask.GetMask("Deck");
        var jukebox = master.AddComponent<Jukebox>();
        master.AddComponent<EnemyShipSpawner>();
        var lobby = master.AddComponent<LobbyBehavior>();

        var screen = Ui("MainMenu", null);
        mainMenu.MainMenuUI = screen;
        // Each screen's buttons are wired straight to the methods of the managers on ScriptMaster.
        Button("Play", screen, menu.BackToServerBrowser);
        Button("Credits", screen, menu.CreditsMenu);
        Button("Options", screen, menu.OptionsMenu);
        Button("Quit", screen, mainMenu.Quit);

        screen = mainMenu.ServerBrowser = Ui("ServerBrowser", null);
        mainMenu.ListOfServers = Ui("ServerList", screen.transform);
        // This prefab exists before any scene runs, because Register builds the prefabs when it
        // registers the scenes.
        mainMenu.ServerListPlaceholder = Engine.Prefabs["UI/ServerEntry"];
        Button("OpenCreateRoom", screen, menu.ShowCreateRoom);
        Button("OpenJoinRoom", screen, menu.ShowJoinRoom);
        Button("Hash", screen, menu.ShowHashExplanation);
        Button("Back", screen, menu.BackToMainMenu);

        screen = mainMenu.CreateRoomWindow = Ui("Create Room Win", null);
        mainMenu.RoomName = Field("RoomName", screen);
        mainMenu.IsVisible = Ui("IsVisible", screen.transform).AddComponent<Toggle>();
        // New rooms start visible unless the player clears this toggle.
        mainMenu.IsVisible.isOn = true;
        // Listeners run in the order added, so CreateRoom runs before ShowLobby; the Join button
        // below has the same order.
        Button("Create", screen, mainMenu.CreateRoom, menu.ShowLobby);

        screen = Ui("JoinRoom", null);
        mainMenu.JoinRoomName = Field("JoinRoomName", screen);
        Button("Join", screen, mainMenu.JoinRoomButton, menu.ShowLobby);

        screen = Ui("HashExplanation", null);
        Label("HashText", screen.transform, "Rooms are listed only between players whose game data has the same hash.");
        Button("HashOk", screen, menu.BackToServerBrowser);

        screen = Ui("CreditsMenu", null);
        Label("Credits", screen.transform, "");
        Button("CreditsBack", screen, menu.BackToMainMenu);

        screen = Ui("OptionsMenu", null);
        var volume = Ui("Volume", screen.transform).AddComponent<Slider>();
        // The value is set before the listener is added, so setting the starting volume does not
        // call ChangeVolume.
        volume.value = 1f;
        volume.onValueChanged.AddListener(jukebox.ChangeVolume);
        Button("OptionsBack", screen, menu.BackToMainMenu);

        // One object serves as the lobby screen for both MainMenuManager and LobbyBehavior.
        screen = mainMenu.Lobby = lobby.Lobby = Ui("Lobby", null);
        lobby.PlayerList = Ui("PlayerList", screen.transform);
        lobby.PlayerInfo = Engine.Prefabs["UI/PlayerEntry"];
        lobby.NewNameInput = Field("NewName", screen);
        Button("ChangeName", screen, lobby.ChangePlayerName);
        lobby.LaunchButton = Button("Launch", screen, lobby.LaunchGame);
        Button("Leave", screen, menu.BackToServerBrowser);
        Field("ChatWindow", screen);
        Field("ChatSender", screen);
        // PhotonView.Execute looks for [PunRPC] methods only among the MonoBehaviours on the
        // view's own object, so LobbyChat is added to this same screen.
        screen.AddComponent<PhotonView>().viewID = 2;
        Button("Send", screen, screen.AddComponent<LobbyChat>().SendMessage);

        // The win and loss screens carry only a label and no button.
        Label("YouWinText", Ui("YouWin", null).transform, "You won!");
        Label("YouLostText", Ui("YouLost", null).transform, "You lost!");
        screen = Ui("Disconnected", null);
        Label("DisconnectedText", screen.transform, "A player left: disconnected.");
        Button("DisconnectedOk", screen, menu.BackToServerBrowser);

        screen = Ui("Game", null);
        Ui("ConditionBar", screen.transform).AddComponent<ShipConditionBar>();
        Ui("MapImage", screen.transform).AddComponent<Image>().gameObject.AddComponent<ShowImageWhenInMap>();

        // CameraShake's Shake RPC reaches this camera through its view with ID 3, on the same
        // object.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<PhotonView>().viewID = 3;
        camera.AddComponent<CameraShake>();

        var mapCamera = new GameObject("MapCamera");
        mapCamera.transform.position = new Vector3(0, 0, -10);
        // The map camera gets an orthographic size of 10, that is 10 world units from its centre
        // to its top edge.
        mapCamera.AddComponent<Camera>().orthographicSize = 10f;
        mapCamera.AddComponent<MapCamera>();
    }

    /// <summary>
    /// Every key is a resource path for Resources.Load, for example "Prefabs/Game/Ship/Ship" for
    /// the player's ship.
    /// </summary>
    private static void BuildPrefabs()
    {
        var entry = Ui("ServerEntry", null);
        entry.AddComponent<Button>();
        entry.AddComponent<ServerInfoSender>();
        Label("Name", entry.transform, "");
        Label("Players", entry.transform, "");
        Engine.Prefabs["UI/ServerEntry"] = entry;
        // A player entry is only a label object with an empty text.
        Engine.Prefabs["UI/PlayerEntry"] = Label("PlayerEntry", null, "").gameObject;

        // The player's ship and the AI ship share the hull and deck from Ship. Only the player's
        // ship gets the fire, win and condition components, and only the AI ship gets ShipAI.
        var ship = Ship("Ship");
        ship.AddComponent<CollisionFire>();
        ship.AddComponent<CannonBallFire>();
        ship.AddComponent<CollisionWinGame>();
        ship.AddComponent<ShipCondition>();
        Engine.Prefabs["Prefabs/Game/Ship/Ship"] = ship;
        Engine.Prefabs["Prefabs/Game/AI/AIShip"] = Ship("AIShip");
        Engine.Prefabs["Prefabs/Game/AI/AIShip"].AddComponent<ShipAI>();

        var character = SpriteObject("Character", null, 0, "Character");
        character.AddComponent<PhotonView>();
        character.AddComponent<CharacterBrain>();
        character.AddComponent<PlayerInteraction>();
        character.AddComponent<CharacterSetup>();
        character.AddComponent<Rigidbody2D>();
        // The character's collider is solid, not a trigger, and a Rigidbody2D moves it.
        character.AddComponent<CircleCollider2D>().radius = 0.3f;
        SpriteObject("Hint", character.transform, 0, "Hint").AddComponent<HintScript>();
        Engine.Prefabs["Prefabs/Game/Ship/Character"] = character;

        var bullet = SpriteObject("CannonBullet", null, 0, "CannonBall");
        bullet.AddComponent<PhotonView>();
        bullet.AddComponent<TrailRenderer>();
        bullet.AddComponent<CannonBullet>();
        Trigger(bullet, 0.2f);
        Engine.Prefabs["Prefabs/Game/Ship/CannonBullet"] = bullet;

        // FireObject sits on the Deck layer with a trigger of radius 0.3 and the tag Fire.
        // FakeFire below gets neither a collider nor that tag.
        var fire = SpriteObject("FireObject", null, 10, "Fire");
        fire.tag = "Fire";
        fire.AddComponent<PhotonView>();
        fire.AddComponent<FireBehavior>().SpreadRadius = 2f;
        Trigger(fire, 0.3f);
        Engine.Prefabs["Prefabs/Game/Ship/FireObject"] = fire;

        var fakeFire = SpriteObject("FakeFire", null, 0, "Fire");
        fakeFire.AddComponent<PhotonView>();
        fakeFire.AddComponent<FakeFireBehaviour>();
        Engine.Prefabs["Prefabs/Game/AI/FakeFire"] = fakeFire;

        Engine.Prefabs["Prefabs/Game/Ship/DeathSystem"] = SpriteObject("DeathSystem", null, 0, "Explosion");
        // The goal is a World-layer trigger of radius 5. Its map marker goalmap is on the Map
        // layer and has no collider.
        var goal = SpriteObject("goal", null, 8, "Goal");
        goal.tag = "Goal";
        Trigger(goal, 5f);
        Engine.Prefabs["Prefabs/Game/World/goal"] = goal;
        Engine.Prefabs["Prefabs/Game/World/goalmap"] = SpriteObject("goalmap", null, 9, "GoalMap");
    }

    /// <summary>
    /// A ship pointing up: the hull is a trigger tagged Ship on World; on the Deck layer three sails down the
    /// middle, the rudder and the navigator aft, two cannons a side (group 0 left, group 1 right) and the two
    /// fire corners; each is more than a reach apart from the others and from the crew's start places.
    /// </summary>
    private static GameObject Ship(string name)
    {
        // The hull's trigger of radius 4.5 reaches just past the fire corners, which lie √(2²+4²)
        // ≈ 4.47 from the centre.
        var ship = SpriteObject(name, null, 8, "Hull");
        ship.tag = "Ship";
        ship.AddComponent<PhotonView>();
        ship.AddComponent<ShipBrain>();
        Trigger(ship, 4.5f);
        // Sails sit on the middle line at y 3.5, 2 and −2, and each sail's Index is its place in
        // this array, 0 to 2.
        var sails = new[] { new Vector3(0, 3.5f), new Vector3(0, 2f), new Vector3(0, -2f) };
        for (var i = 0; i < sails.Length; i++)
        {
            var sail = DeckObject("Sail" + i, ship, sails[i], "Sail", "SailClosed");
            var controller = sail.AddComponent<SailSpriteController>();
            controller.Index = i;
            controller.OpenSprite = LoadSprite("SailOpen");
            // The closed sprite is the "SailClosed" one that DeckObject set; the open one is
            // loaded separately.
            controller.ClosedSprite = sail.GetComponent<SpriteRenderer>().sprite;
        }
        DeckObject("Rudder", ship, new Vector3(0, -3.5f), "Rudder", "Rudder");
        DeckObject("Navigator", ship, new Vector3(-2f, -3.5f), "Navigator", "Navigator");
        var cannons = new[] { new Vector3(-2.5f, 1f), new Vector3(-2.5f, -1f), new Vector3(2.5f, 1f), new Vector3(2.5f, -1f) };
        for (var i = 0; i < cannons.Length; i++)
        {
            var cannon = DeckObject("Cannon" + i, ship, cannons[i], "Cannon", "CannonOff");
            // The same x < 0 test that picks the group sets the turn: Cannon0 and Cannon1 get 90°
            // and group 0, Cannon2 and Cannon3 get −90° and group 1.
            cannon.transform.localRotation = Quaternion.Euler(0, 0, cannons[i].x < 0 ? 90 : -90);
            cannon.AddComponent<PhotonView>();
            var brain = cannon.AddComponent<CannonBrain>();
            brain.CannonGroup = cannons[i].x < 0 ? 0 : 1;
            brain.OnSprite = LoadSprite("CannonOn");
            brain.OffSprite = cannon.GetComponent<SpriteRenderer>().sprite;
        }
        foreach (var (corner, position) in new[] { ("FireCorner1", new Vector3(-2f, -4f)), ("FireCorner2", new Vector3(2f, 4f)) })
        {
            // Fire corners are bare transforms: no sprite, no collider, and the default layer
            // rather than Deck.
            var fireCorner = new GameObject(corner).transform;
            fireCorner.SetParent(ship.transform, false);
            fireCorner.localPosition = position;
        }
        return ship;
    }

    private static GameObject DeckObject(string name, GameObject ship, Vector3 position, string tag, string sprite)
    {
        // Every deck part goes on layer 10 (Deck), with its tag naming what kind of part it is and
        // a trigger of radius 0.3.
        var obj = SpriteObject(name, ship.transform, 10, sprite);
        obj.tag = tag;
        obj.transform.localPosition = position;
        Trigger(obj, 0.3f);
        return obj;
    }

    private static GameObject SpriteObject(string name, Transform parent, int layer, string sprite)
    {
        var obj = new GameObject(name) { layer = layer };
        // A null parent leaves the object at the root; passing false keeps its local values rather
        // than its world position.
        obj.transform.SetParent(parent, false);
        obj.AddComponent<SpriteRenderer>().sprite = LoadSprite(sprite);
        return obj;
    }

    private static void Trigger(GameObject obj, float radius)
    {
        var collider = obj.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = true;
    }

    /// <summary>The blank placeholder art, named for what it stands for.</summary>
    private static Sprite LoadSprite(string name)
    {
        var sprite = IO.LoadSprite(IO.GameDataPath + "Blank.png");
        // Host's show command prints a sprite member by this name, so "SailOpen" tells the
        // placeholders apart.
        sprite.name = name;
        return sprite;
    }

    private static GameObject Ui(string name, Transform parent)
    {
        // The object gets a RectTransform from the start, which UI components need.
        var obj = new GameObject(name, typeof(RectTransform));
        obj.transform.SetParent(parent, false);
        return obj;
    }

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static InputField Field(string name, GameObject screen) => Ui(name, screen.transform).AddComponent<InputField>();

    private static Button Button(string name, GameObject screen, params UnityAction[] onClick)
    {
        var button = Ui(name, screen.transform).AddComponent<Button>();
        // Any number of listeners may be given, including none, and they are added in the given
        // order.
        foreach (var action in onClick) button.onClick.AddListener(action);
        return button;
    }
}
