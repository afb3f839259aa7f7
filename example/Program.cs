// The start: does the Unity host's part and no more. It builds the MainMenu and Game scenes with the
// real scripts and the scene data of the scene files (art as blank sprites), plays frames, and
// turns typed lines into what the buttons, keys and physics do.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Reads typed lines one at a time and hands each to Host, which plays one frame per line, or more
// for wait, and prints the screen as one text line. Host builds the MainMenu and Game scenes
// itself and keeps their managers, loader and bumps. It turns each command into a call on the
// active scene's manager, a held key or a trigger message. The loop ends at end of input, or when
// Application.Quit raises quitting and clears running.
var running = true;
Application.quitting += () => running = false;
// Open plays the first frame, so MainMenu exists before the first line is read.
Host.Open();
// "exit" presses the scene's Exit button, whose Application.Quit ends the start.
for (string line; running && (line = Console.ReadLine()) != null;)
    Host.Run(line);

public static class Host
{
    /// <summary>
    /// Seconds per played frame; wait divides its seconds by this, so wait 1.5 plays 75 frames.
    /// </summary>
    public const float Frame = 0.02f;
    /// <summary>
    /// The active scene's panels, with their labels in printing order; each scene build clears the
    /// list because a load drops the old scene's objects.
    /// </summary>
    static readonly List<(GameObject panel, Text[] texts)> panels = new();
    static MainMenuManager menu;
    static GameManager game;
    static LevelLoader loader;
    /// <summary>
    /// Indexed in step with loader.levels: the bump command pairs bumps[k] with levels[k].
    /// </summary>
    static GameObject[] bumps;

    /// <summary>Sets the build list, loads MainMenu and prints its first frame.</summary>
    public static void Open()
    {
        // Clearing first keeps the list at two scenes when Open runs again, with MainMenu at index
        // 0 and Game at index 1.
        SceneManager.buildScenes.Clear();
        SceneManager.buildScenes.Add(("MainMenu", BuildMainMenu));
        SceneManager.buildScenes.Add(("Game", BuildGame));
        // LoadScene only marks the scene pending; the PlayFrame in Step builds it and runs Awake
        // and Start.
        SceneManager.LoadScene(0);
        Step();
    }

    /// <summary>Does one typed line, then plays one frame and prints the screen.</summary>
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = words.FirstOrDefault() ?? "";
        // The second word, as an int, is the argument of a button method; a missing or non-numeric
        // word passes null.
        var number = words.Length > 1 && int.TryParse(words[1], out var n) ? n : (int?)null;
        MonoBehaviour manager = SceneManager.GetActiveScene().name == "MainMenu" ? menu : game;
        if (command == "wait")
        {
            float.TryParse(words.ElementAtOrDefault(1), out var seconds);
            // Plays one frame fewer than seconds/Frame because Step plays the last one: wait 1.5
            // plays 74 here plus 1 there, 1.5 s in all. Missing or unparsable seconds leave 0, so
            // only Step's frame plays.
            for (int i = 1; i < Math.Round(seconds / Frame); i++) SceneManager.PlayFrame(Frame);
        }
        else if (command == "esc") Input.heldKeys.Add(KeyCode.Escape);
        else if (command == "bump")
        {
            // Takes the first active level whose bump still has an enabled collider; gives -1 in
            // MainMenu or when none is left.
            int i = manager != game ? -1 : Enumerable.Range(0, 5).FirstOrDefault(k => loader.levels[k].activeSelf && bumps[k].GetComponent<BoxCollider>().enabled, -1);
            // Sends the collider of the first active object tagged Player, and null if there is
            // none; in Game only the cars carry that tag.
            if (i >= 0) bumps[i].SendMessage("OnTriggerExit", GameObject.FindGameObjectWithTag("Player")?.GetComponent<Collider>());
            else Console.WriteLine("no bump left");
        }
        else if (command != "" && manager.GetType().GetMethod(command) != null) manager.gameObject.SendMessage(command, number);
        else if (command != "") Console.WriteLine("no button " + command);
        return Step();
    }

    /// <summary>
    /// Dropping held keys after the frame makes a key press last a single frame.
    /// </summary>
    static string Step()
    {
        SceneManager.PlayFrame(Frame);
        Input.heldKeys.Clear();
        var screen = Screen();
        Console.WriteLine(screen);
        return screen;
    }

    /// <summary>What the screen shows: the scene, open panels with their texts, cars and levels.</summary>
    public static string Screen()
    {
        var parts = new List<string> { SceneManager.GetActiveScene().name };
        // A panel prints as its name, then its labels, as in play: time 01 : 30, bumps 0 / 2; a
        // panel without labels prints its name alone.
        foreach (var (panel, texts) in panels.Where(p => p.panel.activeSelf))
            parts.Add(panel.name + string.Concat(texts.Select((t, i) => (i == 0 ? ": " : ", ") + t.gameObject.name + " " + t.text)));
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            parts.Add("car " + Array.FindIndex(menu.veichles, c => c.activeSelf)
                + (menu.buyBtn.activeSelf ? ", buy " + menu.buyBtn.GetComponent<Image>().sprite?.name : "")
                + (menu.selectBtn.activeSelf ? ", select" : ""));
            // Active locks are printed 1-based, so lock 0 reads as 1.
            parts.Add("locks on levels" + string.Concat(menu.levelLocks.Select((l, i) => l.activeSelf ? " " + (i + 1) : "")));
        }
        else
        {
            int car = Array.FindIndex(loader.veichles, c => c.activeSelf);
            // Math.Max falls back to car 0's settings when no car is active, while the text still
            // reads car -1.
            var settings = loader.veichles[Math.Max(car, 0)].GetComponent<RCC_CarControllerV3>().RCCSettings;
            parts.Add($"car {car}: wheel {settings.useSteeringWheelForSteering}, accelerometer {settings.useAccelerometerForSteering}");
            parts.Add("levels" + string.Concat(loader.levels.Select((l, i) => l.activeSelf ? " " + i : "")));
        }
        return string.Join(" | ", parts);
    }

    static GameObject Panel(string name, params Text[] texts)
    {
        var panel = new GameObject(name);
        panels.Add((panel, texts));
        return panel;
    }

    static Text Label(string name) => new GameObject(name).AddComponent<Text>();

    static GameObject[] Objects(string name, int count, bool active) => Enumerable.Range(0, count).Select(i =>
    {
        var o = new GameObject($"{name} {i}");
        o.SetActive(active);
        return o;
    }).ToArray();

    /// <summary>
    /// Runs inside PlayFrame after the old scene's objects are dropped, so everything made here
    /// belongs to the new scene.
    /// </summary>
    static void BuildMainMenu()
    {
        panels.Clear();
        var m = menu = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        m.mainmenuPanel = Panel("main");
        m.carSelectionPanel = Panel("car selection", m.totalCashCarPanel = Label("cash"));
        m.levelSelectionPanel = Panel("level selection", m.totalCashLevelPanel = Label("cash"));
        m.loadingPanel = Panel("loading", m.LoadingText = Label("loading"));
        m.levelLocks = Objects("lock", 4, true);
        m.veichles = Objects("car", 5, false);
        m.veichles[0].SetActive(true);
        // The four price sprites carry the prices of cars 1 to 4; the tests read them through the
        // buy button.
        m.carPrice = [0, 2, 4, 6, 8];
        m.priceImage = new[] { 2, 4, 6, 8 }.Select(p => new Sprite { name = "price " + p }).ToArray();
        m.buyBtn = new GameObject("buy");
        m.buyBtn.AddComponent<Image>();
        m.buyBtn.SetActive(false);
        m.selectBtn = new GameObject("select");
    }

    static void BuildGame()
    {
        panels.Clear();
        var g = game = new GameObject("GameManager").AddComponent<GameManager>();
        // Indexed by level: level 1 gets 90 seconds and 2 bumps, shown as 01 : 30 and 0 / 2.
        g.levelTime = [60, 90, 120, 150, 180];
        g.speedBumps = [1, 2, 3, 4, 5];
        g.PlayModePanel = Panel("play", g.timeText = Label("time"), g.speedBumpText = Label("bumps"));
        g.pausePanel = Panel("pause", g.totalCashPause = Label("cash"), g.passSpeedBumpPaue = Label("bumps"), g.totalTimePause = Label("time"));
        g.missionFailedPanel = Panel("mission failed", g.totalCashFail = Label("cash"), g.passSpeedBumpFail = Label("bumps"), g.totalTimeFail = Label("time"));
        g.missionCompletePanel = Panel("mission complete", g.totalCahComplete = Label("cash"), g.passSpeedBumpComplete = Label("bumps"), g.totalTimeComplete = Label("time"));
        g.ratePanel = Panel("rate us");
        g.ratePanel.SetActive(false);
        loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        loader.levels = Objects("level", 5, false);
        bumps = Objects("bump", 5, true);
        foreach (var bump in bumps)
        {
            bump.AddComponent<SpeedBreakerTrigger>();
            bump.AddComponent<BoxCollider>();
        }
        loader.veichles = Objects("car", 5, false);
        foreach (var car in loader.veichles)
        {
            // The tag is how the bump command finds the active car.
            car.tag = "Player";
            car.AddComponent<RCC_CarControllerV3>();
            car.AddComponent<BoxCollider>();
        }
    }
}
