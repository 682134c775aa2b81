using UnityEngine;

/// <summary>
/// One lane of the track: a closed loop of nodes. The lanes are parallel loops with the same node
/// count, so a node index means the same place in every lane.
/// </summary>
public class Track : MonoBehaviour
{
	public Vector3[] nodes;
	
	public int GetClosestNodeIndex(Vector3 pos)
	{
		int closest = 0;
		for (int i = 1; i < nodes.Length; i++)
		{
			if (MathHelper.DistanceSquared(nodes[i], pos) < MathHelper.DistanceSquared(nodes[closest], pos))
			{
				closest = i;
			}
		}
		return closest;
	}
	
	/// <summary>
	/// Walks a signed distance along the loop from a point normSegProgress of the way from nodeIndex
	/// to the next node, wrapping past either end.
	/// </summary>
	public void IncSegDist(ref float normSegProgress, ref int nodeIndex, float dist)
	{
		while (true)
		{
			float segLength = Vector3.Distance(nodes[nodeIndex], nodes[MathHelper.Wrap(nodeIndex + 1, 0, nodes.Length)]);
			float progress = normSegProgress + dist / segLength;
			if (progress >= 1f)
			{
				dist -= (1f - normSegProgress) * segLength;
				normSegProgress = 0f;
				nodeIndex = MathHelper.Wrap(nodeIndex + 1, 0, nodes.Length);
			}
			else if (progress < 0f)
			{
				dist += normSegProgress * segLength;
				normSegProgress = 1f;
				nodeIndex = MathHelper.Wrap(nodeIndex - 1, 0, nodes.Length);
			}
			else
			{
				normSegProgress = progress;
				return;
			}
		}
	}
	
	public float length
	{
		get
		{
			float total = 0f;
			for (int i = 0; i < nodes.Length; i++)
			{
				total += Vector3.Distance(nodes[i], nodes[MathHelper.Wrap(i + 1, 0, nodes.Length)]);
			}
			return total;
		}
	}
}
