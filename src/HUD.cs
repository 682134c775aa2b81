/*
 * Drives the race HUD each frame from GameController and the player vehicle: distance and record
 * text, time pips and percentage, pickup bar, speedo shake, the two tutorials and a flashing
 * record highlight. Activation resets the layout and enables Update only after a short Invoke
 * delay, and deactivation cancels that pending call. GameController's paused setter shows the
 * pause panel through this class's paused setter. The pause, menu and restart handlers forward to
 * GameController.
 */
using UnityEngine;
using LitJson;

public class HUD : ScreenBase {

    private float timeAddTicker;

    public static HUD Instance;

    private const float TA_FADE_OUT_DELAY = 2f;
    private const float TA_FADE_OUT_TIME = 0.2f;
    private const float SPEEDO_MAX_TIME = 18f;
    private const float SPEEDO_SHAKE_SPEED = 8f;
    private const float SPEEDO_SHAKE_DECAY_TIME = 0.3f;
    private const float SPEEDO_SHAKE_MAGNITUDE = 20f;
    private const float TUTORIAL_TIME = 1.5f;
    private const float MAIN_HUD_HIDDEN_Y = 400;
    /// <summary>
    /// Being static, the steering tutorial stays off for later rounds once the player has changed
    /// lane.
    /// </summary>
    private static bool showSteerTutorial = true;

    private const float TUTORIAL_PULLBACK_DELAY = 4f;

    private float lastTimeAddedTime = float.NegativeInfinity;
    private float lastSpeedoShakeTime = float.NegativeInfinity;
    public GUIEd_Object gui_speedo;
    public GUIEd_Object gui_speedoText;
    public GUIEd_Object gui_distance;
    public GUIEd_Object gui_distanceRecord;

    public GUIEd_Object gui_tutorial_steer;
    public GUIEd_Object gui_tutorial_steer_left;
    public GUIEd_Object gui_tutorial_steer_right;
    public GUIEd_Object gui_tutorial_steer_hand;
    public GUIEd_Object gui_tutorial_steer_pad;
    public GUIEd_Object gui_tutorial_steer_pad_left;
    public GUIEd_Object gui_tutorial_steer_pad_right;

    public GUIEd_Object gui_tutorial_pullback;
    public GUIEd_Object gui_tutorial_pullback_pointer;
    public GUIEd_Object gui_tutorial_pullback_pointer_active;
    public GUIEd_Object gui_tutorial_pullback_hand;
    public GUIEd_Object gui_tutorial_pullback_mouse;
    public GUIEd_Object gui_pausePanel;
    public GUIEd_Object gui_pickupMask;

    public GUIEd_Object gui_mainHud;
    public GUIEd_Object gui_recordHighlight;

    public GUIEd_Object[] gui_pips;
    public GUIEd_Object[] gui_pauseLinks;

    private Transform pickupMask;

    private float _pipProgress;

    private float pipProgVel;

    private bool _mainHudVisible;
    bool activated = false;
    private bool ready = false;

    void Awake() {
        Instance = this;
        screen.onScreenActivated = OnScreenActivated;
        screen.onScreenDeactivated = OnScreenDeactivated;

        pickupMask = gui_pickupMask.transform.Find("pickupReveal/image anchor/image");
    }

    void OnScreenActivated(JsonData locationData, string link, JsonData linkData) {
        //Reset all the properties of the HUD ready for a restart
        ready = false;

        _mainHudVisible = false;
        gui_mainHud.ResetPos();
        // The HUD starts off-screen and slides in once mainHudVisible turns true.
        gui_mainHud.transform.position = Vector3.up * MAIN_HUD_HIDDEN_Y;



        // Update does nothing until Ready runs 0.2 s later.
        Invoke("Ready", TA_FADE_OUT_TIME);

        gui_pausePanel.visible = false;

        pickupMask.localScale = new Vector3(0f, 1f, 1f);

        gui_tutorial_pullback.visible = false;
        gui_tutorial_steer.visible = false;



        foreach (GUIEd_Object l in gui_pauseLinks) {
            l.gameObject.SetActive(false);
        }
    }

    void OnScreenDeactivated() {
        // This stops a pending Ready from running after the screen is left.
        CancelInvoke();
    }

    void Ready() {
        ready = true;
    }

    void Update() {
        if (!ready)
            return;

        // The setter only slides the HUD when the value changes.
        mainHudVisible = GameController.Instance.stage >= EStage.RACING;

        // Negative distance from the pullback shows as 0, and 7.5 shows as "007.50".
        gui_distance.guiText = Mathf.Max(Vehicle.player.distanceTraveled, 0).ToString("000.00");

        // This shows the larger of this run's distance and the personal best.
        gui_distanceRecord.guiText = (Vehicle.player.distanceTraveled > PlayerData.GetPersonalBest(PlayerData.playerVehicle)
            ? Vehicle.player.distanceTraveled.ToString("000.00")
            : PlayerData.GetPersonalBest(PlayerData.playerVehicle).ToString("000.00"));

        // Pips show time as a share of SPEEDO_MAX_TIME, so 9 s is 0.5.
        pipProgress = GameController.Instance.timeRemaining / SPEEDO_MAX_TIME;


        pickupMask.localScale = new Vector3(Vehicle.player.burnout > 0 
            ? Vehicle.player.burnout
            : Vehicle.player.pickupProgress, 1f, 1f);
        // This is the same share as a percent clamped to 100, so 9 s shows "050".
        gui_speedoText.guiText = Mathf.Round(100 * (Mathf.Clamp01(GameController.Instance.timeRemaining / SPEEDO_MAX_TIME))).ToString("000");

        // Warning flashes
        if (GameController.Instance.timeRemaining < 6f && GameController.Instance.timeRemaining > 0) {
            // timeRemaining*2 % 1 repeats every half second, so under 6 s the pips vanish for a
            // quarter second twice a second.
            if (((GameController.Instance.timeRemaining * 2f) % 1) < 0.5f) {
                pipProgress = 0.0f;
            }
        }

        // Shake shake shake, shake the speedo out!
        if (normSpeedoShake > 0) {
            // The speedo traces a circle at 8 turns a second, with a radius of up to 20 that
            // shrinks with normSpeedoShake.
            gui_speedo.transform.position = Vector3.up * Mathf.Cos(Time.time * Mathf.PI * 2 * SPEEDO_SHAKE_SPEED) * normSpeedoShake * SPEEDO_SHAKE_MAGNITUDE
                + Vector3.right * Mathf.Sin(Time.time * Mathf.PI * 2 * SPEEDO_SHAKE_SPEED) * normSpeedoShake * SPEEDO_SHAKE_MAGNITUDE;
        }

        if (GameController.Instance.runningTime > TUTORIAL_PULLBACK_DELAY && GameController.Instance.stage == EStage.INTRO) {
            gui_tutorial_pullback.visible = true;
            // The tutorial appears 4 s after the round starts if the stage is still INTRO; t
            // counts 1.5-second cycles.
            UpdateTutorial_Pullback((GameController.Instance.runningTime - TUTORIAL_PULLBACK_DELAY) / TUTORIAL_TIME);
        } else {
            gui_tutorial_pullback.visible = false;
        }

        // The steering tutorial shows from 0.5 s after the launch boost until the first lane
        // change.
        if (showSteerTutorial && GameController.Instance.stage == EStage.RACING && Time.time - GameController.Instance.initBoostTime > 0.5f) {
            gui_tutorial_steer.visible = true;
            UpdateTutorial_Steer((Time.time - GameController.Instance.initBoostTime - 0.5f) / TUTORIAL_TIME);
        } else {
            gui_tutorial_steer.visible = false;
        }


        // The highlight only flashes when this run beats a non-zero personal best.
        gui_recordHighlight.alpha = (Vehicle.player.distanceTraveled > PlayerData.GetPersonalBest(PlayerData.playerVehicle) 
            && PlayerData.GetPersonalBest(PlayerData.playerVehicle) > 0
            ? MathHelper.Wrap01(-Time.time * 2f)
            : 0f);
    }

    private void UpdateTutorial_Pullback(float t) {
        float ptrPos;
        // In each cycle the pointer is held at the top for the first quarter, moves down during
        // the middle half (the sine gives 0 at 0.25 and 1 at 0.75), then is held at the bottom.
        if ((t % 1) < 0.25f) {
            ptrPos = 0f;
        } else if ((t % 1) < 0.75f) {
            ptrPos = (1f - Mathf.Sin(t * Mathf.PI * 2)) * 0.5f;
        } else {
            ptrPos = 1f;
        }

        gui_tutorial_pullback_pointer.transform.position = Vector3.down * ptrPos * Screen.height * 0.5f;

        // Alpha peaks at 1.5 mid-cycle.
        float alpha = Mathf.Sin((t % 1) * Mathf.PI) * TUTORIAL_TIME;

        gui_tutorial_pullback_hand.visible = false;
        gui_tutorial_pullback_mouse.alpha = alpha;
        gui_tutorial_pullback_pointer_active.visible = (t % 1) > 0.25f && (t % 1) < 0.75f;

    }

    private void UpdateTutorial_Steer(float t) {
        // Left and right arrows get opposite alpha.
        float sinT = Mathf.Sin(t * Mathf.PI * 2) * 2;
        gui_tutorial_steer_left.alpha = sinT;
        gui_tutorial_steer_right.alpha = -sinT;
        gui_tutorial_steer_hand.visible = false;
        // The left pad shows in the first quarter of each cycle, and the right pad in the quarter
        // starting halfway through.
        gui_tutorial_steer_pad_left.visible = (t % 1) < 0.25f;
        gui_tutorial_steer_pad_right.visible = ((t + 0.5f) % 1) < 0.25f;

        if (Vehicle.player.changeLane != 0) {
            gui_tutorial_steer.visible = false;
            // This is cleared for good once the player changes lane.
            showSteerTutorial = false;
        }
    }

    public float timeRemaining_TimeAddTicker {
        get {
            return Mathf.Max(GameController.Instance.timeRemaining - timeAddTicker, 0);
        }
    }

    public bool paused {
        set {
            gui_pausePanel.visible = value;
        }
    }

    public void ShakeSpeedo() {
        lastSpeedoShakeTime = Time.time;
    }

    private float normSpeedoShake {
        get {
            // The value is 1 at the moment of the shake, about 0.707 after 0.15 s, and 0 from 0.3
            // s on.
            return Mathf.Sqrt(1f - Mathf.Clamp01((Time.time - lastSpeedoShakeTime) / SPEEDO_SHAKE_DECAY_TIME));
        }
    }

    private float pipProgress {
        get {
            return _pipProgress;
        }
        set {
            _pipProgress = value;
            for (int i = 0; i < gui_pips.Length; i++) {
                // Pip i shows when i < ceil(value × count), so with 10 pips a value of 0.45 shows
                // pips 0 to 4.
                gui_pips[i].visible = i < Mathf.Ceil(value * gui_pips.Length);
            }
        }
    }

    public bool mainHudVisible {
        get {
            return _mainHudVisible;
        }
        set {
            if (value == _mainHudVisible)
                return;

            _mainHudVisible = value;

            if (value) {
                // This slides the HUD into view, while hiding slides it to MAIN_HUD_HIDDEN_Y
                // instead.
                gui_mainHud.Slide(Slider.SlideMode.To, -1f, 0f, 0.1f);
            } else {
                gui_mainHud.Slide(Slider.SlideMode.To, -1f, MAIN_HUD_HIDDEN_Y, 0.1f);
            }
        }
    }

    void OnPausePressed() {
        GameController.Instance.paused = !GameController.Instance.paused;
    }

    void OnMenuPressed() {
        GameController.Instance.Quit(false);
    }

    void OnRestartPressed() {
        GameController.Instance.Quit(true);
    }

    void OnCookiesPressed() {
        Debug.LogError("OnCookiesPressed");
    }

    void OnTermsPressed() {
        Debug.LogError("OnTermsPressed");
    }

    void OnPrivacyPressed() {
        Debug.LogError("OnPrivacyPressed");
    }

}
