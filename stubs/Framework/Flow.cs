// Stand-in for the studio's in-house framework: screens and the flow between them. The flow is data,
// Flow.json beside the game: a start location and locations, each with its screen, its links and its
// own keys.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class FlowScreen
{
    public Action<JsonData, string, JsonData> onScreenActivated;
    public Action onScreenDeactivated;
}

public class ScreenBase : MonoBehaviour
{
    public FlowScreen screen = new FlowScreen();
}

/// <summary>The one instance of each facade.</summary>
public static class Facades<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = new T()); }
        set { instance = value; }
    }
}

public class FlowFacade
{
    public List<ScreenBase> screens = new List<ScreenBase>();
    JsonData locations;
    string current;

    /// <summary>Reads the flow and shows its start location.</summary>
    public void Start()
    {
        JsonData flow = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Flow.json")));
        locations = flow["locations"];
        GoTo((string)flow["start"], null);
    }

    public void FollowLink(string link)
    {
        GoTo((string)locations[current]["links"][link], link);
    }

    void GoTo(string location, string link)
    {
        if (current != null)
        {
            ScreenBase from = ScreenOf(current);
            if (from.screen.onScreenDeactivated != null) from.screen.onScreenDeactivated();
            from.gameObject.SetActive(false);
        }
        current = location;
        ScreenBase to = ScreenOf(location);
        to.gameObject.SetActive(true);
        to.screen.onScreenActivated(locations[location], link, null);
    }

    ScreenBase ScreenOf(string location)
    {
        return screens.Find(s => s.GetType().Name == (string)locations[location]["screen"]);
    }
}

public static class JsonDataExtensions
{
    /// <summary>The value under key, or null when it is absent.</summary>
    public static JsonData TryGet(this JsonData data, string key)
    {
        return data.ContainsKey(key) ? data[key] : null;
    }
}

/// <summary>The page's query parameters; here the program's arguments written key=value.</summary>
public static class RequestParameters
{
    public static Dictionary<string, string> parameters = new Dictionary<string, string>();

    public static bool HasKey(string key) { return parameters.ContainsKey(key); }
    public static string GetValue(string key) { return parameters[key]; }
}
