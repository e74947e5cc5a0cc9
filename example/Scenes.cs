// The part that Unity's scene files play: the Menu and Game scenes, built in code and registered
// with the Host as the build settings (Menu index 0, Game index 1).
using System.Collections.Generic;
using System.Reflection;
using Assets.__Hole;
using Assets.Modules.CrossPromo;
using Assets.Procedural;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These are the layer numbers given to the ground and to HoleCollider's _layerOnEnter;
    /// BuildGame turns off collisions between them.
    /// </summary>
    public const int GroundLayer = 8;
    public const int HoleLayer = 9;

    /// <summary>
    /// Guards against registering the scenes twice when Register is called again.
    /// </summary>
    private static bool _registered;

    public static void Register()
    {
        if (!_registered)
        {
            _registered = true;
            Host.AddScene("Menu", BuildMenu);
            Host.AddScene("Game", BuildGame);
        }
    }

    /// <summary>
    /// Sets a serialized field, as the scene file would.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        // GetField with NonPublic does not return private fields declared by a base class, so the
        // search walks up the hierarchy; a name that no class declares ends at a null type and
        // throws NullReferenceException.
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
        {
            type = type.BaseType;
        }
        type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Menu scene: a canvas with the BestScore and Totals panels, each with a Close button wired to
    /// its own component's Close.
    /// </summary>
    private static void BuildMenu()
    {
        var canvas = Node("Canvas", null, true).transform;
        var best = Node("BestScore", canvas, true);
        var menu = Add<LeaderboardMainMenu>(best, "_score", Label("Score", best.transform));
        MakeButton("Close", best.transform, menu.Close);
        var totals = Node("Totals", canvas, true);
        // This board gets _isTotal true; the one on the game-over screen gets false.
        var view = Add<LeaderboardView>(totals, "_leaderboard", Rows(totals.transform), "_isTotal", true);
        MakeButton("Close", totals.transform, view.Close);
    }

    /// <summary>
    /// Game scene: the ground, the building and bot templates, the player's hole and the level
    /// builder, then the canvas panels and the controllers that link them.
    /// </summary>
    private static void BuildGame()
    {
        var ground = Node("Ground", null);
        ground.layer = GroundLayer;
        // A 200 × 200 slab one unit thick, centred at y = -0.5, so its top face lies at y = 0,
        // where building floors start.
        Add<BoxCollider>(ground, "size", new Vector3(200, 1, 200), "center", new Vector3(0, -0.5f, 0));
        // Anything on HoleLayer then passes through the ground instead of resting on it.
        Physics.IgnoreLayerCollision(GroundLayer, HoleLayer);

        var level = Node("Level", null);
        var data = level.AddComponent<BuildingsData>();
        var prefabs = Node("Prefabs", null);
        // The templates sit under an inactive parent, so they stay out of play and out of
        // FindObjectsOfType.
        prefabs.SetActive(false);
        // House, Tower and Kiosk differ in cube scale and floor count; the Tower stands 3 × 1.5 =
        // 4.5 units high.
        var buildings = new List<GameObject>
        {
            MakeBuilding("House", prefabs.transform, 1f, 2),
            MakeBuilding("Tower", prefabs.transform, 1.5f, 3),
            MakeBuilding("Kiosk", prefabs.transform, 0.6f, 1)
        };
        var player = MakeHole("Player", null, data);
        player.transform.position = new Vector3(0, 0, -3);
        // Only the player's hole gets HoleJoystickMover, which is how Program.Screen tells it
        // apart from the bots.
        player.gameObject.AddComponent<HoleJoystickMover>();
        var botPrefab = MakeHole("Bot", prefabs.transform, data);
        botPrefab.gameObject.AddComponent<RandomizePosition>();
        Add<SceneBuilder>(level, "_buildingsData", data, "_buildingPrefabs", buildings, "_player", player,
            "_botPrefab", botPrefab, "_gridHalfSize", 3, "_cellSize", 6f);

        var canvas = Node("Canvas", null, true).transform;
        var hud = Node("HUD", canvas, true).transform;
        var settings = Node("SettingsPanel", canvas, true);
        Label("Title", settings.transform, "Settings");
        // Settings and GameOver are built hidden, which leaves HUD and FPS as the shown panels.
        settings.SetActive(false);
        var fps = Node("FPS", canvas, true);
        Label("Counter", fps.transform, "60 fps");
        var gameOver = Node("GameOver", canvas, true);
        gameOver.SetActive(false);
        // BootStrapper and Game live on their own non-UI objects; Game gets the two hidden panels.
        Add<BootStrapper>(Node("BootStrapper", null), "_fpsCounter", fps);
        var game = Add<Game>(Node("Game", null), "_settings", settings, "_gameOver", gameOver);

        // The HUD controller is built before the Settings button because that button's listener is
        // the controller's SettingsClick.
        var controller = Add<GameSceneController>(hud.gameObject, "_hole", player, "_level", Label("Level", hud),
            "_score", Label("Score", hud), "_timeLeft", Label("Time", hud), "_leaderboard", Rows(hud), "_game", game,
            "_settings", settings);
        MakeButton("Settings", hud, controller.SettingsClick);

        var promo = Node("CrossPromo", gameOver.transform, true);
        var banner = Node("Banner", promo.transform, true);
        // PlayPromo gets no listener here, since MakeButton skips null; the button is handed to
        // CrossPromoView through _playButton.
        var promoView = Add<CrossPromoView>(promo, "_root", banner, "_image", Picture("Image", banner.transform),
            "_playButton", MakeButton("PlayPromo", banner.transform, null));
        var round = Node("Round", gameOver.transform, true);
        Add<LeaderboardView>(round, "_leaderboard", Rows(round.transform), "_isTotal", false);
        var noAds = Node("NoAdsPanel", gameOver.transform, true);
        // The GameOver panel carries its controller, and the buttons below are created after it so
        // they can bind to its methods.
        var over = Add<GameOverController>(gameOver, "_caption", Label("Caption", gameOver.transform),
            "_score", Label("Score", gameOver.transform), "_player", player, "_noAdsObject", noAds, "_crossPromoView", promoView);
        MakeButton("Share", gameOver.transform, over.Share);
        // NoAds sits inside NoAdsPanel, the object passed as _noAdsObject, so it is hidden
        // whenever that panel is inactive.
        MakeButton("NoAds", noAds.transform, over.NoAds);
        MakeButton("MainMenu", gameOver.transform, over.MainMenu);
        MakeButton("PlayAgain", gameOver.transform, over.PlayAgain);
    }

    /// <summary>
    /// A building prefab: a column of floors, each a cube of the given scale.
    /// </summary>
    private static GameObject MakeBuilding(string name, Transform parent, float scale, int floors)
    {
        var root = Node(name, parent);
        for (int floor = 0; floor < floors; floor++)
        {
            var part = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // Every floor gets the same name, such as HousePart.
            part.name = name + "Part";
            // Passing false keeps the local scale and position set next as given, relative to the
            // root.
            part.transform.SetParent(root.transform, false);
            part.transform.localScale = Vector3.one * scale;
            // Floor centres sit at (floor + 0.5) × scale, which stacks the cubes without gaps from
            // y = 0; a House of scale 1 has centres at 0.5 and 1.5.
            part.transform.localPosition = new Vector3(0, (floor + 0.5f) * scale, 0);
        }
        return root;
    }

    /// <summary>
    /// A hole with every object its fields name: the scaled root with the capturing collider,
    /// the camera, and its world-space texts and images.
    /// </summary>
    private static Hole MakeHole(string name, Transform parent, BuildingsData data)
    {
        var root = Node(name, parent);
        var hole = root.AddComponent<Hole>();
        var holeRoot = Node("HoleRoot", root.transform);
        var colliderObject = Node("HoleCollider", holeRoot.transform);
        // The trigger's object is tagged Hole and carries HoleCollider, which gets the hole, layer
        // 9 for enter and 0 for exit.
        colliderObject.tag = "Hole";
        var trigger = Add<SphereCollider>(colliderObject, "isTrigger", true);
        var holeCollider = Add<HoleCollider>(colliderObject, "_hole", hole, "_layerOnEnter", HoleLayer, "_layerOnExit", 0);
        var ring = Node("Ring", holeRoot.transform, true).transform;
        var camera = Node("Camera", root.transform).AddComponent<Camera>();
        var ui = Node("HoleCanvas", root.transform, true).transform;
        var dead = Node("Dead", ui, true);
        var floating = Node("FloatingText", ui, true);
        var boosters = Node("Boosters", ui, true).transform;
        var botBoosters = Node("BotBoosters", ui, true).transform;
        var popup = Node("BoosterPopup", ui, true);
        popup.AddComponent<Image>();
        var hunter = Node("Hunter", ui, true);
        var arrow = Node("Arrow", hunter.transform, true);
        var nameBackground = Picture("NameBackground", ui);
        // The hole's fields are filled only after all of its objects exist; Set reaches the
        // private ones by name.
        Set(hole, "_buildingsData", data);
        Set(hole, "_scoreManager", root.AddComponent<ScoreManager>());
        Set(hole, "_nicknameText", Label("Nickname", ui));
        Set(hole, "_holeRoot", holeRoot.transform);
        Set(hole, "_trigger", trigger);
        Set(hole, "_changeBallLayer", holeCollider);
        Set(hole, "_cameraPositionBySizePoint", new Vector3(0, 10, -8));
        Set(hole, "_camera", camera);
        Set(hole, "_progress", Picture("Progress", ring));
        Set(hole, "_progressBg", Picture("ProgressBg", ring));
        Set(hole, "_deadObject", dead);
        Set(hole, "_deadText", Label("Countdown", dead.transform));
        Set(hole, "_floatingText", Add<FloatingText>(floating, "_prototype", Label("Points", floating.transform), "_delay", 0.3f, "_duration", 1f));
        Set(hole, "_boosterPrototype", Picture("Booster", boosters));
        Set(hole, "_botBosterPrototype", Picture("Booster", botBoosters));
        Set(hole, "_boosterObject", popup.transform);
        Set(hole, "_boosterName", Label("BoosterName", popup.transform));
        Set(hole, "_boosterImage", Picture("BoosterImage", popup.transform));
        Set(hole, "_nameBackground", nameBackground);
        Set(hole, "_name", Label("Name", nameBackground.transform));
        Set(hole, "_crown", Picture("Crown", nameBackground.transform));
        Set(hole, "_hunterView", Add<HunterView>(hunter, "_prototype", Add<Arrow>(arrow, "_booster", Picture("Booster", arrow.transform))));
        // Ten thresholds, ascending from 0 to 300.
        Set(hole, "_thresholds", new List<int> { 0, 5, 15, 30, 50, 80, 120, 170, 230, 300 });
        return hole;
    }

    private static GameObject Node(string name, Transform parent, bool ui = false)
    {
        // UI nodes get a RectTransform from the start, which uGUI components such as Text, Image
        // and Button need for layout.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new node's local defaults instead of offsetting them for the
            // parent's transform.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    private static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        // fields alternates names and values, so an odd count throws IndexOutOfRangeException on
        // the last name.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        var label = Node(name, parent, true).AddComponent<Text>();
        // Labels default to empty text, which Program.Texts leaves out of the screen dump.
        label.text = text;
        return label;
    }

    private static Image Picture(string name, Transform parent)
    {
        return Node(name, parent, true).AddComponent<Image>();
    }

    private static List<Text> Rows(Transform parent)
    {
        var rows = new List<Text>();
        for (int i = 0; i < 5; i++)
        {
            rows.Add(Label("Row" + (i + 1), parent));
        }
        return rows;
    }

    private static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        var button = Node(name, parent, true).AddComponent<Button>();
        // A null action leaves the button with no listener.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}
