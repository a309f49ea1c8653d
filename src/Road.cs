/*
 * A road segment that owns two end waypoints in the path graph and a cell mask of the map area it
 * covers. Reverse swaps the forward and back links of the road's waypoints, so the road runs from
 * B to A. Append joins a following road by making this road's end waypoint also serve as that
 * road's start. CalculateGlobalGrid converts the local mask into cell indices of RoadGenerator's
 * map grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class Road : MonoBehaviour
{
	public Transform[] connections;

	[HideInInspector]
	public Transform nextConnection;

	[HideInInspector]
	public int directionType = 0;

	public Waypoint startWayPoint
	{
		get
		{
			if (directionType == 0)
			{
				return wayPointA;
			}
			else
			{
				return wayPointB;
			}
		}
	}

	public Waypoint endWayPoint
	{
		get
		{
			if (directionType == 0)
			{
				return wayPointB;
			}
			else
			{
				return wayPointA;
			}
		}
	}

	public void Reverse()
	{
		// A directionType of 1 swaps which end waypoint counts as start and which as end.
		directionType = 1;
		ReverseWayPoint();
	}

	void ReverseWayPoint()
	{
		List<Waypoint> list = new List<Waypoint>();

		_ReverseWayPoint(list, wayPointA);

		for (int i = 0; i < list.Count; i++)
		{
			var p = list[i].nextPoints;
			list[i].nextPoints = list[i].prevPoints;
			list[i].prevPoints = p;
		}
	}

	/// <summary>
	/// Walks depth-first along nextPoints. The Contains check skips waypoints already collected, so
	/// the walk ends even if the links loop.
	/// </summary>
	void _ReverseWayPoint(List<Waypoint> waypoints, Waypoint point)
	{
		if (point == null)
		{
			return;
		}

		if (waypoints.Contains(point) == false)
		{
			waypoints.Add(point);

			for (int i = 0; i < point.nextPoints.Count; i++)
			{
				_ReverseWayPoint(waypoints, point.nextPoints[i]);
			}
		}
	}

	public void Append(Road road)
	{
		// A road accepts a successor only while its end waypoint has no outgoing links.
		if (endWayPoint.nextPoints.Count != 0)
			return;

		var thisWayPoint = endWayPoint;

		var otherWaypoint = road.startWayPoint;

		// This end waypoint takes over the successors of the other road's start waypoint. The
		// waypoints after it now point back to it, so the two roads share a single waypoint at the
		// seam.
		thisWayPoint.nextPoints = otherWaypoint.nextPoints;

		foreach (var wp in otherWaypoint.nextPoints)
		{
			wp.prevPoints.Clear();
			wp.prevPoints.Add(thisWayPoint);
		}

		if (road.directionType == 0)
		{
			road.wayPointA = thisWayPoint;
		}
		else
		{
			road.wayPointB = thisWayPoint;
		}
	}

	[Header("WayPoints")]
	public bool oneWay;
	public Waypoint wayPointA;
	public Waypoint wayPointB;

	[HideInInspector]
	public bool[] editorGrid;
	[HideInInspector]
	public int gridRow = 1;
	[HideInInspector]
	public int gridCol = 1;

	[System.NonSerialized]
	public List<int> globalGrid = new List<int>();

	public void CalculateGlobalGrid()
	{
		globalGrid.Clear();

		for (int i = 0; i < gridRow; i++)
		{
			for (int j = 0; j < gridCol; j++)
			{
				// editorGrid is stored row by row, with gridCol cells in each row.
				if (editorGrid[gridCol * i + j] == false)
				{
					continue;
				}

				var roadSize = RoadGenerator.roadSize;

				int mapSize = RoadGenerator.mapSize;

				Vector3 pos = Vector3.zero;

				pos.x = j * roadSize + roadSize * 0.5f;
				pos.z = i * roadSize + roadSize * 0.5f;

				pos = transform.TransformPoint(pos);

				// The int cast truncates toward zero, so negative positions need the decrement
				// below. With roadSize 32 and mapSize 64, pos.x = -10 gives 0 + 32, which then
				// becomes cell 31.
				int convertedIndexX = ((int)(pos.x / roadSize)) + mapSize / 2;
				int convertedIndexY = ((int)(pos.z / roadSize)) + mapSize / 2;

				if (pos.x < 0)
				{
					convertedIndexX--;
				}

				if(pos.z < 0)
				{
					convertedIndexY--;
				}

				if (convertedIndexX < 0 || convertedIndexX >= mapSize || convertedIndexY < 0 || convertedIndexY >= mapSize)
				{
					continue;
				}

				globalGrid.Add(convertedIndexY * mapSize + convertedIndexX);
			}
		}
	}
}
