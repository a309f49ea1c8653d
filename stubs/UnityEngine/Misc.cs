// Stand-in for the Unity engine: time, input, animation events, audio and screen output as text,
// camera, UI fading group, debug, JSON, scenes and the attributes that the game's scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { F, Escape }

    /// <summary>The state is set by the host each frame.</summary>
    public static class Input
    {
        static Dictionary<string, float> held = new Dictionary<string, float>(), last = held;

        internal static void Set(Dictionary<string, float> now)
        {
            last = held;
            held = now;
        }

        static bool Down(string name) => held.ContainsKey(name) && !last.ContainsKey(name);
        public static float GetAxis(string axisName) => held.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetButtonDown(string buttonName) => Down(buttonName);
        public static bool GetKeyDown(KeyCode key) => Down(key.ToString());
        public static bool anyKeyDown => held.Keys.Any(Down);
    }

    /// <summary>
    /// SetTrigger fires, by name on this object's scripts, the animation events that the
    /// controller lists for that trigger. The controller's data belongs to the scene.
    /// </summary>
    public class Animator : Component
    {
        public Dictionary<string, string[]> controller = new Dictionary<string, string[]>();

        public void SetTrigger(string name)
        {
            if (controller.TryGetValue(name, out var events))
                foreach (var e in events) Host.SendToAll(gameObject, e);
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>Linear between the keys, held flat past the ends.</summary>
        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>A plain audio output: what plays is written, with volume and pitch, to standard output.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;

        public void Play() => Write(clip, volume);
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Write(clip, volume * volumeScale);

        void Write(AudioClip c, float v) =>
            Console.WriteLine($"[sound] {c?.name} volume {v:0.00} pitch {pitch:0.00}{(loop ? " loop" : "")} at {transform.position}");
    }

    public class Camera : Component
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true, interactable = true;
    }

    /// <summary>A plain screen: labels are written to standard output once a game second.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
            if (Host.frame % 50 == 0) Console.WriteLine($"[hud] {text}");
        }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
        // Editor-only drawing: nothing to do without the editor.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>Editor-only drawing: nothing to do without the editor.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>Public fields to and from JSON.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });

        /// <summary>Fields that the JSON lacks keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            foreach (var property in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                var field = objectToOverwrite.GetType().GetField(property.Name, BindingFlags.Instance | BindingFlags.Public);
                field?.SetValue(objectToOverwrite, property.Value.Deserialize(field.FieldType, options));
            }
        }
    }

    public static class Application
    {
        public static void Quit() => Host.quitting = true;
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}
