// Stands in for Unity's audio, Animator, ParticleSystem, 2D physics parts and Canvas: plain data holders that play nothing.

namespace UnityEngine;

public class AudioClip : Object { public float length = 1f; }
public class AudioListener : Behaviour { }
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1;
    public bool loop, mute, playOnAwake = true;
    internal bool bPlay, bPause;
    internal double dStart;
    public bool isPlaying => bPlay && !bPause && (loop || Engine.dUnscaled - dStart < (clip != null ? clip.length : 0));
    public void Play() { bPlay = true; bPause = false; dStart = Engine.dUnscaled; }
    public void Stop() => bPlay = bPause = false;
    public void Pause() => bPause = true;
    public void UnPause() => bPause = false;
}

public struct AnimatorStateInfo
{
    /// <summary>
    /// Always 1 in this stub, unlike Unity, where it gives the length in seconds of the state now
    /// playing.
    /// </summary>
    public float length => 1f;
}
public class Animator : Behaviour
{
    public float speed = 1;
    /// <summary>
    /// Stores nothing in this stub, unlike Unity, which sets the named Animator parameter.
    /// </summary>
    public void SetBool(string s, bool b) { }
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int nLayer) => new AnimatorStateInfo();
}

public class ParticleSystem : Component
{
    internal float fDuration = 1f;
    public struct MainModule
    {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem p) => ps = p;
        public float duration { get => ps.fDuration; set => ps.fDuration = value; }
    }
    public MainModule main => new MainModule(this);
    public void Play() { }
}

public class Collider2D : Behaviour { }
public class CircleCollider2D : Collider2D { }
