// Stands in for Unity's audio, Animator, ParticleSystem, 2D physics parts and Canvas: plain data holders that play nothing.
using System.Collections.Generic;

namespace UnityEngine;

public class AudioClip : Object { public float length = 1f; }
public class AudioListener : Behaviour
{
    public static float volume { get; set; } = 1;
    public static bool pause { get; set; }
}
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1, pitch = 1;
    public bool loop, mute, playOnAwake = true;
    internal bool bPlay, bPause;
    internal double dStart;
    public bool isPlaying => bPlay && !bPause && (loop || Engine.dUnscaled - dStart < (clip != null ? clip.length : 0));
    public void Play() { bPlay = true; bPause = false; dStart = Engine.dUnscaled; }
    public void Play(ulong nDelay) => Play();
    public void PlayOneShot(AudioClip c, float v = 1) { }
    public void Stop() => bPlay = bPause = false;
    public void Pause() => bPause = true;
    public void UnPause() => bPause = false;
}

public struct AnimatorStateInfo
{
    internal string szName;
    public float length => 1f;
    public float normalizedTime => 1f;
    public float speed => 1f;
    public bool IsName(string s) => s == szName;
}
public class Animator : Behaviour
{
    public float speed = 1;
    internal string szState = "";
    readonly Dictionary<string, object> dParams = new();
    T Get<T>(string s) => dParams.TryGetValue(s, out var v) && v is T t ? t : default;
    public void SetBool(string s, bool b) => dParams[s] = b;
    public bool GetBool(string s) => Get<bool>(s);
    public void SetInteger(string s, int n) => dParams[s] = n;
    public int GetInteger(string s) => Get<int>(s);
    public void SetFloat(string s, float f) => dParams[s] = f;
    public float GetFloat(string s) => Get<float>(s);
    public void SetTrigger(string s) => dParams[s] = true;
    public void ResetTrigger(string s) => dParams.Remove(s);
    public void Play(string s, int nLayer = -1, float fTime = 0) => szState = s;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int nLayer) => new AnimatorStateInfo { szName = szState };
}

public class ParticleSystem : Component
{
    internal float fDuration = 1f;
    internal bool bLoop, bPlay;
    internal double dStart;
    public struct MainModule
    {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem p) => ps = p;
        public float duration { get => ps.fDuration; set => ps.fDuration = value; }
        public bool loop { get => ps.bLoop; set => ps.bLoop = value; }
    }
    public MainModule main => new MainModule(this);
    public bool isPlaying => bPlay && (bLoop || Engine.dTime - dStart < fDuration);
    public void Play() => Play(true);
    public void Play(bool bChildren) { bPlay = true; dStart = Engine.dTime; }
    public void Stop() => bPlay = false;
    public void Stop(bool bChildren) => bPlay = false;
    public void Pause() => bPlay = false;
    public void Clear() { }
}

public class Collider2D : Behaviour { public bool isTrigger; public Vector2 offset; }
public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
public class Rigidbody2D : Component { public Vector2 velocity; public float gravityScale = 1, angularVelocity; public bool isKinematic, simulated = true; }
public class Canvas : Behaviour { public int sortingOrder; public bool overrideSorting; }
public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true, blocksRaycasts = true; }
