// The scenes and prefabs that the editor would hold, composed in code: the game and the two tween
// demos. Clips are blank placeholders named as the sounds.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    /// <summary>The demo objects whose transforms the start writes out.</summary>
    public static Transform[] watched = new Transform[0];

    public static void Register()
    {
        Host.layers[0] = "Default";
        Host.layers[8] = "Ground";
        Host.scenes["game"] = Game;
        Host.scenes["Basics"] = Basics;
        Host.scenes["Sequences"] = Sequences;
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, float yaw = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    static BoxCollider Box(Transform parent, string name, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = Obj(name, parent).AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Waypoint Point(Transform road, float x, float z)
    {
        var point = Obj("Waypoint", road, x, 0, z).AddComponent<Waypoint>();
        point.radius = 4;
        return point;
    }

    /// <summary>
    /// A road piece one cell (32 units) in size: a straight one from the middle of the near edge to
    /// the far edge, or a corner that turns right to the middle of the right edge. The road is 16 wide.
    /// </summary>
    static Road Piece(Transform prefabs, string name, bool corner)
    {
        var road = Obj(name, prefabs).AddComponent<Road>();
        var t = road.transform;
        road.connections = new[] { Obj("Connection0", t, 16, 0, 0, 180).transform,
            corner ? Obj("Connection1", t, 32, 0, 16, 90).transform : Obj("Connection1", t, 16, 0, 32).transform };
        road.editorGrid = new[] { true };
        road.wayPointA = Point(t, 16, 0);
        road.wayPointB = corner ? Point(t, 32, 16) : Point(t, 16, 32);
        // The corner's middle point lies on the arc round the inner corner (32, 0).
        var middle = corner ? Point(t, 20.7f, 11.3f) : road.wayPointB;
        road.wayPointA.nextPoints.Add(middle);
        if (corner) middle.nextPoints.Add(road.wayPointB);
        Box(t, "Ground", new Vector3(16, -0.5f, 16), new Vector3(32, 1, 32)).gameObject.layer = LayerMask.NameToLayer("Ground");
        Box(t, "Wall", new Vector3(7, 1, 16), new Vector3(2, 2, 32));
        if (corner)
        {
            Box(t, "Wall", new Vector3(20, 1, 25), new Vector3(24, 2, 2));
            Box(t, "Wall", new Vector3(28, 1, 1), new Vector3(8, 2, 2));
            Box(t, "Wall", new Vector3(31, 1, 4), new Vector3(2, 2, 8));
        }
        else
        {
            Box(t, "Wall", new Vector3(25, 1, 16), new Vector3(2, 2, 32));
        }
        return road;
    }

    /// <summary>A bike with wheels and a rider whose bones the ragdoll shares by name.</summary>
    static T Bike<T>(string name, Transform parent, GameObject ragdoll) where T : Bike
    {
        var go = Obj(name, parent);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.freezeRotation = true;
        // Clear of the ground: the bike rides on the ground ray, not on its collider.
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.8f, 0);
        box.size = new Vector3(0.6f, 1, 2);
        var bike = go.AddComponent<T>();
        bike.frontWheel = Obj("FrontWheel", go.transform, 0, 0.35f, 0.7f).transform;
        bike.rearWheel = Obj("RearWheel", go.transform, 0, 0.35f, -0.7f).transform;
        bike.rider = Obj("Rider", go.transform, 0, 0.9f, 0).transform;
        var spine = Obj("Spine", Obj("Hips", bike.rider).transform, 0, 0.4f, 0, 10);
        Obj("Head", spine.transform, 0, 0.4f, 0, 20);
        bike.ragdollPrefab = ragdoll;
        return bike;
    }

    static GameObject Ragdoll(Transform prefabs)
    {
        var ragdoll = Obj("Ragdoll", prefabs);
        float y = 0;
        foreach (var bone in new[] { "Hips", "Spine", "Head" })
        {
            var b = Obj(bone, ragdoll.transform, 0, y);
            b.AddComponent<Rigidbody>();
            b.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            y += 0.4f;
        }
        return ragdoll;
    }

    static void Game()
    {
        watched = new Transform[0];
        // Prefabs lie under an inactive holder: they never wake, their clones do.
        var prefabs = Obj("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        var ragdoll = Ragdoll(prefabs);

        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("DynamicObjectManager").AddComponent<DynamicObjectManager>();
        new GameObject("DebugManager").AddComponent<DebugManager>();
        new GameObject("SoundManager").AddComponent<SoundManager>().clips = new[] {
            new AudioClip("Musics/Music01"), new AudioClip("CARTOON_Boing"), new AudioClip("IMPACT_Generic_13") };

        var ui = new GameObject("UI").AddComponent<UI>();
        ui.goalCanvas = Obj("GoalCanvas", ui.transform).AddComponent<CanvasFader>();
        ui.failedCanvas = Obj("FailedCanvas", ui.transform).AddComponent<CanvasFader>();

        var generator = new GameObject("RoadGenerator").AddComponent<RoadGenerator>();
        var straight = Piece(prefabs, "Straight", false);
        generator.roadPrefabs = new[] { straight.gameObject, Piece(prefabs, "Corner", true).gameObject };
        generator.startRoadPrefab = straight.gameObject;
        var goal = Piece(prefabs, "Goal", false);
        goal.oneWay = true;
        Box(goal.transform, "GoalTrigger", new Vector3(16, 1, 27), new Vector3(16, 2, 2), true).gameObject.AddComponent<GoalTrigger>();
        Box(goal.transform, "Wall", new Vector3(16, 1, 31), new Vector3(16, 2, 2));
        generator.goalRoadPrefab = goal.gameObject;

        var npc = Bike<NPCBike>("NPCBike", prefabs, ragdoll);
        npc.handling = 360;
        npc.strength = 12;
        var npcs = new GameObject("NPCManager").AddComponent<NPCManager>();
        npcs.npcPrefab = npc.gameObject;

        var player = Bike<Player>("Player", null, ragdoll);
        player.tag = "Player";
        player.transform.position = new Vector3(16, 0, 6);
        player.maxSpeed = 30;
        player.accelerlation = 10;
        player.damping = 2;
        player.handling = 90;
        player.strength = 10;
        player.kickPower = 25;
        var animator = Obj("Animator", player.transform);
        animator.AddComponent<PlayerAnimationEvents>();
        player.animator = animator.AddComponent<Animator>();
        player.animator.controller = new Dictionary<string, string[]> {
            ["LeftKick"] = new[] { "AnimEvent_StartKick", "AnimEvent_LeftKick" },
            ["RightKick"] = new[] { "AnimEvent_StartKick", "AnimEvent_RightKick" } };
        player.kickImpactAudio = player.gameObject.AddComponent<AudioSource>();
        player.kickImpactAudio.clip = new AudioClip("KICK_Impact");
        player.kickSound = new AudioClip("KICK_Swing");

        var camera = Obj("Main Camera", null, 16, 3, -2);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<TPSCamera>();
        follow.target = player.transform;
        follow.height = 3;
        follow.angleSpeed = new AnimationCurve(new Keyframe(0, 0), new Keyframe(180, 360));
    }

    static void Basics()
    {
        var basics = new GameObject("Basics").AddComponent<global::Basics>();
        basics.cubeA = Obj("CubeA").transform;
        basics.cubeB = Obj("CubeB", null, 3).transform;
        watched = new[] { basics.cubeA, basics.cubeB };
    }

    static void Sequences()
    {
        var sequences = new GameObject("Sequences").AddComponent<global::Sequences>();
        sequences.target = Obj("Cube").transform;
        watched = new[] { sequences.target };
    }
}
