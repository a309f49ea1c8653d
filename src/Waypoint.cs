/*
 * A node in the road path graph. On Awake each waypoint adds itself to the prevPoints of its next
 * points, so the back links mirror the serialized forward links.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public float radius = 1.0f;

	public List<Waypoint> nextPoints = new List<Waypoint>();

	[HideInInspector]
	public List<Waypoint> prevPoints = new List<Waypoint>();

	private void Awake()
	{
		BuildConnection();
	}

	void BuildConnection()
	{
		for (int i = 0; i < nextPoints.Count; i++)
		{
			nextPoints[i].prevPoints.Add(this);
		}
	}

	void OnDrawGizmos()
	{

	}
}
