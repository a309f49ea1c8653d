using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Steps the composed scenes through the stand-in loop, with input set as the host sets it.</summary>
public class GameTests
{
    public GameTests()
    {
        Scenes.Register();
        Host.Reset();
    }

    static void Start(string scene)
    {
        Host.Load(scene);
        Host.Step(1);
    }

    static string Output(Action run)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { run(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }

    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    static void StepUntil(Func<bool> done, int frames = 500)
    {
        for (int i = 0; i < frames && !done(); i++) Host.Step(1, "Vertical");
        Assert.True(done());
    }

    [Fact]
    public void Settings_LoadKeepsFieldsTheFileLacks_SaveWritesBackWhereLoaded()
    {
        var config = GameConfig.instance;
        var before = JsonUtility.ToJson(config, false);
        var path = Path.GetTempFileName();
        try
        {
            File.WriteAllText(path, "{\"soundVolume\": 0.25}");
            config.maxProps = 7;
            config.Load(path);
            Assert.Equal(0.25f, config.soundVolume);
            Assert.Equal(7, config.maxProps);

            config.musicVolume = 0.5f;
            config.Save();
            Assert.Contains("\"musicVolume\": 0.5", File.ReadAllText(path));
        }
        finally
        {
            JsonUtility.FromJsonOverwrite(before, config);
            File.Delete(path);
        }
    }

    [Fact]
    public void Course_ChainsRoadCountPiecesFromStartToGoal_NoCellTwice()
    {
        Start("game");
        var generator = RoadGenerator.instance;
        var player = Player.instance;

        // The pieces in course order, as the waypoint chain from the player's first point meets them.
        var roads = new List<Road>();
        var along = new Dictionary<Waypoint, float> { [player.currentWaypoint] = 0 };
        for (var point = player.currentWaypoint; point.nextPoints.Count > 0; point = point.nextPoints[0])
        {
            var next = point.nextPoints[0];
            along[next] = along[point] + Vector3.Distance(point.transform.position, next.transform.position);
            var road = next.transform.parent.GetComponent<Road>();
            if (!roads.Contains(road)) roads.Add(road);
        }

        Assert.Equal(generator.roadCount, roads.Count);
        Assert.Equal(generator.roadCount, UnityEngine.Object.FindObjectsOfType<Road>().Length);
        Assert.Same(roads[0], player.currentRoad);
        for (int i = 1; i < roads.Count; i++) Assert.Same(roads[i - 1].endWayPoint, roads[i].startWayPoint);
        Assert.Single(roads.Last().GetComponentsInChildren<GoalTrigger>());
        Assert.Equal(generator.totalDistance, along.Values.Max(), 3);

        var cells = roads.SelectMany(r => r.globalGrid).ToList();
        Assert.All(roads, r => Assert.NotEmpty(r.globalGrid));
        Assert.Equal(cells.Count, cells.Distinct().Count());

        var near = generator.GetNearWaypoint(100);
        Assert.Equal(along.Values.Min(d => Math.Abs(d - 100)), Math.Abs(along[near] - 100), 3);
    }

    [Fact]
    public void Riding_ThrottleDampingSteeringGroundAndDistance()
    {
        Start("game");
        var player = Player.instance;
        float start = player.roadPosition;
        var wheel = player.frontWheel.localRotation;

        Host.Step(50, "Vertical");
        Assert.Equal(8f, player.speed, 1);  // accelerlation 10 less damping 2, for a second
        Assert.Equal(0f, player.transform.position.y);
        Assert.True(player.roadPosition > start + 3);
        Assert.NotEqual(wheel, player.frontWheel.localRotation);

        Host.Step(25);
        Assert.Equal(7f, player.speed, 1);

        float yaw = player.transform.rotation.eulerAngles.y;
        Host.Step(25, "Horizontal=1");
        Assert.Equal(45f, player.transform.rotation.eulerAngles.y - yaw, 1);

        player.maxSpeed = 9;
        Host.Step(50, "Vertical", "Horizontal=-1");
        Assert.Equal(9f, player.speed);
    }

    [Fact]
    public void NpcTraffic_GroupsOfFiveSpawnAheadAndRideTheWaypoints()
    {
        Start("game");
        var manager = NPCManager.instance;
        var first = manager.npcList.ToList();
        Assert.Equal(5, first.Count);
        var spawn = RoadGenerator.instance.GetNearWaypoint(manager.groupSpacing);
        Assert.All(first, n => Assert.True(Vector3.Distance(n.transform.position, spawn.transform.position) < spawn.radius + 0.5f));
        var targets = first.Select(n => n.nextPoint).ToList();

        StepUntil(() => manager.npcList.Count > 5);
        Assert.Equal(10, manager.npcList.Count);
        Assert.InRange(2 * manager.groupSpacing - Player.instance.roadPosition, manager.spawnDistance - 1, manager.spawnDistance);
        Host.Step(100);
        Assert.All(first, n => Assert.DoesNotContain(n.nextPoint, targets));
    }

    [Fact]
    public void Basics_CubesMoveByTheOffsetAndBackForever()
    {
        Start("Basics");
        var cubes = Scenes.watched;
        var starts = cubes.Select(c => c.position).ToArray();
        var offset = new Vector3(-2, 2, 0);
        foreach (int loop in new[] { 1, 2, 3, 4, 5 })
        {
            Host.Step(50);
            for (int i = 0; i < cubes.Length; i++) Near(loop % 2 == 1 ? starts[i] + offset : starts[i], cubes[i].position);
        }
    }

    [Fact]
    public void Sequences_MoveTurnAndSquashThenYoyoFourTimes()
    {
        Start("Sequences");
        var target = Scenes.watched[0];

        Host.Step(50);
        Near(new Vector3(2, 2, 0), target.position);
        Assert.Equal(135f, target.rotation.eulerAngles.y, 2);
        Assert.Equal(1f, target.localScale.y, 3);

        Host.Step(50);
        Near(new Vector3(4, 2, 0), target.position);
        Assert.Equal(0.2f, target.localScale.y, 3);

        Host.Step(100);
        Near(Vector3.zero, target.position);
        Assert.Equal(1f, target.localScale.y, 3);

        Host.Step(300);
        Near(new Vector3(0, 0, 0), target.position);
        Assert.Equal(0f, target.rotation.eulerAngles.y, 2);
        Assert.Equal(1f, target.localScale.y, 3);
    }
}
