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
    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one and leaves no
    /// objects from an earlier test in the static world.
    /// </summary>
    public GameTests()
    {
        Scenes.Register();
        Host.Reset();
    }

    static void Start(string scene)
    {
        // Stepping one frame after loading means every test starts on a scene that has already run
        // a frame.
        Host.Load(scene);
        Host.Step(1);
    }

    /// <summary>
    /// Captures standard output, or standard error when errors is true, for the duration of run.
    /// The finally block puts both streams back even when run throws, so a failed assertion does
    /// not leave later tests writing into this writer.
    /// </summary>
    static string Output(Action run, bool errors = false)
    {
        var (oldOut, oldError) = (Console.Out, Console.Error);
        var writer = new StringWriter();
        if (errors) Console.SetError(writer); else Console.SetOut(writer);
        try { run(); }
        finally { Console.SetOut(oldOut); Console.SetError(oldError); }
        return writer.ToString();
    }

    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    /// <summary>
    /// The condition is checked before each step, so one already true costs no frames. The default
    /// of 500 frames is 10 game seconds at 0.02 s a frame, with throttle held throughout.
    /// </summary>
    static void StepUntil(Func<bool> done, int frames = 500)
    {
        for (int i = 0; i < frames && !done(); i++) Host.Step(1, "Vertical");
        Assert.True(done());
    }

    [Fact]
    public void Settings_LoadKeepsFieldsTheFileLacks_SaveWritesBackWhereLoaded()
    {
        // GameConfig.instance is shared with later tests, so its public fields are snapshotted
        // here and written back in finally.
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
            // The space after the colon matches indented JSON; compact output would give
            // "musicVolume":0.5, so Save is expected to write with prettyPrint.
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
        // Maps each waypoint to its distance along the chain from the player's first point. Only
        // nextPoints[0] is followed, so branches are ignored.
        var along = new Dictionary<Waypoint, float> { [player.currentWaypoint] = 0 };
        for (var point = player.currentWaypoint; point.nextPoints.Count > 0; point = point.nextPoints[0])
        {
            var next = point.nextPoints[0];
            along[next] = along[point] + Vector3.Distance(point.transform.position, next.transform.position);
            // A waypoint's parent transform is taken as its road piece, and each piece is listed
            // once in the order it is first met.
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
        // Equal counts mean no grid cell appears in two pieces.
        Assert.Equal(cells.Count, cells.Distinct().Count());

        var near = generator.GetNearWaypoint(100);
        // Any waypoint at the minimum distance from 100 passes, so ties between waypoints are
        // allowed.
        Assert.Equal(along.Values.Min(d => Math.Abs(d - 100)), Math.Abs(along[near] - 100), 3);

        // A goal that can only overlap the start piece fails every try: the start stays, the course ends there.
        Host.Load("game");
        RoadGenerator.instance.roadCount = 2;
        // The goal piece's first connection is moved so the goal can only overlap the start piece.
        // The next line expects exactly one FAIL line on standard error within 10 frames.
        RoadGenerator.instance.goalRoadPrefab.GetComponent<Road>().connections[0].localPosition = new Vector3(16, 0, 32);
        Assert.Equal("FAIL" + Environment.NewLine, Output(() => Host.Step(10), errors: true));
        Assert.Same(UnityEngine.Object.FindObjectsOfType<Road>().Single(), Player.instance.currentRoad);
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
        // 25 frames without throttle is half a second, and speed falls from 8 to 7, so it loses
        // about 2 per second.
        Assert.Equal(7f, player.speed, 1);

        float yaw = player.transform.rotation.eulerAngles.y;
        Host.Step(25, "Horizontal=1");
        // Holding the axis at 1 for 25 frames, half a second, turns the bike 45 degrees.
        Assert.Equal(45f, player.transform.rotation.eulerAngles.y - yaw, 1);

        player.maxSpeed = 9;
        Host.Step(50, "Vertical", "Horizontal=-1");
        // With throttle held for a second, speed reaches the lowered maxSpeed and stays exactly
        // there.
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
        // The five NPCs start within the spawn waypoint's radius, plus 0.5, of the waypoint
        // nearest one groupSpacing along the course.
        Assert.All(first, n => Assert.True(Vector3.Distance(n.transform.position, spawn.transform.position) < spawn.radius + 0.5f));
        var targets = first.Select(n => n.nextPoint).ToList();

        StepUntil(() => manager.npcList.Count > 5);
        Assert.Equal(10, manager.npcList.Count);
        // The second group belongs at 2 × groupSpacing. It appears once the player is between
        // spawnDistance − 1 and spawnDistance behind that point; the one-unit band allows for the
        // distance covered per frame.
        Assert.InRange(2 * manager.groupSpacing - Player.instance.roadPosition, manager.spawnDistance - 1, manager.spawnDistance);
        Host.Step(100);
        // After 100 more frames, two seconds, no NPC of the first group still targets its first
        // waypoint.
        Assert.All(first, n => Assert.DoesNotContain(n.nextPoint, targets));

        // The course's last waypoint has no next point: a group spawned there heads for it.
        var last = spawn;
        while (last.nextPoints.Count > 0) last = last.nextPoints[0];
        // The group is built directly, not through the manager, to reach the end of the course
        // without riding there.
        var group = new NPCGroup();
        group.Spawn(manager.npcPrefab, last);
        Assert.All(group.npcList, n => Assert.Same(last, n.nextPoint));
    }

    [Fact]
    public void Kick_PushesAnNpcInReachOnly_ItDriftsIntoTheWallAndWrecks()
    {
        Start("game");
        var player = Player.instance;
        var npc = NPCManager.instance.npcList[0];
        // Riding beside the player, to the end of the start piece.
        npc.nextPoint = player.currentWaypoint.nextPoints[0];
        npc.nextPosition = npc.nextPoint.transform.position;
        npc.transform.position = player.transform.position + player.transform.right * 5;
        // At 5 units to the side the kick is out of reach: no impact sound and no sideways speed.
        Assert.DoesNotContain("KICK_Impact", Output(() => Host.Step(1, "Fire2")));
        Assert.Equal(0f, npc.velocity.x);

        npc.transform.position = player.transform.position + player.transform.right * 2;
        // This frame releases the button. The next Fire2 then counts as a new press, since a
        // button-down needs the button absent in the previous frame.
        Host.Step(1);
        var heard = Output(() => Host.Step(1, "Fire2"));
        Assert.Contains("[sound] KICK_Swing", heard);
        Assert.Contains("[sound] KICK_Impact", heard);
        // The NPC keeps at least 90% of kickPower sideways after the frame it is kicked in.
        Assert.InRange(npc.velocity.x, 0.9f * player.kickPower, player.kickPower);

        Host.Step(100);
        Assert.DoesNotContain(npc, NPCManager.instance.npcList);
    }

    [Fact]
    public void Crash_SoftHitHolds_HardHitThrowsTheRiderAndFails()
    {
        Start("game");
        var player = Player.instance;
        var bike = player.GetComponent<Rigidbody>();
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        player.maxSpeed = 3;
        // Heading 90 degrees points the bike along +x. 150 frames at maxSpeed 3 cover well over 22
        // units without leaving Playing.
        Host.Step(150, "Vertical");
        Assert.True(player.transform.position.x > 22);
        Assert.Equal(GameState.Playing, GameManager.instance.gameState);

        player.transform.position = new Vector3(12, 0, 10);
        player.transform.rotation = Quaternion.Euler(0, 60, 0);
        // The bike restarts at (12, 0, 10) turned to 60 degrees with a much higher speed cap,
        // aimed to hit hard enough to end the game.
        player.maxSpeed = 30;
        var heard = Output(() => StepUntil(() => GameManager.instance.gameState == GameState.GameOver));
        Assert.Contains("[sound] IMPACT_Generic_13 volume 0.80", heard);
        Assert.True(bike.useGravity && bike.velocity.magnitude > 1);
        var head = Camera.main.GetComponent<TPSCamera>().target;
        Assert.Equal("Head", head.name);
        Assert.Equal(Quaternion.Euler(0, 20, 0), head.localRotation);
        // Every body under the head's parent, the thrown rider, starts with the bike's velocity to
        // within 0.01.
        Assert.All(head.parent.GetComponentsInChildren<Rigidbody>(), rb => Near(bike.velocity, rb.velocity));

        var failed = UI.instance.failedCanvas;
        Assert.False(failed.isVisible);
        // The failed screen is hidden on the crash frame, shown 10 frames later and fully opaque
        // 20 frames after that.
        Host.Step(10);
        Assert.True(failed.isVisible);
        Host.Step(20);
        Assert.Equal(1f, failed.GetComponent<CanvasGroup>().alpha);
        Assert.True(player.rider == null);
        Assert.False(UI.instance.goalCanvas.isVisible);
    }

    [Fact]
    public void Crash_NpcLeavesTheList_PropsPastMaxPropsGoOldestFirst()
    {
        Start("game");
        var config = GameConfig.instance;
        int maxProps = config.maxProps;
        // With room for only two props, a third crash prop pushes out the oldest first. The limit
        // is restored in finally because the config is shared.
        config.maxProps = 2;
        try
        {
            var npcs = NPCManager.instance.npcList.ToList();
            npcs[0].OnCrashed();
            npcs[1].OnCrashed();
            Host.Step(1);
            // Two crashed NPCs leave five in the list down to three after one frame. The first is
            // destroyed, the second remains, and a single Head body is left.
            Assert.Equal(3, NPCManager.instance.npcList.Count);
            Assert.True(npcs[0] == null);
            Assert.True(npcs[1] != null);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), rb => rb.name == "Head");
        }
        finally
        {
            config.maxProps = maxProps;
        }
    }

    [Fact]
    public void Goal_TriggerClearsTheGame_ALaterCrashKeepsIt()
    {
        Start("game");
        var goal = UnityEngine.Object.FindObjectsOfType<GoalTrigger>()[0].transform.parent;
        var player = Player.instance;
        // Puts the player at local point (16, 0, 16) of the goal piece, facing the way the piece
        // faces.
        player.transform.position = goal.TransformPoint(new Vector3(16, 0, 16));
        player.transform.rotation = goal.rotation;
        StepUntil(() => GameManager.instance.gameState == GameState.GameClear);
        // The rider is thrown after the clear, and 30 more frames confirm a crash after the goal
        // does not turn the state to GameOver.
        StepUntil(() => player.rider == null);
        Host.Step(30);
        Assert.Equal(GameState.GameClear, GameManager.instance.gameState);
        Assert.True(UI.instance.goalCanvas.isVisible);
        Assert.False(UI.instance.failedCanvas.isVisible);
    }

    [Fact]
    public void Restart_AKeyPastASecondReloadsTheGame_EscapeQuits()
    {
        Start("game");
        var manager = GameManager.instance;
        var player = Player.instance;
        player.OnCrashed();
        // Half a second of keys after the crash is too early: the same player remains.
        Host.Step(25, "Space");
        Assert.Same(player, Player.instance);

        Host.Step(30);
        // 55 frames, 1.1 seconds, after the crash, a fresh press reloads the game. The old player
        // is destroyed, a new one exists and the manager instance carries over, back in Playing.
        Host.Step(1, "Space");
        Assert.True(player == null);
        Assert.True(Player.instance != null);
        Assert.Same(manager, GameManager.instance);
        Assert.Equal(GameState.Playing, manager.gameState);
        // The new player's current road is only set after one more frame.
        Host.Step(1);
        Assert.True(Player.instance.currentRoad != null);

        Host.Step(1, "Escape");
        Assert.True(Host.quitting);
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
            // Each 50 frames, one second, the cubes alternate between start + offset on odd loops
            // and their start on even ones, for five loops.
            for (int i = 0; i < cubes.Length; i++) Near(loop % 2 == 1 ? starts[i] + offset : starts[i], cubes[i].position);
        }
    }

    [Fact]
    public void Sequences_MoveTurnAndSquashThenYoyoFourTimes()
    {
        Start("Sequences");
        var target = Scenes.watched[0];

        // Checkpoints fall at 1 s, 2 s, 4 s and 10 s of the sequence: moved and turned, then
        // squashed to 0.2, then back home, then home again after the yoyos.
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
