/*
 * Drives the main menu screen. On activation it hides any popup, checks for an unlock arriving via
 * a request parameter or the static combiJustUnlocked flag, refreshes the rank stars and truck
 * graphics, schedules the music and loads the code-entry skin. While the truck is locked, OnGUI
 * draws a code text field, and Return or newline submits it through OnCodeEnterPressed, which
 * either unlocks the truck or shows a failure popup. ShowPopup sets the popup text at once but may
 * reveal it later, and revealing it disables input on the game buttons until HidePopup runs.
 */
using UnityEngine;
using LitJson;

public class MainScreen : ScreenBase
{
	public GUIEd_Object gui_truckLocked;
	public GUIEd_Object gui_truckUnlocked;
	public GUIEd_Object gui_codeTextArea;
	
	public GUIEd_Object gui_popup;
	public GUIEd_Object gui_popup_title;
	public GUIEd_Object gui_popup_body;
	
	public GUIEd_Object gui_glow;

	public GUIEd_Object[] gui_ranks_F1;
	public GUIEd_Object[] gui_ranks_Buggy;
	public GUIEd_Object[] gui_ranks_Truck;
	public GUIEd_Object[] gui_gameButtons;
	
	const string TRUCK_CODE = "SU54NN3";
	const string UNLOCK_REF_KEY = "ref";
	const string UNLOCK_REF_VALUE = "combi";
		
	string codeInputText = string.Empty;
	GUISkin enterCodeSkin;
	GUIStyle enterCodeStyle;
	float glowVel;
		
	void Awake()
	{
		screen.onScreenActivated = OnScreenActivated;
		screen.onScreenDeactivated = OnScreenDeactivated;
	}
	
	/// <summary>
	/// Only read and cleared in this class, so its unlock popup appears once per time it is set
	/// true.
	/// </summary>
	public static bool combiJustUnlocked = false;
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		HidePopup();
		
		// if came from url with unlock code
		if (!PlayerData.isTruckUnlocked && RequestParameters.HasKey(UNLOCK_REF_KEY) && RequestParameters.GetValue(UNLOCK_REF_KEY) == UNLOCK_REF_VALUE)
		{
			// Setting truckCodeEntered persists the unlock in PlayerPrefs, so isTruckUnlocked is
			// true next activation and this branch is skipped.
			TrackCombiUnlock("Link");
			
			PlayerData.truckCodeEntered = true;
			
			ShowPopup(Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_TITLE"),
			          Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_BODY"),
			          true);
		}
		
		// Placed after the link branch so a link unlock swaps the locked and unlocked graphics
		// straight away.
		truckUnlocked = PlayerData.isTruckUnlocked;
		
		UpdateStars(gui_ranks_F1, EVehicle.F1);
		UpdateStars(gui_ranks_Buggy, EVehicle.Buggy);
		UpdateStars(gui_ranks_Truck, EVehicle.Truck);
		
		// Starts the glow from zero so Update eases it up toward the music level.
		gui_glow.alpha = 0f;
		
		// CancelInvoke on deactivation drops this if the screen is left within 0.5 seconds, and it
		// also drops any pending delayed popup.
		Invoke("StartMusic", 0.5f);
		
		if (combiJustUnlocked)
		{
			TrackCombiUnlock("Races");
			
			combiJustUnlocked = false;
			
			ShowPopup(Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_TITLE"),
			          Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_BODY"),
			          true);
		}

		// The font is sized to 80% of the text area height, so a 50-pixel-high area gives a
		// 40-pixel font.
		enterCodeSkin = (GUISkin)Resources.Load("EnterCodeSkin");
		enterCodeStyle = enterCodeSkin.GetStyle("EnterCode");
		enterCodeStyle.fontSize = (int)(gui_codeTextArea.screenBounds.height * 0.8f);
	}

	void OnScreenDeactivated()
	{
		CancelInvoke();
	}
	
	void StartMusic()
	{
		AudioFacade.Instance.StartMusic("mu_racer_theme", 0f, true, 1f);
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return) && !PlayerData.isTruckUnlocked)
		{
			OnCodeEnterPressed();
		}
		
		// glowVel carries the SmoothDamp velocity between frames, with a smoothing time of 0.1
		// seconds.
		gui_glow.alpha = Mathf.SmoothDamp(gui_glow.alpha, AudioFacade.Instance.musicLevel, ref glowVel, 0.1f);
	}
	
	void UpdateStars(GUIEd_Object[] stars, EVehicle vehicle)
	{
		for (int i = 0; i < stars.Length; ++i) 
		{
			// GetRank returns -1 below the first threshold, so star i shows when rank >= i. An F1
			// best of 320 gives rank 1, showing stars 0 and 1. All truck stars stay hidden while
			// the truck is locked.
			stars[i].visible = ((PlayerData.GetRank(vehicle, PlayerData.GetPersonalBest(vehicle)) >= i) && 
					!(vehicle == EVehicle.Truck && !PlayerData.isTruckUnlocked));
		}
	}
	
	/// <summary>
	/// Write-only, because lock state is always read from PlayerData.
	/// </summary>
	bool truckUnlocked
	{
		set
		{
			gui_truckUnlocked.visible = value;
			gui_truckLocked.visible = !value;
			UpdateStars(gui_ranks_Truck, EVehicle.Truck);
		}
	}
	
	void StartGame(EVehicle vehicle)
	{
		Facades<TrackingFacade>.Instance.LogMetric(vehicle.ToString(), "Race", false);
		
		PlayerData.playerVehicle = vehicle;
		// Music fades over 0.5 seconds while the flow follows the "Game" link.
		AudioFacade.Instance.StopMusic(0.5f);
		Facades<FlowFacade>.Instance.FollowLink("Game");
	}
	
	void OnF1Pressed()
	{
		StartGame(EVehicle.F1);
	}
	
	void TrackCombiUnlock(string method)
	{
		// Logs two metrics, for example "UnlockedCode" as a custom metric plus "Code" under
		// "Unlocked Combi".
		Facades<TrackingFacade>.Instance.LogCustomMetric("Unlocked" + method);
		Facades<TrackingFacade>.Instance.LogMetric(method, "Unlocked Combi", false);
	}
	
	void OnBuggyPressed()
	{
		StartGame(EVehicle.Buggy);
	}
	
	void OnTruckPressed_Unlocked()
	{
		StartGame(EVehicle.Truck);
	}
	
	void OnCodeEnterPressed()
	{
		// don't react if a popup is visible
		if (gui_popup.visible)
		{
			return;
		}
		
		// Case-insensitive, because the input is upper-cased here and in OnGUI.
		if (codeInputText.ToUpper() == TRUCK_CODE)
		{
			TrackCombiUnlock("Code");
			PlayerData.truckCodeEntered = true;
			truckUnlocked = true;
			
			ShowPopup(Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_TITLE"),
			          Facades<LocalisationFacade>.Instance.GetString("UNLOCK.POPUP_BODY"),
			          true);
		}
		else
		{
			// A wrong code clears the field and shows its popup immediately, with no delay.
			codeInputText = string.Empty;
			
			AudioFacade.Instance.PlaySound("failure", null, 1f, 0f, false, 1f);
			
			ShowPopup(Facades<LocalisationFacade>.Instance.GetString("CODEFAIL.POPUP_TITLE"),
			          Facades<LocalisationFacade>.Instance.GetString("CODEFAIL.POPUP_BODY"),
			          false);
		}
	}
	
	void ShowPopup(string title, string body, bool delay = false)
	{
		gui_popup_title.guiText = title;
		gui_popup_body.guiText = body;
		
		if (delay)
		{
			// Called by method name, so renaming _ShowPopup breaks only the delayed path.
			Invoke("_ShowPopup", 0.75f);
		}
		else
		{
			_ShowPopup();
		}
	}
	
	void _ShowPopup()
	{
		gui_popup.visible = true;
	
		// disable input on background objects
		foreach (GUIEd_Object gui_object in gui_gameButtons)
		{
			// Every entry in gui_gameButtons must carry a GUIEd_Input component.
			gui_object.GetComponent<GUIEd_Input>().enabled = false;
		}
		GUIEd_Input.clearOverObjects();
	}
	
	void HidePopup()
	{
		gui_popup.visible = false;
		
		// enable input on background objects
		foreach (GUIEd_Object gui_object in gui_gameButtons)
		{
			gui_object.GetComponent<GUIEd_Input>().enabled = true;
		}
	}
	
	void PopupOkClicked()
	{
		HidePopup();
	}

	void OnGUI()
	{
		// Once the truck is unlocked, no field is drawn and newline is ignored.
		if (PlayerData.isTruckUnlocked)
		{
			return;
		}
		
		// The newline key event submits the code and returns before the field is drawn that frame.
		if (Event.current.type == EventType.keyDown && Event.current.character == '\n')
		{
			OnCodeEnterPressed();
			return;
		}

		GUI.skin = enterCodeSkin;
		// Input is capped at TRUCK_CODE.Length characters and upper-cased as typed.
		codeInputText = GUI.TextField(gui_codeTextArea.screenBounds, codeInputText, TRUCK_CODE.Length, enterCodeStyle).ToUpper();
	}
}
