/*
 * Loads a prefab from Resources by the id's string form and returns a fresh instance, optionally
 * attached under or matched to a given transform. The generic overload returns a component from
 * that instance.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameResourceManager {
    private static Dictionary<string, GameObject> library = new Dictionary<string, GameObject>();

    public static GameObject Get(object id, Transform toCopy = null, bool isParent = false) {
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(id.ToString()));
        // With isParent the object becomes a child at zero local position and rotation. Otherwise
        // it copies the world position and rotation without being parented.
        if (toCopy) {
            if (isParent) {
                obj.transform.parent = toCopy;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localEulerAngles = Vector3.zero;
            }
            else {
                obj.transform.position = toCopy.transform.position;
                obj.transform.rotation = toCopy.transform.rotation;
            }

        }
        return obj;
    }

    public static TComponentOnObject Get<TComponentOnObject>(object id, Transform toCopy = null, bool isParent = false) where TComponentOnObject : Component {
        return Get(id, toCopy, isParent).GetComponent<TComponentOnObject>();
    }


}
