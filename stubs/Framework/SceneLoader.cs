// Stand-in for the studio's in-house scene loader, smasher and tweener.
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
    public string levelName;
    public bool forceLoadIfAlreadyLoaded;
    public AsyncOperation levelLoader;
    bool loading;

    /// <summary>Loads levelName in the background and sends OnSceneLoadComplete to this object when done.</summary>
    public void AttemptLoadLevel()
    {
        if (!forceLoadIfAlreadyLoaded && Application.loadedLevelName == levelName)
        {
            SendMessage("OnSceneLoadComplete");
            return;
        }
        levelLoader = Application.LoadLevelAsync(levelName);
        loading = true;
    }

    void Update()
    {
        if (loading && levelLoader.isDone)
        {
            loading = false;
            SendMessage("OnSceneLoadComplete");
        }
    }
}

/// <summary>Breaks an object into its pieces, which fly off, fall and are gone after a few seconds.</summary>
public class Smasher : MonoBehaviour
{
    const float LIFETIME = 3f;
    const float GRAVITY = 9.8f;
    Renderer[] pieces;
    Vector3[] velocities;
    float startTime;

    public static void Smash(GameObject source, Vector3 velocity, float randomForceMultiplierMin, float randomTorqueMultiplier, bool playSound)
    {
        Smasher smasher = source.AddComponent<Smasher>();
        smasher.startTime = Time.time;
        smasher.pieces = source.GetComponentsInChildren<Renderer>();
        smasher.velocities = new Vector3[smasher.pieces.Length];
        for (int i = 0; i < smasher.pieces.Length; i++)
        {
            smasher.velocities[i] = velocity * Random.Range(randomForceMultiplierMin, 1f);
        }
    }

    void Update()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            velocities[i] = velocities[i] + Vector3.down * GRAVITY * Time.deltaTime;
            pieces[i].transform.position = pieces[i].transform.position + velocities[i] * Time.deltaTime;
        }
        if (Time.time - startTime > LIFETIME) Destroy(gameObject);
    }
}

/// <summary>Plays its one tween: its object turns to angles over time.</summary>
public class Tweener : MonoBehaviour
{
    public Vector3 angles = new Vector3(90, 0, 0);
    public float time = 0.3f;
    float startTime = float.NegativeInfinity;

    public void Go()
    {
        startTime = Time.time;
    }

    public void Reset()
    {
        startTime = float.NegativeInfinity;
        transform.localEulerAngles = Vector3.zero;
    }

    void Update()
    {
        if (startTime > float.NegativeInfinity) transform.localEulerAngles = angles * Mathf.Clamp01((Time.time - startTime) / time);
    }
}
