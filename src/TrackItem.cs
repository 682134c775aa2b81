using UnityEngine;

/// <summary>
/// Anything placed on a track: a vehicle, an obstacle, a pickup or a checkpoint.
/// </summary>
public class TrackItem : MonoBehaviour
{
	/// <summary>
	/// How near another item of the same track may be to one placed with moveAwayFromOthers.
	/// </summary>
	public const float MIN_ITEM_GAP = 1.5f;
	
	public Track track;
	public int nodeIndex;
	public float normSegProgress;
	public float collisionRadiusSquared;
	
	/// <summary>
	/// Places the item facing along the track; a null track keeps its own. With moveAwayFromOthers it
	/// is nudged on until no other item of that track is within MIN_ITEM_GAP.
	/// </summary>
	public virtual void SetPos(int nodeIndex, float normSegProgress, Track track = null, bool moveAwayFromOthers = false)
	{
		if (track != null)
		{
			this.track = track;
		}
		this.nodeIndex = nodeIndex;
		this.normSegProgress = normSegProgress;
		UpdatePos();
		
		while (moveAwayFromOthers && TrackManager.Instance.items.Exists(item => item != this && item.track == this.track
			&& MathHelper.DistanceSquared(item.transform.position, transform.position) < MIN_ITEM_GAP * MIN_ITEM_GAP))
		{
			this.track.IncSegDist(ref this.normSegProgress, ref this.nodeIndex, MIN_ITEM_GAP);
			UpdatePos();
		}
	}
	
	protected virtual void UpdatePos()
	{
		Vector3 from = track.nodes[nodeIndex];
		Vector3 to = track.nodes[MathHelper.Wrap(nodeIndex + 1, 0, track.nodes.Length)];
		transform.position = Vector3.Lerp(from, to, normSegProgress);
		transform.rotation = Quaternion.Euler(Vector3.up * Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg);
	}
}
