using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: builds what the game's scene holds (art is blank placeholders), steps the
/// stand-in engine for typed commands and prints what the screen shows.
/// </summary>
public class Host
{
    const string Commands = "commands: wait SECONDS, click X Z, levels, play N, nextpage, prevpage, pause, continue, restart, menu, next, quit, hold up|down SECONDS";

    public readonly GameManager game;
    public readonly LevelManager levelManager;
    readonly LevelSelector selector;
    readonly Renderer motionVectors;

    public Host()
    {
        // Kills every root object and clears coroutines, held keys and the quit flag, so a second
        // Host in one process sees neither the first one's scene nor an earlier quit.
        Engine.Unload();
        Shader standard = Shader.Load("Standard");
        Material Art(string name) => new Material(standard) { name = name };
        var star = new Sprite { name = "Star" };
        var starEmpty = new Sprite { name = "Star Empty" };

        // The scene wakes when it is activated, in this order: LevelManager before GameManager.
        Transform scene = Make("Scene", null, false).transform;
        // Prefabs stays inactive, so behaviours added to prefabs (Train, LevelUI) never get Awake
        // or OnEnable themselves; only copies made from them can, once those copies sit under an
        // active parent.
        Transform prefabs = Make("Prefabs", null, false).transform;
        Make("Main Camera", scene).AddComponent<Camera>().gameObject.tag = "MainCamera";

        // The scene root is still inactive here, so AddComponent only attaches; no Awake runs
        // until the root is activated at the end, by which time every field below is set.
        levelManager = Make("LevelManager", scene).AddComponent<LevelManager>();
        levelManager.levelParent = Make("Level", scene).transform;
        levelManager.trainParent = Make("Trains", scene).transform;
        levelManager.trackNormal = Art("Track");
        levelManager.trackInteractable = Art("Track Interactable");
        levelManager.levels = Levels.All();
        levelManager.trainTypes = new TrainTypes();
        // One prefab per TrainType, each with the same 2×2×2 box and components, registered in
        // trainTypes under its enum value.
        foreach (TrainType type in Enum.GetValues<TrainType>())
        {
            GameObject train = Make(type + " Train", prefabs);
            train.AddComponent<Rigidbody>();
            train.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            train.AddComponent<Train>();
            train.AddComponent<MeshRenderer>();
            levelManager.trainTypes.values.Add(new TrainTypes.Value { trainType = type, material = train });
        }
        levelManager.trainMaterials = new EnumToMaterial();
        var objectData = new List<ObjectData>();
        foreach (var (key, color) in Levels.Legend)
        {
            // The index in Curves gives the quarter turns of a curve piece: '┘' 0, '└' 1, '┌' 2,
            // '┐' 3; 'M' and the station letters give -1.
            int turn = Levels.Curves.IndexOf(key);
            GameObject prefab = Make(key == 'M' ? "Main Station" : turn < 0 ? "Station " + key : "Curve " + key, prefabs);
            TileType type = key == 'M' ? TileType.MainStation : turn < 0 ? TileType.Station : TileType.Track;
            if (type == TileType.Track)
            {
                // Child 0 is the piece that turns; the box on the root takes the clicks.
                Make("Track", prefab.transform).AddComponent<MeshRenderer>().sharedMaterial = levelManager.trackNormal;
                prefab.AddComponent<BoxCollider>().size = new Vector3(5, 1, 5);
                // The turn is set on the root, so the child piece and the click box turn together;
                // for example '┐' (turn 3) yields 270° about the vertical axis.
                prefab.transform.rotation = Quaternion.Euler(0, 90 * turn, 0);
            }
            else if (type == TileType.Station)
            {
                // Matches the legend letter against the first letter of each TrainColor name, so
                // 'Y' gives Yellow; First throws if no colour starts with that letter.
                TrainColor trainColor = Enum.GetValues<TrainColor>().First(c => c.ToString()[0] == key);
                Material material = Art(trainColor.ToString());
                // Each station letter gets its own material, so the colour-to-material table has
                // one entry per station in Legend.
                levelManager.trainMaterials.values.Add(new EnumToMaterial.Value { trainColor = trainColor, material = material });
                Make("Cube", prefab.transform).AddComponent<MeshRenderer>().sharedMaterial = material;
            }
            // The legend colour, prefab and tile type are stored together, so a map pixel's colour
            // is what ties it to a prefab.
            objectData.Add(new ObjectData { color = color, prefab = prefab, tileType = type });
        }
        levelManager.objectData = objectData.ToArray();

        Transform canvas = Make("Canvas", scene).transform;
        GameObject selectorScreen = Make("Level Selector", canvas);
        selector = selectorScreen.AddComponent<LevelSelector>();
        selector.container = Make("Container", selectorScreen.transform).transform;
        selector.nextButton = Make("Next Button", selector.container).transform;
        // The entry template sits under the inactive Prefabs root; Entries later looks for LevelUI
        // components under the selector's container, not under this template.
        GameObject entry = Make("Level Entry", prefabs);
        LevelUI levelUI = entry.AddComponent<LevelUI>();
        levelUI.starsContainer = Stars(entry.transform);
        levelUI.levelIndex = Make("Number", entry.transform).AddComponent<Text>();
        levelUI.lockImage = Make("Lock", entry.transform).AddComponent<Image>();
        levelUI.star_filled = star;
        levelUI.star_empty = starEmpty;
        selector.prefab = entry;

        game = Make("GameManager", scene).AddComponent<GameManager>();
        game.levelSelectorScreen = selectorScreen.transform;
        game.levelSelector = selector;
        game.mainScreen = Make("Main Screen", canvas);
        game.crashScreen = Make("Crash Screen", canvas);
        game.wrongStationScreen = Make("Wrong Station Screen", canvas);
        game.pauseScreen = Make("Pause Screen", canvas);
        // Only the win screen starts hidden, and Screen reports every screen by its own
        // activeSelf.
        game.winScreen = Make("Win Screen", canvas, false);
        // These three images are found again by the name "Stars" when Screen reads the win result.
        Stars(game.winScreen.transform);
        game.leverUseCountText = Make("Lever Count", canvas).AddComponent<Text>();
        game.starWin = star;
        game.starWinEmpty = starEmpty;
        // A mask with only bit 9 set (512), which selects layer 9 alone.
        game.interactableLayer = 1 << 9;
        // One save entry per level, built from its index: index 0 gives SaveData(1, false, 0) and
        // index 2 gives SaveData(3, true, 0), so only the first level has false as its second
        // argument.
        game.defaultSaveData = new LevelSaveData { saveData = levelManager.levels.Select(l => new SaveData(l.levelIndex + 1, l.levelIndex > 0, 0)).ToList() };

        GameObject wheel = Make("Wheel", scene);
        wheel.AddComponent<Rigidbody>();
        motionVectors = wheel.AddComponent<MeshRenderer>();
        // The hold command reads _MotionAmount from this renderer's material after the wheel has
        // run for the held frames.
        motionVectors.sharedMaterial = new Material(Shader.Load("Hidden/Motion Vectors"));
        var wheelController = wheel.AddComponent<ExampleWheelController>();
        wheelController.acceleration = 50;
        wheelController.motionVectorRenderer = motionVectors;

        // Activating the root wakes the tree depth first in child order, which is why LevelManager
        // is made before GameManager.
        scene.gameObject.SetActive(true);
    }

    /// <summary>
    /// The active state is set before parenting, so an object made inactive is never briefly active
    /// under its parent; with a null parent it stays a root.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        var o = new GameObject(name);
        o.SetActive(active);
        if (parent != null)
            o.transform.SetParent(parent);
        return o;
    }

    /// <summary>
    /// The three images start with no sprite, so Screen shows each one as '-' until a filled star
    /// sprite is assigned.
    /// </summary>
    static Transform Stars(Transform parent)
    {
        Transform stars = Make("Stars", parent).transform;
        for (int i = 0; i < 3; i++)
            Make("Star", stars).AddComponent<Image>();
        return stars;
    }

    /// <summary>
    /// Runs one typed command and returns what the screen shows after it.
    /// </summary>
    public string Run(string line)
    {
        // Runs of spaces count as one separator, and a blank line yields no words, so it falls
        // through to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.FirstOrDefault() ?? "";
        // Built on each call from the current game and selector; each one-word command maps to a
        // button handler.
        var buttons = new Dictionary<string, Action>
        {
            ["levels"] = game.selectLevelButton, ["nextpage"] = selector.nextPage, ["prevpage"] = selector.previousPage,
            ["pause"] = game.pauseGame, ["continue"] = game.continueGame, ["restart"] = game.restartLevel,
            ["menu"] = game.mainMenu, ["next"] = game.nextLevel, ["quit"] = game.quitGame,
        };
        float seconds = 0;
        // n holds the level number for play and the first coordinate for click; z is used only by
        // click.
        int n = 0, z = 0;
        // An unknown word, a wrong argument count or an unparsable number reaches the final else
        // and returns Commands instead of a screen.
        if (words.Length == 1 && buttons.TryGetValue(command, out Action button))
            Press(button);
        else if (words.Length == 2 && command == "play" && int.TryParse(words[1], out n))
            Press(() => Entries().FirstOrDefault(e => e.saveData.levelIndex == n)?.playLevel());
        else if (words.Length == 2 && command == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            Wait(seconds);
        else if (words.Length == 3 && command == "click" && int.TryParse(words[1], out n) && int.TryParse(words[2], out z))
        {
            // With no level loaded the scale is 5, so click 2 1 puts the mouse at (10, 5, 0).
            float scale = GameManager.level?.scale ?? 5;
            Input.mousePosition = new Vector3(n * scale, z * scale, 0);
            // The press lasts exactly this one step, because Engine.Step clears mouseButtonDown at
            // the end of its frame.
            Input.mouseButtonDown = true;
            Engine.Step();
        }
        else if (words.Length == 3 && command == "hold" && (words[1] == "up" || words[1] == "down") && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // The key stays held for every frame of the wait; Clear then releases it together with
            // any other held key.
            Input.held.Add(words[1] == "up" ? KeyCode.UpArrow : KeyCode.DownArrow);
            Wait(seconds);
            Input.held.Clear();
            // Appends the renderer's _MotionAmount to the usual screen text, with two decimals in
            // the invariant culture.
            return Screen() + Environment.NewLine + "motion: " + motionVectors.material.GetFloat(Shader.PropertyToID("_MotionAmount")).ToString("0.00", CultureInfo.InvariantCulture);
        }
        else
            return Commands;
        return Screen();
    }

    // As in the engine, an exception in a button's handler is logged and the game goes on.
    static void Press(Action button)
    {
        try
        {
            button();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        // The step after the handler lets Start, one Update and any queued Destroy calls run
        // before the caller reads the screen.
        Engine.Step();
    }

    static void Wait(float seconds)
    {
        // The frame count is seconds / 0.02, rounded: wait 1 steps 50 frames and wait 0.005 steps
        // none. The loop also stops as soon as the game quits.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Engine.hasQuit; i++)
            Engine.Step();
    }

    // The entries of the open selector page.
    IEnumerable<LevelUI> Entries() =>
        selector.container.Cast<Transform>().Select(t => t.GetComponent<LevelUI>()).Where(e => e != null && e.gameObject.activeInHierarchy);

    public string Screen()
    {
        // Screens are reported in this fixed order and by activeSelf, so a screen whose parent is
        // hidden still counts as shown.
        GameObject[] screens = { game.mainScreen, game.levelSelectorScreen.gameObject, game.crashScreen, game.wrongStationScreen, game.pauseScreen, game.winScreen };
        string shown = string.Join(", ", screens.Where(s => s.activeSelf).Select(s => s.name));
        var lines = new List<string> { "screens: " + (shown == "" ? "none" : shown) };
        // The lever line appears only while the counter text is non-empty.
        if (game.leverUseCountText.text != "")
            lines.Add("levers: " + game.leverUseCountText.text);
        // Each entry reads as its number, or "lock" when the number object is hidden, followed by
        // its stars, e.g. levels: 1 **- | lock ---.
        if (selector.gameObject.activeInHierarchy)
            lines.Add("levels: " + string.Join(" | ", Entries().Select(e => (e.levelIndex.gameObject.activeSelf ? e.levelIndex.text : "lock") + " " + Stars(e.starsContainer, e.star_filled))));
        if (game.winScreen.activeSelf)
            lines.Add("stars: " + Stars(game.winScreen.transform.Find("Stars"), game.starWin));
        // Every child of the train parent is looked up, but only active trains are listed, each by
        // name and by the tile at its position.
        foreach (Transform train in levelManager.trainParent)
        {
            Tile tile = LevelManager.getTileFromPosition(train.position);
            if (train.gameObject.activeSelf)
                lines.Add($"train: {train.gameObject.name} at [{tile.x}, {tile.y}]");
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Gives '*' for each child whose sprite is the filled sprite and '-' for any other, including
    /// one with no sprite, in child order.
    /// </summary>
    static string Stars(Transform stars, Sprite filled) =>
        string.Concat(stars.Cast<Transform>().Select(s => s.GetComponent<Image>().sprite == filled ? "*" : "-"));
}
