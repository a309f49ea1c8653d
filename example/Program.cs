// The start: runs a scene (game when none is named) on the stand-in engine, one input line a step:
// a frame count, then what is held for those frames, e.g. "100 Vertical" or "30 Horizontal=-1".
using System;
using UnityEngine;

public static class Program
{
    static string lastScreen = "none";

    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.onFrame = Report;
        Host.Load(args.Length > 0 ? args[0] : "game");
        string line;
        while (!Host.quitting && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && !words[0].StartsWith("#"))
                Host.Step(int.Parse(words[0]), words[1..]);
        }
        if (Host.quitting) Console.WriteLine("[quit]");
    }

    /// <summary>Writes what a player would see: the result screen, the camera, the demos' objects.</summary>
    static void Report()
    {
        if (UI.instance != null)
        {
            var screen = UI.instance.goalCanvas.isVisible ? "goal" : UI.instance.failedCanvas.isVisible ? "failed" : "none";
            if (screen != lastScreen) Console.WriteLine($"[screen] {screen}");
            lastScreen = screen;
        }
        var camera = Camera.main;
        if (Host.frame % 50 == 0 && camera != null)
        {
            var target = camera.GetComponent<TPSCamera>().target;
            Console.WriteLine($"[camera] at {camera.transform.position} looking at {target.name} at {target.position}");
        }
        if (Host.frame % 10 == 0)
            foreach (var t in Scenes.watched)
                Console.WriteLine($"[{t.name}] position {t.position} rotation {t.rotation.eulerAngles} scale {t.localScale}");
    }
}
