// The host's part: plays the Unity player for the game in src/. It sets the engine stand-in's
// folders, loads the first scene, runs frames, and takes the phone's screen and touch as typed
// commands: frames N, tree [path], click PATH, type PATH TEXT, send PATH METHOD [ARG], pause, resume, quit.
// What the game's scenes hold at their roots is in SceneRoots.cs; the touch is the engine stand-in's EngineLoop.Touch.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private const float FrameSeconds = 1f / 30f;
    private const string FirstScene = "ApplicationRunner";

    public static void Main(string[] args)
    {
        string home = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example");
        EngineLoop.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineLoop.DataPath = AppContext.BaseDirectory;
        EngineLoop.PersistentDataPath = Path.Combine(home, "persistent");
        EngineLoop.StreamingAssetsPath = Path.Combine(home, "streaming");
        Directory.CreateDirectory(EngineLoop.PersistentDataPath);
        Directory.CreateDirectory(EngineLoop.StreamingAssetsPath);
        SceneManager.Roots = SceneRoots.table;

        var commands = new BlockingCollection<string>();
        var reader = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); commands.CompleteAdding(); });
        reader.IsBackground = true;
        reader.Start();

        // As the player does, the game's scripts are loaded before the first scene looks for its behaviour.
        System.Reflection.Assembly.Load("Game");
        // A second argument names the scene to start from instead of the first, as the editor plays the open scene
        // (the test battle bench, TestBattleStandalone).
        SceneManager.LoadScene(args.Length > 1 ? args[1] : FirstScene);
        while (!EngineLoop.QuitRequested)
        {
            string line;
            if (commands.TryTake(out line, (int)(FrameSeconds * 1000)))
                run(line.Trim());
            else if (commands.IsCompleted)
                Application.Quit();
            else
                frame();
        }
    }

    private static void frame()
    {
        try { EngineLoop.RunFrame(FrameSeconds); }
        catch (Exception e) { Console.WriteLine("frame {0}: {1}", Time.frameCount, e); }
    }

    private static void run(string line)
    {
        // A path may hold spaces (objects named "chunk ident") where nothing follows it: tree and click take the rest of the line.
        string[] parts = line.Split(new[] { ' ' }, line.StartsWith("send ") ? 4 : line.StartsWith("tree ") || line.StartsWith("click ") ? 2 : 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        switch (parts[0])
        {
            case "frames":
                int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
                for (int i = 0; i < n && !EngineLoop.QuitRequested; i++) frame();
                break;
            case "tree":
                if (parts.Length > 1) { var go = find(parts[1]); if (go != null) tree(go.transform, 0); }
                else foreach (var scene in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).GroupBy(t => t.gameObject.scene.name))
                {
                    Console.WriteLine("scene {0}", scene.Key);
                    foreach (var root in scene) tree(root, 1);
                }
                break;
            case "click":
                if (parts.Length > 1) click(find(parts[1]));
                break;
            case "type":
                var field = parts.Length > 1 ? find(parts[1]) : null;
                if (click(field) && !EngineLoop.Type(field, parts.Length > 2 ? parts[2] : string.Empty, frame))
                    Console.WriteLine("no input field on {0}", parts[1]);
                break;
            case "send":
                if (parts.Length > 2) send(find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : null);
                break;
            case "pause":
            case "resume":
                EngineLoop.SetPaused(parts[0] == "pause");
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("commands: frames N | tree [path] | click PATH | type PATH TEXT | send PATH METHOD [ARG] | pause | resume | quit");
                break;
        }
    }

    private static GameObject find(string path)
    {
        var go = path.Contains('#') ? indexed(path) : GameObject.Find(path);
        if (go == null) Console.WriteLine("not found: {0}", path);
        return go;
    }

    /// <summary>
    /// The object at a path whose segment "name#N" is the N-th (from 0) active child of that name, where clones share one.
    /// </summary>
    private static GameObject indexed(string path)
    {
        var segments = path.Split('/');
        var go = GameObject.Find(segments[0]);
        foreach (var segment in segments.Skip(1))
        {
            var named = segment.Split('#');
            go = go?.transform.Cast<Transform>().Where(t => t.name == named[0] && t.gameObject.activeInHierarchy)
                .ElementAtOrDefault(named.Length > 1 ? int.Parse(named[1]) : 0)?.gameObject;
        }
        return go;
    }

    /// <summary>
    /// Prints the active objects under t, one a line, with the text they show.
    /// </summary>
    private static void tree(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        string text = t.GetComponents<Text>().FirstOrDefault()?.text ?? t.GetComponents<TMPro.TextMeshProUGUI>().FirstOrDefault()?.text ?? t.GetComponents<InputField>().FirstOrDefault()?.text;
        Console.WriteLine("{0}{1}{2}", new string(' ', depth * 2), t.name, text == null ? string.Empty : " \"" + text + "\"");
        for (int i = 0; i < t.childCount; i++) tree(t.GetChild(i), depth + 1);
    }

    private static bool click(GameObject go)
    {
        if (go == null) return false;
        EngineLoop.Touch(go, frame);
        return true;
    }

    /// <summary>
    /// Calls a public method of the object's behaviours, as a scene's event wired in the Inspector would;
    /// arg is read as the method's parameter type.
    /// </summary>
    private static void send(GameObject go, string method, string arg)
    {
        if (go == null) return;
        int sent = 0;
        foreach (var behaviour in go.GetComponents<MonoBehaviour>())
        {
            var m = behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            var args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            try { m.Invoke(behaviour, args); } catch (TargetInvocationException e) { Console.WriteLine("send {0}: {1}", method, e.InnerException); }
            sent++;
        }
        if (sent == 0) Console.WriteLine("no public {0} on {1}", method, go.name);
    }
}
