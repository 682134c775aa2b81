/*
 * Draws a scrolling line of adjustable length behind its transform. The visible property switches
 * the whole object on or off.
 */
using UnityEngine;
using System;

public class PullbackLine : MonoBehaviour
{
	const float STRETCH_X = 1.5f;
	
	public Transform line;
	[NonSerialized]
	public float lineLength;

	bool _visible;
	
	void Update()
	{
		line.transform.localScale = new Vector3(line.transform.localScale.x, lineLength, 1);
		// Offsetting by half the length makes the line start at the origin and run backward along
		// z.
		line.transform.localPosition = new Vector3(0, 0.001f, line.transform.localScale.y * -0.5f);
		// With length 6 and width 2 this gives 2 texture repeats. Because sharedMaterial is used,
		// every user of the material changes.
		line.renderer.sharedMaterial.mainTextureScale = new Vector2(1, line.transform.localScale.y / line.transform.localScale.x / STRETCH_X);
		line.renderer.sharedMaterial.mainTextureOffset = new Vector2(1, -line.renderer.sharedMaterial.mainTextureScale.y - Time.time);
	}
	
	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			if (value == _visible)
			{
				return;
			}
			
			_visible = value;
			
			gameObject.SetActive(value);
		}
	}
}
