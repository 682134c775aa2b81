// The host: plays the engine's part so that the game runs headless. It builds what the engine's scene
// files would hold (the screens with their GUI, the Main and Game scenes, the prefabs), runs frames at a
// fixed step and reads typed commands, one a line, from standard input. Arguments key=value are the
// page's request parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Unlike the engine, whose frames follow the real clock, every frame here is exactly one
    /// sixtieth of a second, so game time moves only when a command runs frames.
    /// </summary>
    public const float FRAME_TIME = 1f / 60f;
    const int TRACK_NODES = 250;
    const float TRACK_RADIUS = 40f;
    static int buttonSlot;

    public static void Main(string[] args)
    {
        Boot(args);
        string line;
        // Input comes only from these typed lines, not from a mouse or keyboard; the end of
        // standard input or a quit line ends the run.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Command(line.Trim());
            }
            catch (Exception e)
            {
                // As the engine does, a failure is logged and the game goes on.
                Console.WriteLine(e.Message);
            }
        }
    }

    public static void Boot(params string[] args)
    {
        EngineLoop.Reset();
        RequestParameters.parameters.Clear();
        foreach (string arg in args)
        {
            string[] pair = arg.Split('=', 2);
            if (pair.Length == 2) RequestParameters.parameters[pair[0]] = pair[1];
        }
        Facades<FlowFacade>.Instance = new FlowFacade();
        new GameObject("Audio").AddComponent<AudioFacade>();
        BuildMainScreen();
        BuildLoadingScreen();
        BuildHUD();
        BuildPrefabs();
        Application.levels["Main"] = delegate { };
        Application.levels["Game"] = BuildGame;
        Application.LoadLevel("Main");
        Frame();
        Facades<FlowFacade>.Instance.Start();
    }

    /// <summary>wait SECONDS, press X Y, move X Y, release, click NAME, type TEXT, key [MOD+]KEY, show.</summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ');
        switch (words[0])
        {
        case "wait":
            for (int i = Mathf.CeilToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / FRAME_TIME - 0.01f); i > 0; i--) Frame();
            break;
        case "press":
        case "move":
            Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
            Input.mouseDown = (words[0] == "press");
            Input.mouseHeld |= Input.mouseDown;
            Frame();
            break;
        case "release":
            Input.mouseHeld = false;
            Input.mouseUp = true;
            Frame();
            break;
        case "click":
            Click(line.Substring(6));
            break;
        case "type":
            Input.inputString = line.Substring(5);
            Frame();
            break;
        case "key":
            KeyCode key = KeyCode.Return;
            foreach (string name in words[1].Split('+')) Input.keysHeld.Add(key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true));
            Input.keysDown.Add(key);
            // Only Return also gets a GUI key-down event, carrying a newline; other keys reach
            // Input alone, unlike the engine, which raises a GUI key event for every key pressed.
            if (key == KeyCode.Return) Event.current = new Event { type = EventType.keyDown, character = '\n' };
            Frame();
            Input.keysHeld.Clear();
            break;
        case "show":
            foreach (GUIEd_Object o in Shown()) Console.WriteLine(o.name + (o.guiText != "" ? ": " + o.guiText : "") + (o.alpha != 1f ? " (alpha " + o.alpha.ToString("0.00") + ")" : ""));
            foreach (string text in GUI.textFields) Console.WriteLine("text field: " + text);
            break;
        default:
            Console.WriteLine("unknown command: " + line);
            break;
        }
    }

    static void Frame()
    {
        EngineLoop.Frame(FRAME_TIME);
        Input.mouseDown = Input.mouseUp = false;
        Input.keysDown.Clear();
        Input.inputString = string.Empty;
        Event.current = new Event();
    }

    static List<GUIEd_Object> Shown()
    {
        List<GUIEd_Object> shown = new List<GUIEd_Object>();
        foreach (ScreenBase screen in Facades<FlowFacade>.Instance.screens)
        {
            foreach (GUIEd_Object o in screen.GetComponentsInChildren<GUIEd_Object>()) if (o.shown) shown.Add(o);
        }
        return shown;
    }

    static void Click(string name)
    {
        GUIEd_Object target = Shown().Find(o => o.name == name);
        if (target == null)
        {
            Console.WriteLine("nothing shown is called " + name);
            return;
        }
        Rect bounds = target.screenBounds;
        Command(string.Format(CultureInfo.InvariantCulture, "press {0} {1}", bounds.x + bounds.width / 2, Screen.height - bounds.y - bounds.height / 2));
        Command("release");
    }

    static T NewScreen<T>(string name) where T : ScreenBase
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        Facades<FlowFacade>.Instance.screens.Add(screen);
        return screen;
    }

    /// <summary>A laid-out GUI element; with a message it is a button, in a place of its own.</summary>
    static GUIEd_Object Gui(Component parent, string name, string message = null)
    {
        GUIEd_Object o = new GameObject(name).AddComponent<GUIEd_Object>();
        o.transform.parent = parent.transform;
        if (message != null)
        {
            o.gameObject.AddComponent<GUIEd_Input>().message = message;
            o.rect = new Rect(20 + buttonSlot % 8 * 120, 200 + buttonSlot / 8 % 6 * 60, 100, 50);
            buttonSlot++;
        }
        return o;
    }

    static GUIEd_Object[] Guis(Component parent, string name, int count)
    {
        GUIEd_Object[] all = new GUIEd_Object[count];
        for (int i = 0; i < count; i++) all[i] = Gui(parent, name + i);
        return all;
    }

    static void BuildMainScreen()
    {
        MainScreen main = NewScreen<MainScreen>("MainScreen");
        main.gui_truckUnlocked = Gui(main, "Truck", "OnTruckPressed_Unlocked");
        main.gui_gameButtons = new GUIEd_Object[] { Gui(main, "F1", "OnF1Pressed"), Gui(main, "Buggy", "OnBuggyPressed"), main.gui_truckUnlocked };
        main.gui_truckLocked = Gui(main, "TruckLocked");
        main.gui_codeTextArea = Gui(main, "CodeTextArea");
        main.gui_popup = Gui(main, "Popup");
        main.gui_popup_title = Gui(main.gui_popup, "PopupTitle");
        main.gui_popup_body = Gui(main.gui_popup, "PopupBody");
        Gui(main.gui_popup, "OK", "PopupOkClicked");
        main.gui_glow = Gui(main, "Glow");
        main.gui_ranks_F1 = Guis(main, "F1Star", 3);
        main.gui_ranks_Buggy = Guis(main, "BuggyStar", 3);
        main.gui_ranks_Truck = Guis(main, "TruckStar", 3);
    }

    static void BuildLoadingScreen()
    {
        LoadingScreen loading = NewScreen<LoadingScreen>("LoadingScreen");
        loading.sceneLoader = loading.gameObject.AddComponent<SceneLoader>();
        loading.lights = Guis(loading, "Light", 4);
    }

    static void BuildHUD()
    {
        HUD hud = NewScreen<HUD>("HUD");
        GUIEd_Object main = hud.gui_mainHud = Gui(hud, "MainHud");
        hud.gui_speedo = Gui(main, "Speedo");
        hud.gui_speedoText = Gui(hud.gui_speedo, "SpeedoText");
        hud.gui_distance = Gui(main, "Distance");
        hud.gui_distanceRecord = Gui(main, "Record");
        hud.gui_recordHighlight = Gui(hud.gui_distanceRecord, "RecordHighlight");
        hud.gui_pips = Guis(main, "Pip", 10);
        hud.gui_pickupMask = Gui(main, "PickupMask");
        Transform t = hud.gui_pickupMask.transform;
        foreach (string name in new string[] { "pickupReveal", "image anchor", "image" })
        {
            GameObject child = new GameObject(name);
            child.transform.parent = t;
            t = child.transform;
        }
        GUIEd_Object steer = hud.gui_tutorial_steer = Gui(hud, "SteerTutorial");
        hud.gui_tutorial_steer_left = Gui(steer, "SteerLeft");
        hud.gui_tutorial_steer_right = Gui(steer, "SteerRight");
        hud.gui_tutorial_steer_hand = Gui(steer, "SteerHand");
        hud.gui_tutorial_steer_pad = Gui(steer, "SteerPad");
        hud.gui_tutorial_steer_pad_left = Gui(hud.gui_tutorial_steer_pad, "SteerPadLeft");
        hud.gui_tutorial_steer_pad_right = Gui(hud.gui_tutorial_steer_pad, "SteerPadRight");
        GUIEd_Object pullback = hud.gui_tutorial_pullback = Gui(hud, "PullbackTutorial");
        hud.gui_tutorial_pullback_pointer = Gui(pullback, "PullbackPointer");
        hud.gui_tutorial_pullback_pointer_active = Gui(hud.gui_tutorial_pullback_pointer, "PullbackPointerActive");
        hud.gui_tutorial_pullback_hand = Gui(pullback, "PullbackHand");
        hud.gui_tutorial_pullback_mouse = Gui(pullback, "PullbackMouse");
        GUIEd_Object panel = hud.gui_pausePanel = Gui(hud, "PausePanel");
        Gui(panel, "Menu", "OnMenuPressed");
        Gui(panel, "Restart", "OnRestartPressed");
        hud.gui_pauseLinks = new GUIEd_Object[] { Gui(panel, "Cookies", "OnCookiesPressed"), Gui(panel, "Terms", "OnTermsPressed"), Gui(panel, "Privacy", "OnPrivacyPressed") };
        // In the top band of the screen, where a press does not steer.
        GUIEd_Object pause = Gui(hud, "Pause", "OnPausePressed");
        pause.rect = new Rect(Screen.width - 110, 10, 100, 50);
        pause.gameObject.AddComponent<PauseButton>();
    }

    static Transform Part(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.AddComponent<Renderer>();
        return go.transform;
    }

    static void Car(EVehicle type, float topSpeed, float size, float barrierHitSpeedMultiplier)
    {
        Vehicle car = new GameObject(type.ToString()).AddComponent<Vehicle>();
        car.topSpeed = topSpeed;
        car.size = size;
        car.barrierHitSpeedMultiplier = barrierHitSpeedMultiplier;
        car.idleLoop = type + "_idle";
        Part(car, "Body");
        Resources.Add(type.ToString(), car.gameObject);
    }

    static void BuildPrefabs()
    {
        Car(EVehicle.F1, 6.5f, 1f, 0.5f);
        Car(EVehicle.Buggy, 6f, 1.2f, 0.7f);
        Car(EVehicle.Truck, 5.5f, 1.5f, 1f);
        Obstacle obstacle = new GameObject("Obstacle").AddComponent<Obstacle>();
        obstacle.barrier = Part(obstacle, "Barrier");
        obstacle.barrier.gameObject.AddComponent<Tweener>();
        obstacle.boost = Part(obstacle, "Boost");
        Resources.Add("Obstacle", obstacle.gameObject);
        Pickup pickup = new GameObject("Pickup").AddComponent<Pickup>();
        pickup.model = Part(pickup, "Model");
        Resources.Add("Pickup", pickup.gameObject);
        Transform bits = new GameObject("BarrierBits").transform;
        for (int i = 0; i < 4; i++) Part(bits, "Bit" + i);
        Resources.Add("BarrierBits", bits.gameObject);
        GUISkin skin = new GUISkin();
        skin.styles["EnterCode"] = new GUIStyle();
        Resources.Add("EnterCodeSkin", skin);
    }

    /// <summary>The race: three lane loops, left to right, the camera and the game controller.</summary>
    static void BuildGame()
    {
        TrackManager trackManager = new GameObject("TrackManager").AddComponent<TrackManager>();
        trackManager.tracks = new Track[3];
        for (int lane = 0; lane < 3; lane++)
        {
            Track track = trackManager.tracks[lane] = new GameObject("Lane" + lane).AddComponent<Track>();
            track.nodes = new Vector3[TRACK_NODES];
            float radius = TRACK_RADIUS + (lane - 1) * TrackManager.LANE_WIDTH;
            for (int i = 0; i < TRACK_NODES; i++)
            {
                float angle = 2f * Mathf.PI * i / TRACK_NODES;
                track.nodes[i] = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius;
            }
        }
        new GameObject("VehicleCam").AddComponent<VehicleCam>();
        GameController controller = new GameObject("GameController").AddComponent<GameController>();
        controller.pullbackLine = new GameObject("PullbackLine").AddComponent<PullbackLine>();
        controller.pullbackLine.line = Part(controller.pullbackLine, "Line");
        controller.pullbackLine.line.renderer.sharedMaterial = new Material();
        controller.pullbackLine.gameObject.SetActive(false);
        controller.barrierLightMat = new Material();
        controller.speedBoostMat = new Material();
    }
}
