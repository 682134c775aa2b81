// Stand-in for the studio's in-house GUI editor objects: a laid-out element with text, visibility,
// alpha and a slide, and a button on it that sends its message up to its screen when clicked.
// Positions are in pixels with y up; screenBounds is in GUI pixels with y down.
using System.Collections.Generic;
using UnityEngine;

public class Slider
{
    public enum SlideMode { To }
}

public class GUIEd_Object : MonoBehaviour
{
    public string guiText = string.Empty;
    public bool visible = true;
    public float alpha = 1f;
    /// <summary>Where it was laid out.</summary>
    public Rect rect = new Rect(0, 0, 100, 50);
    float slideFromY;
    float slideToY;
    float slideStartTime;
    float slideTime = -1f;

    public Rect screenBounds
    {
        get { return new Rect(rect.x + transform.position.x, rect.y - transform.position.y, rect.width, rect.height); }
    }

    /// <summary>Visible, and so are its GUIEd parents, on an active screen and not slid off it.</summary>
    public bool shown
    {
        get
        {
            if (screenBounds.y + screenBounds.height <= 0 || screenBounds.y >= Screen.height) return false;
            for (Transform t = transform; t; t = t.parent)
            {
                GUIEd_Object o = t.GetComponent<GUIEd_Object>();
                if (o && !o.visible) return false;
            }
            return gameObject.activeInHierarchy;
        }
    }

    public void ResetPos()
    {
        slideTime = -1f;
        transform.localPosition = Vector3.zero;
    }

    /// <summary>Moves it to y over time; an x of -1 keeps its x.</summary>
    public void Slide(Slider.SlideMode mode, float x, float y, float time)
    {
        slideFromY = transform.position.y;
        slideToY = y;
        slideStartTime = Time.time;
        slideTime = time;
    }

    void Update()
    {
        if (slideTime < 0f) return;
        float t = Mathf.Clamp01((Time.time - slideStartTime) / slideTime);
        transform.position = new Vector3(transform.position.x, Mathf.Lerp(slideFromY, slideToY, t), 0);
        if (t >= 1f) slideTime = -1f;
    }
}

public class GUIEd_Input : MonoBehaviour
{
    static List<GUIEd_Input> overObjects = new List<GUIEd_Input>();
    /// <summary>The screen's method this button calls, set in the layout.</summary>
    public string message;

    public static void clearOverObjects()
    {
        overObjects.Clear();
    }

    void Update()
    {
        GUIEd_Object element = GetComponent<GUIEd_Object>();
        bool over = element.shown && element.screenBounds.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        if (Input.GetMouseButtonDown(0) && over)
        {
            overObjects.Add(this);
        }
        else if (Input.GetMouseButtonUp(0) && overObjects.Remove(this) && over)
        {
            SendMessageUpwards(message);
        }
    }
}
