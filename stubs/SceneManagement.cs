// Stand-in for the Unity engine: scenes (UnityEngine.SceneManagement) that the host registers and builds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name, int buildIndex)
    {
        this.name = name;
        this.buildIndex = buildIndex;
    }

    public string name { get; }
    public int buildIndex { get; }

    public static bool operator ==(Scene a, Scene b) => a.name == b.name && a.buildIndex == b.buildIndex;
    public static bool operator !=(Scene a, Scene b) => !(a == b);

    public override bool Equals(object other) => other is Scene s && s == this;
    public override int GetHashCode() => HashCode.Combine(name, buildIndex);
}

public enum LoadSceneMode
{
    Single,
    Additive,
}

public static class SceneManager
{
    internal static readonly Scene persistent = new Scene("DontDestroyOnLoad", -1);
    internal static Scene active = new Scene("", -1);
    static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
    static string pending;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => active;

    /// <summary>Host: registers a scene; build() creates its objects.</summary>
    public static void AddScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

    /// <summary>Queued: done at the end of the current (or next) Engine.Step.</summary>
    public static void LoadScene(string sceneName)
    {
        if (scenes.ContainsKey(sceneName))
        {
            pending = sceneName;
        }
        else
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not added.");
        }
    }

    public static void LoadScene(int sceneBuildIndex)
        => LoadScene(scenes.FirstOrDefault(s => s.Value.index == sceneBuildIndex).Key ?? "#" + sceneBuildIndex);

    /// <summary>
    /// Destroys every object outside DontDestroyOnLoad, builds the scene with Awake deferred, then
    /// Awake and OnEnable in AddComponent order, then sceneLoaded; Start comes in the next Step.
    /// </summary>
    internal static void LoadPending()
    {
        if (pending == null)
        {
            return;
        }
        string name = pending;
        pending = null;
        foreach (var go in Engine.objects.ToArray())
        {
            if (go.transform.parent is null && go.home != persistent)
            {
                Engine.DestroyNow(go);
            }
        }
        active = new Scene(name, scenes[name].index);
        Engine.deferAwake = true;
        try
        {
            scenes[name].build();
        }
        finally
        {
            Engine.deferAwake = false;
        }
        Engine.Activate(Engine.behaviours.ToArray());
        sceneLoaded?.Invoke(active, LoadSceneMode.Single);
    }

    internal static void ResetAll()
    {
        scenes.Clear();
        pending = null;
        active = new Scene("", -1);
        sceneLoaded = null;
    }
}
