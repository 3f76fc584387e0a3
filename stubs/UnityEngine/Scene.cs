// Stands in for Unity's UnityEngine.SceneManagement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    internal SceneData sd;
    public bool isLoaded => sd != null && sd.bLoaded;
    public int handle => sd?.nHandle ?? 0;
    public override bool Equals(object o) => o is Scene s && s.sd == sd;
    public override int GetHashCode() => handle;
}

// Scene loads and unloads are queued and run at the start of the next Engine.Step(), in order; a load held by
// allowSceneActivation == false sits at progress 0.9 and holds back the ops behind it.
public static class SceneManager
{
    public static Scene GetSceneByName(string s) => new Scene { sd = Engine.aScenes.FirstOrDefault(x => x.szName == s) };
    public static bool SetActiveScene(Scene s)
    {
        // An unloaded or unknown scene gives false here, where Unity throws an ArgumentException.
        if (!s.isLoaded) return false;
        Engine.sdActive = s.sd;
        return true;
    }
    public static void LoadScene(string s) => LoadSceneAsync(s, LoadSceneMode.Single);
    public static AsyncOperation LoadSceneAsync(string s) => LoadSceneAsync(s, LoadSceneMode.Single);
    public static AsyncOperation LoadSceneAsync(string s, LoadSceneMode m)
    {
        var op = new SceneOp { szName = s, bLoad = true, eMode = m };
        Engine.aOps.Add(op);
        return op;
    }
    public static AsyncOperation UnloadSceneAsync(string s)
    {
        var op = new SceneOp { szName = s };
        Engine.aOps.Add(op);
        return op;
    }
}
