/*
 * Runs in edit mode as well as play mode. On Start it strips the object's hierarchy: it removes
 * every other MonoBehaviour and every collider, sets skinned mesh bounds to a fixed size, and
 * deletes objects named "Jumper_Clutch_Posed". It then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PrefabStripper : MonoBehaviour {
	
	void Start () {
		
	
		MonoBehaviour[] childMonoBehaviors = GetComponentsInChildren<MonoBehaviour>();
		for(int i = childMonoBehaviors.Length - 1; i >= 0; --i)
		{
			if(childMonoBehaviors[i] == null) continue;
			// Skipped so that it destroys itself only at the end.
			if(childMonoBehaviors[i] == this) continue;
			
			DestroyImmediate(childMonoBehaviors[i]);
		}
		childMonoBehaviors = null;
		
		
		SkinnedMeshRenderer[] meshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int i = meshRenderers.Length - 1; i >= 0; --i)
		{
			if(meshRenderers[i] == null) continue;
			
			Bounds bounds = meshRenderers[i].bounds;
			// Keeps the bounds centre but fixes extents at one, giving a 2-unit box.
			bounds.extents = Vector3.one;
			meshRenderers[i].bounds = bounds;
		}
		meshRenderers = null;
		
		Collider[] colliders = GetComponentsInChildren<Collider>();
		for(int i = colliders.Length - 1; i >= 0; --i)
		{
			if(colliders[i] == null) continue;
			
			DestroyImmediate(colliders[i]);
		}
		colliders = null;
		

		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		List<GameObject> posedClutches = new List<GameObject>();
		for(int i = childTransforms.Length - 1; i >= 0; --i)
		{
			if(childTransforms[i] == null) continue;
			
			if(childTransforms[i].gameObject.name == "Jumper_Clutch_Posed")
			{
				posedClutches.Add(childTransforms[i].gameObject);
			}
		}
		// Matches are collected first and destroyed afterwards, in reverse order.
		for(int i = posedClutches.Count - 1; i >= 0; --i)
		{
			DestroyImmediate(posedClutches[i]);
		}
		childTransforms = null;
		
		DestroyImmediate(this);
	}
}
