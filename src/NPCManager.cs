using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays NPC groups along the course and spawns each one as the player comes near.
/// </summary>
public class NPCManager : MonoBehaviour
{
    public static NPCManager instance;

    public GameObject npcPrefab;

    // Road distance between two groups
    public float groupSpacing = 64;

    // A group spawns once the player is this far from it along the road
    public float spawnDistance = 100;

    // Every NPC bike on the course that has not crashed
    public List<NPCBike> npcList = new List<NPCBike>();

    private List<NPCGroup> groups = new List<NPCGroup>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Called once the course exists. Groups stop a spacing short of the end, whose last waypoint
    /// has no next point to send the bikes to.
    /// </summary>
    public void Create()
    {
        groups.Clear();

        for (float position = groupSpacing; position < RoadGenerator.instance.totalDistance - groupSpacing; position += groupSpacing)
        {
            groups.Add(new NPCGroup { roadPosition = position });
        }
    }

    void Update()
    {
        foreach (var group in groups)
        {
            if (group.isSpawnd || group.roadPosition - Player.instance.roadPosition > spawnDistance)
            {
                continue;
            }

            group.Spawn(npcPrefab, RoadGenerator.instance.GetNearWaypoint(group.roadPosition));
            npcList.AddRange(group.npcList);
        }
    }
}
