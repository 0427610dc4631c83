// The host does Unity's part for the game: it builds each scene as the Unity project had it, runs its
// frames and feeds it the player's input, typed as commands on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Runs the scene named by the first argument, or "Main" when none is given, with the game's
    /// data folder found four levels up from the running binary's folder under src/Assets, then
    /// plays the commands typed on standard input.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Main", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/Assets")));
        Play(Console.In);
    }

    /// <summary>
    /// Reads and runs one command per line until the input ends or the game has asked to quit. The
    /// quit flag is checked before each read, so a command that quits stops the loop without
    /// waiting for another line.
    /// </summary>
    public static void Play(TextReader input)
    {
        string line;
        while (!Application.quitting && (line = input.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// The data path is set before the scene is loaded because the builders load sprites and
    /// shaders through Resources, which reads under Application.dataPath. The quit flag and held
    /// keys are reset so that a second call starts clean.
    /// </summary>
    public static void Start(string scene, string dataPath)
    {
        Application.dataPath = dataPath;
        Application.quitting = false;
        Input.SetKeys(new string[0]);
        SceneManager.AddScene("Main", BuildMain);
        SceneManager.AddScene("Game", BuildGame);
        SceneManager.AddScene("Editor", BuildEditor);
        SceneManager.AddScene("Test", BuildTest);
        // The builders are registered first because LoadScene runs the matching builder at once,
        // and a name that was not added throws out of Start.
        SceneManager.LoadScene(scene);
        // One frame runs before any command, so scripts have had their Start, FixedUpdate and
        // Update by the time the first line is read.
        SceneManager.RunFrame();
    }

    /// <summary>
    /// Each command is a first word, then the rest, which is split again into a name and text. For
    /// example, "type LevelName my level" gives name "LevelName" and text "my level". Blank lines
    /// and lines beginning with # do nothing. Any exception from parsing or from the game's code is
    /// printed, and reading goes on.
    /// </summary>
    private static void Run(string line)
    {
        line = line.Trim();
        if (line == string.Empty || line.StartsWith("#"))
        {
            return;
        }
        // The limit of two keeps the remainder whole, spaces included.
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        string[] named = rest.Split(' ', 2);
        string name = named[0], text = named.Length > 1 ? named[1] : string.Empty;
        try
        {
            switch (words[0])
            {
                case "keys":
                    // Replaces the whole set of held keys. "keys a, left shift" holds "a" and
                    // "left shift", while a bare "keys" splits into one empty name, which is
                    // dropped, so every key is released. A key only reads as pressed down in the
                    // first frame after it is set, because each frame ends by saving the held set
                    // as the previous one.
                    Input.SetKeys(rest.Split(',').Select(key => key.Trim()).Where(key => key != string.Empty));
                    break;
                case "mouse":
                    // "mouse 3 4" puts the pointer at (3, 4, 0). A mouse axis reads how far the
                    // pointer moved since the last frame ended.
                    Input.mousePosition = new Vector3(float.Parse(name), float.Parse(text), 0);
                    break;
                case "frames":
                    // "frames 0" runs none, and a count that is not a number throws a
                    // FormatException, which is printed below.
                    for (int frame = 0; frame < int.Parse(rest); frame++)
                    {
                        SceneManager.RunFrame();
                    }
                    break;
                case "click":
                    // Uses the whole rest as the name, so button names with spaces, such as "Level
                    // Select", can be clicked. The other commands take only the first word as a
                    // name. When no active button has the name, Find has already printed that and
                    // nothing is invoked.
                    Find<Button>(rest)?.onClick.Invoke();
                    break;
                case "choose":
                    Dropdown dropdown = Find<Dropdown>(name);
                    // An option index of -1 covers both a missing dropdown, already reported by
                    // Find, and missing option text. The dropdown check below tells the two apart.
                    // Option text must match exactly.
                    int option = dropdown == null ? -1 : dropdown.options.FindIndex(each => each.text == text);
                    if (dropdown != null && option < 0)
                    {
                        Console.WriteLine($"no option {text} in {name}");
                    }
                    else if (option >= 0)
                    {
                        // The list is opened and closed around the change as a player would.
                        // Choosing the option that is already selected raises no onValueChanged.
                        dropdown.Show();
                        dropdown.value = option;
                        dropdown.Hide();
                    }
                    break;
                case "type":
                    InputField field = Find<InputField>(name);
                    if (field != null)
                    {
                        // A bare "type Name" sets empty text. The field's listeners run only when
                        // the text actually changes.
                        field.text = text;
                    }
                    break;
                case "toggle":
                    Toggle toggle = Find<Toggle>(name);
                    if (toggle != null)
                    {
                        // Any text other than "on", including none, turns the toggle off.
                        toggle.isOn = text == "on";
                    }
                    break;
                case "show":
                    Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                    // Only active objects are returned, so an inactive root and everything under
                    // it are left out of the listing.
                    foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(each => each.transform.parent == null))
                    {
                        Show(root.transform, string.Empty);
                    }
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Returns the first active component of type T on an object with that exact name. With
    /// duplicate names, the object made earliest wins. When none is found, it prints why and
    /// returns null, so callers must check the result.
    /// </summary>
    private static T Find<T>(string name) where T : Component
    {
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(each => each.name == name);
        if (found == null)
        {
            Console.WriteLine($"no active {typeof(T).Name} {name}");
        }
        return found;
    }

    /// <summary>
    /// Prints one line per active object, indented two spaces per level of depth. Each line holds
    /// the name and world x and y to two decimals, then whatever the object carries: the
    /// LevelObject's compile() result, quoted field or label text, on or off for a toggle, and a
    /// dropdown's options with the chosen one in brackets. For example, the game scene's dropdown
    /// prints as "Levels (0.00, 0.00) [Select a level]".
    /// </summary>
    private static void Show(Transform transform, string indent)
    {
        GameObject shown = transform.gameObject;
        // An inactive object hides its whole subtree, since its children are never visited.
        if (!shown.activeSelf)
        {
            return;
        }
        string line = $"{indent}{shown.name} ({transform.position.x:0.00}, {transform.position.y:0.00})";
        line += shown.GetComponent<LevelObject>() is LevelObject level ? " " + level.compile() : string.Empty;
        line += shown.GetComponent<InputField>() is InputField field ? $" \"{field.text}\"" : string.Empty;
        line += shown.GetComponent<Text>() is Text label ? $" \"{label.text}\"" : string.Empty;
        line += shown.GetComponent<Toggle>() is Toggle toggle ? (toggle.isOn ? " on" : " off") : string.Empty;
        if (shown.GetComponent<Dropdown>() is Dropdown dropdown)
        {
            line += " " + string.Join(", ", dropdown.options.Select((option, index) => index == dropdown.value ? $"[{option.text}]" : option.text));
        }
        Console.WriteLine(line);
        foreach (Transform child in transform)
        {
            Show(child, indent + "  ");
        }
    }

    private static GameObject Make(string name, GameObject parent = null)
    {
        GameObject made = new GameObject();
        made.name = name;
        made.transform.SetParent(parent?.transform);
        return made;
    }

    /// <summary>
    /// Returns the new component, and its object is reached through gameObject.
    /// </summary>
    private static T Make<T>(string name, GameObject parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    private static GameObject MakeCamera()
    {
        GameObject camera = Make<Camera>("Main Camera").gameObject;
        // Only z is moved, to -10, so the camera stays at x and y zero.
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    private static void BuildMain()
    {
        MakeCamera();
        // Each button's listener captures this menu and passes it the scene name written on it.
        MainMenuBtnManager menu = Make<MainMenuBtnManager>("Menu");
        Make<Button>("Play").onClick.AddListener(() => menu.LoadScene("Game"));
        Make<Button>("Editor").onClick.AddListener(() => menu.LoadScene("Editor"));
        Make<Button>("Quit").onClick.AddListener(() => menu.LoadScene("Quit"));
    }

    /// <summary>
    /// No script's Awake runs while a builder runs; the scene's roots are woken only after it
    /// returns. That is why handler can be made last and still have its fields set before its
    /// Awake, and why the listeners can capture handler while it is still null.
    /// </summary>
    private static void BuildGame()
    {
        MakeCamera();
        Make<DataHandler>("DataHandler");
        GameObject level = Make("Level");
        Movement player = MakePlayer("Player"), clone = MakePlayer("Clone");
        player.Clone = clone.gameObject;
        // The clone starts inactive, so its scripts neither wake nor start until it is turned on.
        clone.gameObject.SetActive(false);
        LevelHandler handler = null;
        GameObject escMenu = Make("Esc Menu");
        foreach (string name in new[] { "Restart", "Menu", "Close", "Level Select" })
        {
            Button button = Make<Button>(name, escMenu);
            button.onClick.AddListener(() => handler.BtnHandler(button));
        }
        // Deactivating the menu hides its buttons from "click" until the game turns it on.
        escMenu.SetActive(false);
        Dropdown levels = Make<Dropdown>("Levels");
        // The placeholder sits at index 0, which is the dropdown's starting value, so choosing it
        // raises no change.
        levels.options.Add(new Dropdown.OptionData("Select a level"));
        levels.onValueChanged.AddListener(value => handler.LevelSelectHandler(levels));
        handler = Make<LevelHandler>("LevelHandler");
        handler.player = player.gameObject;
        handler.LevelHeader = level;
        handler.EscMenu = escMenu;
        handler.LevelSelect = levels.gameObject;
    }

    private static Movement MakePlayer(string name)
    {
        GameObject player = Make(name);
        // Layer 8 means that a layer mask includes this object only when bit 8, the value 256, is
        // set.
        player.layer = 8;
        player.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/player");
        player.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
        Movement movement = player.AddComponent<Movement>();
        movement.maxHorSpeedWalk = 0.1f;
        movement.maxHorSpeedSprint = 0.15f;
        movement.jumpSpeed = 0.3f;
        movement.acceleration = 0.02f;
        movement.deceleration = 0.02f;
        movement.terminalVelocity = -0.4f;
        movement.g = 0.02f;
        movement.dashSpeed = 0.4f;
        return movement;
    }

    private static void BuildEditor()
    {
        GameObject camera = MakeCamera();
        // Parented to the camera, so the grid keeps its offset when the camera moves.
        GameObject grid = Make("Grid", camera);
        Make<DataHandler>("DataHandler");
        GameObject level = Make("Level");
        GameObject mouse = Make("Mouse");
        mouse.AddComponent<SpriteRenderer>();
        GameObject canvas = Make("Canvas");
        EditorHandler editor = null;
        Dictionary<string, Dropdown> dropdowns = new Dictionary<string, Dropdown>();
        // In each string, the first word names a dropdown and the others are its options. For
        // example, "ToggleType Tangible Clone null" makes a ToggleType dropdown with the options
        // Tangible, Clone and null.
        foreach (string[] choices in new[] { "Objects Ground Spike Spring Button Exit Start", "ToggleType Tangible Clone null", "InteractionLayer Both Player Clone" }.Select(each => each.Split(' ')))
        {
            Dropdown dropdown = dropdowns[choices[0]] = Make<Dropdown>(choices[0], canvas);
            dropdown.options.AddRange(choices.Skip(1).Select(text => new Dropdown.OptionData(text)));
            dropdown.onValueChanged.AddListener(value => editor.ChangeEditorVariable(dropdown));
        }
        Dictionary<string, InputField> fields = new Dictionary<string, InputField>();
        foreach (string name in new[] { "LevelName", "Snap", "SpriteName", "Layer", "XOffset", "YOffset", "X", "Y" })
        {
            InputField field = fields[name] = Make<InputField>(name, canvas);
            field.onValueChanged.AddListener(text => editor.ChangeEditorVariable(field));
        }
        Toggle tangibility = Make<Toggle>("Tangibility", canvas);
        // Set before its listener is added. Adding the listener first would make this change call
        // into editor while it is still null.
        tangibility.isOn = true;
        tangibility.onValueChanged.AddListener(on => editor.ChangeEditorVariable(tangibility));
        foreach (string name in new[] { "Save", "Load", "Exit" })
        {
            Button button = Make<Button>(name, canvas);
            button.onClick.AddListener(() => editor.ChangeEditorVariable(button));
        }
        UIData ui = Make<UIData>("UI");
        ui.tangibility = tangibility;
        ui.toggleType = dropdowns["ToggleType"];
        ui.interactionLayer = dropdowns["InteractionLayer"];
        ui.sprite = fields["SpriteName"];
        ui.baseLayer = fields["Layer"];
        ui.xPos = fields["X"];
        ui.yPos = fields["Y"];
        ui.xOffset = fields["XOffset"];
        ui.yOffset = fields["YOffset"];
        ui.snap = fields["Snap"];
        editor = Make<EditorHandler>("Editor");
        editor.mouse = mouse;
        editor.levelHeader = level;
        editor.cam = camera;
        // A .shader file loads as a Shader that carries only its name.
        editor.outlineShader = Resources.Load<Shader>("Shaders/Outline");
        editor.dragSensitivity = 5;
        editor.grid = grid;
        editor.DirectEditorUI = ui;
    }

    private static void BuildTest()
    {
        MakeCamera();
        Make<DataHandler>("DataHandler");
        GameObject level = Make("Level");
        // The test scene holds just a data handler, an empty level root and a SceneController that
        // owns that root.
        Make<SceneController>("SceneController").LevelHeader = level;
    }
}
