/*
 * Plays background music and sound effects through pools of AudioSource components on this
 * singleton's GameObject, one pool per category. Clips from Resources and clips loaded from files
 * are cached by path. Every play request goes through Play, which takes the first idle source in
 * the category's pool or adds a new one, so overlapping sounds grow the pool. Stop, pause and
 * resume find sources by clip name rather than path, and stopping clears the clip so the source is
 * free again. The pools and caches are created in OnInit and must exist before any other call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX {
    public class SndMgr : Singleton<SndMgr> {
        /// <summary>
        /// Category indices into mAudioSources: 0 for music, 1 for effects.
        /// </summary>
        private const byte TYPE_BGM             = 0;
        private const byte TYPE_EFF             = 1;
        
        /// <summary>
        /// Indices into mAudioClips: 0 caches clips loaded from Resources, 1 caches clips loaded
        /// from files.
        /// </summary>
        private const byte CLIP_RES             = 0;
        private const byte CLIP_EXTERNAL        = 1;

        /// <summary>
        /// Category volumes, kept in 0..1 by the setters and used as the default volume for new
        /// plays; being static, they outlive a recreated manager.
        /// </summary>
        private static float mBmgVolume         = 1;
        private static float mEffVolume         = 1;

        private GameObject                                  mGo;
        /// <summary>
        /// Static, so the pools persist across instances; OnInit replaces them with empty lists.
        /// </summary>
        private static List<AudioSource>[]                  mAudioSources   = new List<AudioSource>[2];
        private static Dictionary<string, AudioClip>[]      mAudioClips     = new Dictionary<string, AudioClip>[2];

        public static float BGM_VOLUME {
            get{ return mBmgVolume; }
        }
        public static float EFF_VOLUME {
            get{ return mEffVolume; }
        }

        protected override void OnInit()
        {
            mGo = gameObject;

            // Adds a listener only when the scene has none, since audio is heard through an
            // AudioListener.
            if(FindObjectOfType<AudioListener>() == null)
                mGo.AddComponent<AudioListener>();

            for (int i = 0; i < mAudioSources.Length; i++)
                mAudioSources[i] = new List<AudioSource>();

            for (int i = 0; i < mAudioClips.Length; i++)
                mAudioClips[i] = new Dictionary<string, AudioClip>();

            // Starts each pool with one idle source at the current category volume.
            AddAudioSource(TYPE_EFF, null, EFF_VOLUME, false);
            AddAudioSource(TYPE_BGM, null, BGM_VOLUME, false);
        }

        /// <summary>
        /// Releases clips, empties the source lists and lets Unity unload resource clips that
        /// nothing references any more.
        /// </summary>
        protected override void OnFree()
        {
            FreeClip();

            if (mAudioSources != null)
                for (int i = 0; i < mAudioSources.Length; i++)
                    if (mAudioSources[i] != null)
                        mAudioSources[i].Clear();

            Resources.UnloadUnusedAssets();
        }

        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		AudioSource
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/
        private AudioSource AddAudioSource(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            var source          = mGo.AddComponent<AudioSource>();
            source.playOnAwake  = false;
            source.mute         = false;
            source.clip         = _clip;
            source.volume       = _volume;
            source.loop         = _loop;
            
            mAudioSources[_type].Add(source);

            return source;
        }

        /// <summary>
        /// Reuses the first source in the pool that has no clip or is not playing, overwriting its
        /// clip, volume and loop. A new source is added only when every source is busy. For
        /// example, with two effect sources both playing, a third effect adds a third source, which
        /// stays in the pool afterwards.
        /// </summary>
        private AudioSource GetAudioSource(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            AudioSource source  = null;
            for (var i = 0; i < mAudioSources[_type].Count; i++)
            {
                source          = mAudioSources[_type][i];
                if (source.clip == null || !source.isPlaying)
                {
                    source.clip = _clip;
                    source.volume = _volume;
                    source.loop = _loop;

                    return source;
                }
            }

            return AddAudioSource(_type, _clip, _volume, _loop);
        }
        #region [볼륨 조절]
        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		볼륨 조절
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/
        public void SetBgmVolume(float _volume)
        {
            // Out-of-range values are clamped, so 1.5 becomes 1 and -0.2 becomes 0. The result is
            // applied at once to every music source, including ones started with their own volume.
            mBmgVolume = _volume;

            if (mBmgVolume <= 0)
                mBmgVolume = 0;
            else if (mBmgVolume >= 1)
                mBmgVolume = 1;

            for (int i = 0; i < mAudioSources[TYPE_BGM].Count; i++)
                mAudioSources[TYPE_BGM][i].volume = mBmgVolume;
        }

        public void SetEffVolume(float _volume)
        {
            mEffVolume = _volume;

            if (mEffVolume <= 0)
                mEffVolume = 0;
            else if (mEffVolume >= 1)
                mEffVolume = 1;

            for (int i = 0; i < mAudioSources[TYPE_EFF].Count; i++)
                mAudioSources[TYPE_EFF][i].volume = mEffVolume;
        }
        #endregion
        #region [재생]
        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		재생
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/

        private void Play(byte _type, AudioClip _clip, float _volume, bool _loop)
        {
            // Every public play overload ends here. Music uses the same pool logic as effects, so
            // a second PlayBgm while a track is playing starts on another source alongside it
            // rather than replacing the current track.
            var source  = GetAudioSource(_type, _clip, _volume, _loop);
            source.Play();
        }

        public void PlayBgm(string _filepath, bool _loop = true)
        {
            Play(TYPE_BGM, GetResClip(_filepath), BGM_VOLUME, _loop);
        }

        public void PlayBgm(string _filepath, float _volume, bool _loop = true)
        {
            Play(TYPE_BGM, GetResClip(_filepath), _volume, _loop);
        }

        public void PlayBgm(AudioClip _clip, bool _loop = true)
        {
            Play(TYPE_BGM, _clip, BGM_VOLUME, _loop);
        }

        public void PlayBgm(AudioClip _clip, float _volume, bool _loop = true)
        {
            Play(TYPE_BGM, _clip, _volume, _loop);
        }

        /// <summary>
        /// External paths are loaded asynchronously by PlayExternal, so playback starts only after
        /// the file has been read; otherwise the clip comes from Resources.
        /// </summary>
        public void PlayBgm(bool _external, string _filepath, bool _loop = true)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_BGM, _filepath, BGM_VOLUME, _loop));
            else
                Play(TYPE_BGM, GetResClip(_filepath), BGM_VOLUME, _loop);
        }

        public void PlayBgm(bool _external, string _filepath, float _volume, bool _loop = true)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_BGM, _filepath, _volume, _loop));
            else
                Play(TYPE_BGM, GetResClip(_filepath), _volume, _loop);
        }

        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		Effect
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/
        public void PlayEff(string _filepath, bool _loop = false)
        {
            Play(TYPE_EFF, GetResClip(_filepath), EFF_VOLUME, _loop);
        }

        public void PlayEff(string _filepath, float _volume, bool _loop = false)
        {
            Play(TYPE_EFF, GetResClip(_filepath), _volume, _loop);
        }

        public void PlayEff(AudioClip _clip, bool _loop = false)
        {
            Play(TYPE_EFF, _clip, EFF_VOLUME, _loop);
        }

        public void PlayEff(AudioClip _clip, float _volume, bool _loop = false)
        {
            Play(TYPE_EFF, _clip, _volume, _loop);
        }

        public void PlayEff(bool _external, string _filepath, bool _loop = false)
        {
            if (_external)
                StartCoroutine(PlayExternal(TYPE_EFF, _filepath, EFF_VOLUME, _loop));
            else
                Play(TYPE_EFF, GetResClip(_filepath), EFF_VOLUME, _loop);
        }

        public void PlayEff(bool _external, string _filepath, float _volume, bool _loop = false)
        {
            if(_external)
                StartCoroutine(PlayExternal(TYPE_EFF, _filepath, _volume, _loop));
            else
                Play(TYPE_EFF, GetResClip(_filepath), _volume, _loop);
        }
        #endregion
        #region [정지]
        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		정지
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/
        public void Stop(string _name)
        {
            // Stops every source in both pools whose clip name matches.
            StopBgm(_name);
            StopEff(_name);
        }

        public void StopBgm(string _name)
        {
            Stop(TYPE_BGM, _name);
        }

        public void StopEff(string _name)
        {
            Stop(TYPE_EFF, _name);
        }

        /// <summary>
        /// Matching uses the clip's name: for resource clips this is the asset name, and for
        /// external clips it is the file name without directory or extension. Clearing the clip
        /// marks the source free for GetAudioSource.
        /// </summary>
        private void Stop(byte _type, string _name)
        {
            var audioSources    = mAudioSources[_type];
            for (int i = 0; i < audioSources.Count; i++)
            {
                AudioSource audioSource = audioSources[i];

                if (audioSource.clip != null && audioSource.clip.name.Equals(_name))
                {
                    audioSource.Stop();
                    audioSource.clip    = null;
                }
            }
        }

        public void Stop()
        {
            StopBgm();
            StopEff();
        }

        public void StopBgm()
        {
            Stop(TYPE_BGM);
        }

        public void StopEff()
        {
            Stop(TYPE_EFF);
        }

        private void Stop(byte _type)
        {
            var audioSources = mAudioSources[_type];
            for (int i = 0; i < audioSources.Count; i++)
            {
                AudioSource audioSource = audioSources[i];

                if (audioSource.clip != null)
                {
                    audioSource.Stop();
                    audioSource.clip = null;
                }
            }
        }

        /// <summary>
        /// Pauses only the first matching music source.
        /// </summary>
        public void PauseBgm(string _name)
        {
            var audioSources    = mAudioSources[TYPE_BGM];
            for (int i = 0; i < audioSources.Count; i++)
            {
                AudioSource audioSource = audioSources[i];

                if (audioSource.clip != null && audioSource.clip.name.Equals(_name))
                {
                    audioSource.Pause();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when a music source with that clip name exists, whether or not it was
        /// paused.
        /// </summary>
        public bool ResumeBgm(string _name)
        {
            var audioSources = mAudioSources[TYPE_BGM];
            for (int i = 0; i < audioSources.Count; i++)
            {
                AudioSource audioSource = audioSources[i];

                if (audioSource.clip != null && audioSource.clip.name.Equals(_name))
                {
                    audioSource.UnPause();
                    return true;
                }
            }

            return false;
        }
        #endregion
        #region [Clip Resource]
        /*------------------------------------------------------------------------------------------------------------------
		/*
		/*		Clip Resource
		/* 
		/*------------------------------------------------------------------------------------------------------------------
		*/
        private AudioClip GetResClip(string _filepath)
        {
            // The Resources.Load result is cached under the path even when it is null, so a path
            // that fails to load is not retried until FreeClip clears the cache.
            if (!mAudioClips[CLIP_RES].ContainsKey(_filepath))
            {
                mAudioClips[CLIP_RES].Add(_filepath, Resources.Load(_filepath, typeof(AudioClip)) as AudioClip);
            }

            return mAudioClips[CLIP_RES][_filepath];
        }

        /// <summary>
        /// Stops all sources first so none still holds a clip being released. Resource clips are
        /// only dropped from the cache, and unloading them is left to Resources.UnloadUnusedAssets
        /// in OnFree. Externally loaded clips were created at runtime and are destroyed explicitly.
        /// </summary>
        public void FreeClip()
        {
            Stop();

            var keys    = new List<string>(mAudioClips[CLIP_RES].Keys);

            foreach (var key in keys)
                mAudioClips[CLIP_RES][key]  = null;

            mAudioClips[CLIP_RES].Clear();
            keys    = new List<string>(mAudioClips[CLIP_EXTERNAL].Keys);

            foreach (var key in keys)
            {
                if (mAudioClips[CLIP_EXTERNAL][key] != null) Destroy(mAudioClips[CLIP_EXTERNAL][key]);

                mAudioClips[CLIP_EXTERNAL][key] = null;
            }

            mAudioClips[CLIP_EXTERNAL].Clear();
        }
        #endregion
        #region [External]
        /*------------------------------------------------------------------------------------------------------------------
        /*
        /*		Cilp - External
        /* 
        /*------------------------------------------------------------------------------------------------------------------
        */
        private IEnumerator PlayExternal(byte _type, string _filepath, float _volume, bool _loop = false)
        {
            // A file already loaded is replayed from the cache without reading the disk again.
            if (mAudioClips[CLIP_EXTERNAL].ContainsKey(_filepath))
            {
                Play(_type, mAudioClips[CLIP_EXTERNAL][_filepath], _volume, _loop);
                yield break;
            }

            using (WWW www = new WWW("file:///" + _filepath))
            {
                // On a load error nothing is played or cached, and the coroutine ends without
                // reporting it.
                yield return www;

                if(www != null)
                    if (string.IsNullOrEmpty(www.error) && www.GetAudioClip() != null)
                    {
                        AudioClip clip      = www.GetAudioClip();

                        // Derives the clip name that Stop, PauseBgm and ResumeBgm match on, e.g.
                        // "music/theme.ogg" becomes "theme".
                        string name         = _filepath;
                        int index           = name.LastIndexOf('/');
                        if (index >= 0) name= name.Substring(index + 1);
                        index               = name.LastIndexOf('.');
                        if (index >= 0) name= name.Remove(index);
                        clip.name           = name;

                        mAudioClips[CLIP_EXTERNAL][_filepath] = clip;
                        Play(_type, clip, _volume, _loop);
                    }

                www.Dispose();
            }
        }
        #endregion
        #region [etc]
        /*------------------------------------------------------------------------------------------------------------------
        /*
        /*		Playing BGM
        /* 
        /*------------------------------------------------------------------------------------------------------------------
        */
        public bool IsPlayingBgm(string _filepath)
        {
            // Looks in the resource cache first, then the external one; a path never played
            // returns false.
            byte clip           = mAudioClips[CLIP_RES].ContainsKey(_filepath) ? CLIP_RES : CLIP_EXTERNAL;
            if (!mAudioClips[clip].ContainsKey(_filepath)) return false;
            if (mAudioClips[clip][_filepath] == null) return false;

            AudioSource source  = null;
            string name         = mAudioClips[clip][_filepath].name;

            // Answers for the first music source whose clip name matches, so a paused track
            // reports false.
            for (var i = 0; i < mAudioSources[TYPE_BGM].Count; i++)
            {
                source          = mAudioSources[TYPE_BGM][i];
                if (source.clip != null && source.clip.name.Equals(name))
                    return source.isPlaying;
            }

            return false;
        }
        #endregion
    }
}
