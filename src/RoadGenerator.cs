/*
 * Builds a chain of roads from prefabs: a Start road first, a Goal road last and random roads
 * between. Each road is attached at the previous road's exit connection. A placement is rejected
 * if any of its cells is already taken in a flat occupancy grid of mapSize by mapSize cells. When
 * a road cannot be placed, recent roads are removed and generation continues from there. Start
 * passes the first road and its waypoint to the Player and then calls NPCManager.
 */
using UnityEngine;
using System.Collections.Generic;

public enum RoadType { Start, Goal, Normal }
public class RoadGenerator : MonoBehaviour
{
	public static RoadGenerator instance;

	/// <summary>
	/// roadSize is the number of world units per grid cell. mapSize is the number of cells per
	/// side, and the grid is centred on the world origin.
	/// </summary>
	public static float roadSize = 32;
	public static int mapSize = 64;

	[Header("Road Prefabs")]
	public GameObject[] roadPrefabs;
	public GameObject startRoadPrefab;
	public GameObject goalRoadPrefab;

	[Header("Settings")]
	public int roadCount = 10;

	List<Road> roads = new List<Road>();

	bool[] mapGrid;

	Player player;

	int currentRunningRoad;

	public float totalDistance { get; private set; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}

		mapGrid = new bool[mapSize * mapSize];

		for (int i = 0; i < mapSize; i++)
		{
			for (int j = 0; j < mapSize; j++)
			{
				mapGrid[i * mapSize + j] = false;
			}
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		if (roadPrefabs.Length == 0)
		{
			return;
		}

		GenerateRoad();

		player = Player.instance;
		player.currentRoad = roads[0];
		player.currentWaypoint = roads[0].wayPointA;

		NPCManager.instance.Create();
	}

	// Update is called once per frame
	void Update()
	{
		// The last road has no following road to look ahead to, so the counter stops at the last
		// placed road.
		if (currentRunningRoad < roads.Count - 1)
		{
			var nextWaypoint = roads[currentRunningRoad + 1].startWayPoint;

			float distance = Vector3.Distance(player.transform.position, nextWaypoint.transform.position);

			if (distance <= nextWaypoint.radius)
			{
				currentRunningRoad++;
			}
		}
	}

	public void GenerateRoad()
	{
		GenerateRoad(roadCount);
	}

	public void GenerateRoad(int count)
	{
		DestroyRoad();

		Road lastRoad = null;

		// failCount limits backtracking across the whole generation, while tryCount limits
		// attempts for a single road.
		int failCount = 32;

		for (int i = 0; i < count; i++)
		{
			Road resultRoad;

			// The counter is decremented after each attempt and the loop exits once it drops below
			// zero, so each road gets up to nine attempts.
			int tryCount = 8;

			bool generateFailed = true;

			while (true)
			{
				RoadType type = RoadType.Normal;

				if (i == 0)
				{
					type = RoadType.Start;
				}
				else if (i == count - 1)
				{
					type = RoadType.Goal;
				}

				resultRoad = CreateRandomRoad(lastRoad, type);

				if (resultRoad != null)
				{
					generateFailed = false;
					lastRoad = resultRoad;
				}

				tryCount--;

				if (generateFailed == false || tryCount < 0)
				{
					break;
				}
			}

			if (generateFailed)
			{
				// Backtrack by removing up to three of the most recent roads, never the Start road,
				// and freeing their grid cells, so the chain can take a different turn.
				int min = Mathf.Min(roads.Count - 1, 3);

				for (int k = 0; k < min; k++)
				{
					var last = roads[roads.Count - 1];

					foreach (var index in last.globalGrid)
					{
						mapGrid[index] = false;
					}

					Destroy(roads[roads.Count - 1].gameObject);
					roads.RemoveAt(roads.Count - 1);
					// Each removed road also steps i back. The extra decrement below cancels the
					// loop's increment. For example, a failure at i = 5 removes roads 2 to 4, and
					// the next placement is index 2.
					i--;
				}

				i--;

				lastRoad = roads[roads.Count - 1];
				// Append linked this road's end to the waypoints of the road that was just
				// destroyed. Clearing those links lets Append accept a new successor.
				lastRoad.endWayPoint.nextPoints.Clear();

				--failCount;

				// The 33rd failure ends generation, leaving a chain shorter than count.
				if (failCount < 0)
				{
					Debug.LogError("FAIL");
					break;
				}
			}
		}

		// Measures the path by following only nextPoints[0] at each waypoint, so any other
		// branches are not counted.
		Waypoint wp = roads[0].startWayPoint;

		 totalDistance = 0;
		while (true)
		{
			if (wp.nextPoints.Count == 0)
			{
				break;
			}

			totalDistance += Vector3.Distance(wp.transform.position, wp.nextPoints[0].transform.position);
			wp = wp.nextPoints[0];
		}
	}

	Road CreateRandomRoad(Road lastRoad, RoadType roadType)
	{
		int index = Random.Range(0, roadPrefabs.Length);

		Transform t;

		if(roadType == RoadType.Start)
		{
			t = Instantiate(startRoadPrefab).transform;
		}
		else if (roadType == RoadType.Goal)
		{
			t = Instantiate(goalRoadPrefab).transform;
		}
		else
		{
			t = Instantiate(roadPrefabs[index]).transform;
		}

		Road newRoad = t.GetComponent<Road>();

		if (lastRoad != null)
		{
			// A oneWay road always joins at connections[0]. Otherwise a coin flip picks the
			// joining end, and joining at connections[1] reverses the road's waypoints.
			int randomConnection = newRoad.oneWay == false ? Random.Range(0, 2) : 0;

			if (randomConnection == 0)
			{
				newRoad.nextConnection = newRoad.connections[1];
			}
			else
			{
				newRoad.nextConnection = newRoad.connections[0];
				newRoad.Reverse();
			}

			// diff is the road origin's offset from its joining connection. The new rotation turns
			// that connection to face the previous exit, using the 180° flip. The rotated offset
			// then places the origin so that the joining point sits on the exit.
			Vector3 diff = newRoad.transform.position - newRoad.connections[randomConnection].transform.position;

			Quaternion relativeRotation = Quaternion.Inverse(newRoad.connections[randomConnection].rotation) * newRoad.transform.rotation;

			newRoad.transform.position = lastRoad.nextConnection.transform.position;
			newRoad.transform.rotation = relativeRotation * Quaternion.Euler(0, 180, 0) * lastRoad.nextConnection.transform.rotation;
			diff = newRoad.transform.rotation * diff;

			newRoad.transform.position += diff;

			newRoad.CalculateGlobalGrid();

			foreach (var gridIndex in newRoad.globalGrid)
			{
				// The road is destroyed before Append runs, so a rejected road leaves the chain's
				// links unchanged.
				if (mapGrid[gridIndex])
				{
					Destroy(newRoad.gameObject);
					return null;
				}
			}

			lastRoad.Append(newRoad);
		}
		else
		{
			// The Start road is placed at the origin without an overlap check and always leaves
			// through connections[1].
			t.position = Vector3.zero;

			newRoad.CalculateGlobalGrid();
			newRoad.nextConnection = newRoad.connections[1];
		}

		foreach (var gridIndex in newRoad.globalGrid)
		{
			mapGrid[gridIndex] = true;
		}

		roads.Add(newRoad);

		return newRoad;
	}

	public void DestroyRoad()
	{
		for (int i = 0; i < roads.Count; i++)
		{
			Destroy(roads[i].gameObject);
		}

		roads.Clear();
	}

	public Waypoint GetNearWaypoint(float position)
	{
		if(roads.Count == 0)
		{
			return null;
		}

		var temp = roads[0].startWayPoint;

		float pos = 0;

		float minDistance = float.MaxValue;
		var result = roads[0].startWayPoint;

		while (temp != null)
		{
			// This equals |position - pos|, where pos is the path distance from the first waypoint
			// to temp. For waypoints at 0, 10 and 25 and a position of 18, the third waypoint wins
			// with a difference of 7.
			float distance = Mathf.Sqrt((position - pos) * (position - pos));

			if (minDistance > distance)
			{
				result = temp;
				minDistance = distance;
			}

			if (temp.nextPoints.Count != 0)
			{
				pos += Vector3.Distance(temp.transform.position, temp.nextPoints[0].transform.position); 
				temp = temp.nextPoints[0];
			}
			else
			{
				temp = null;
			}
		}

		return result;
	}

	void OnDrawGizmos()
	{
		if (mapGrid == null || mapGrid.Length == 0)
		{
			return;
		}

		Vector3 pos = Vector3.zero;

		for (int y = 0; y < mapSize; y++)
		{
			for (int x = 0; x < mapSize; x++)
			{
				if (mapGrid[y * mapSize + x])
				{
					Gizmos.color = Color.green;
				}
				else
				{
					Gizmos.color = Color.white;
					continue;
				}

				// mapSize / 2 is integer division and reverses the index mapping in
				// Road.CalculateGlobalGrid. With mapSize 64, cell 32 is centred at 1040 - 1024 =
				// 16.
				pos.x = x * roadSize + roadSize * 0.5f - mapSize / 2 * roadSize;
				pos.z = y * roadSize + roadSize * 0.5f - mapSize / 2 * roadSize;

				Gizmos.DrawWireCube(pos, new Vector3(roadSize - 0.5f, 1, roadSize - 0.5f));
			}
		}
	}
}
