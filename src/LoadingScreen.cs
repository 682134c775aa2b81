/*
 * On activation, reads a level name and an optional onLevelLoadComplete link from the location
 * data, starts the SceneLoader with a forced load, and hides the progress lights. Update lights
 * them as load progress rises, and OnSceneLoadComplete follows the stored link once.
 */
using LitJson;
using UnityEngine;


public class LoadingScreen : ScreenBase {

    private string _link = string.Empty;

    public SceneLoader sceneLoader;

    public GUIEd_Object[] lights;

	// Use this for initialization
	void Awake () {
        this.screen.onScreenActivated = OnScreenActivated;

	}

    void OnScreenActivated(JsonData locationData, string link, JsonData linkData) {
        Debug.LogWarning("LoadingScreen.OnScreenActivated!");
        JsonData levelName = locationData.TryGet("level");
        // The link is cleared so one from an earlier activation is not reused.
        _link = string.Empty;

        JsonData onLevelLoadComplete = locationData.TryGet("onLevelLoadComplete");
        if (onLevelLoadComplete != null) {
            _link = (string)onLevelLoadComplete;
            Debug.Log("link found! " + _link);
        }

        if (levelName != null) {
            string strLevelName = (string)levelName;
            Debug.Log("levelName = " + strLevelName);

            if (sceneLoader != null && !string.IsNullOrEmpty(strLevelName)) {
                sceneLoader.levelName = strLevelName;
                // This reloads the level even if it is already loaded.
                sceneLoader.forceLoadIfAlreadyLoaded = true;
                sceneLoader.AttemptLoadLevel();
            }
        }

        for (int i = 0; i < lights.Length; i++) {
            lights[i].visible = false;
        }
    }


    void OnSceneLoadComplete() {
        Debug.LogWarning("On Scene Load Complete: link == [" + _link + "]");
        sceneLoader.levelName = string.Empty;
        if (_link != string.Empty) {
            Facades<FlowFacade>.Instance.FollowLink(_link);
            // The link is cleared after use so it is followed only once.
            _link = string.Empty;
        }
    }

    // Update is called once per frame
    void Update () {
        if (sceneLoader.levelLoader != null) {
            for (int i = 0; i < lights.Length; i++) {
                // Light i shows once progress reaches i / count, so with 4 lights a progress of
                // 0.5 shows lights 0 to 2.
                lights[i].visible = sceneLoader.levelLoader.progress >= (float)i / lights.Length;
            }
        }

    }
}
