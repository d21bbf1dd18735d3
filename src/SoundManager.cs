/*
 * Plays background music and sound effects by name. SoundCollection maps each name to an
 * AudioClipInfo, filled from a ResourcePackage's clips or loaded on demand through Resources.Load.
 * SoundManager holds one collection for BGM and one for SEs. It plays BGM on a single AudioSource
 * and plays each SE on the first idle source in its SEs pool. The collections must be set with
 * SetBGMs and SetSEs before anything is played by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundCollection
{
    public class AudioClipInfo
    {
        public AudioClipInfo(string name, AudioClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        /// <summary>
        /// Name-only entry: the clip stays null until Load runs, unless load is true.
        /// </summary>
        public AudioClipInfo(string name, bool load = false)
        {
            this.name = name;
            if (load)
            {
                this.Load();
            }
        }

        public string name
        {
            get;
            private set;
        }

        public AudioClip clip
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads from Resources by the entry's name only when no clip is held, so entries built
        /// from a package keep their clip.
        /// </summary>
        public void Load()
        {
            if (this.clip == null)
            {
                this.clip = Resources.Load(this.name) as AudioClip;
            }
        }
    }

    public Dictionary<string, AudioClipInfo> clips = new Dictionary<string, AudioClipInfo>();

    public SoundCollection(ResourcePackage<AudioClip> clips = null, bool load = false)
    {
        if (clips != null)
        {
            if (load)
            {
                this.LoadAllSounds(clips);
            }
            else
            {
                this.LoadAllSoundInfo(clips);
            }
        }
    }

    /// <summary>
    /// Same as LoadAllSoundInfo: package entries already carry their clips, so there is nothing
    /// left to load.
    /// </summary>
    public void LoadAllSounds(ResourcePackage<AudioClip> clips)
    {
        this.LoadAllSoundInfo(clips);
    }

    public void LoadAllSoundInfo(ResourcePackage<AudioClip> clips)
    {
        foreach (var name in clips.ResourceNames())
        {
            AudioClipInfo info = new AudioClipInfo(name, clips.GetResource(name));
            // Throws ArgumentException if the name is already present, for example when a
            // collection is filled twice.
            this.clips.Add(name, info);
        }
    }

    public bool HasSound(string name)
    {
        return this.clips.ContainsKey(name);
    }

    /// <summary>
    /// Returns null for an unknown name; otherwise it makes sure the clip is loaded before
    /// returning the entry.
    /// </summary>
    public AudioClipInfo GetSound(string name)
    {
        if (!this.HasSound(name))
        {
            return null;
        }

        var clip = this.clips[name];
        clip.Load();
        return clip;
    }
}

public class SoundManager : MonoBehaviour
{
    public SoundCollection BGMCollection
    {
        get;
        private set;
    }

    public AudioSource BGM;

    public SoundCollection SECollection
    {
        get;
        private set;
    }
    public List<AudioSource> SEs;

    public void SetBGMs(ResourcePackage<AudioClip> bgm_clips, bool load = false)
    {
        this.SetBGMs(new SoundCollection(bgm_clips, load));
    }

    public void SetBGMs(SoundCollection bgm_collection)
    {
        this.BGMCollection = bgm_collection;
    }

    public void SetSEs(ResourcePackage<AudioClip> se_clips, bool load = false)
    {
        this.SetSEs(new SoundCollection(se_clips, load));
    }

    public void SetSEs(SoundCollection se_collection)
    {
        this.SECollection = se_collection;
    }

    public bool PlayBGM(string name, bool loop = true)
    {
        var clip = this.BGMCollection.GetSound(name);
        if (clip == null)
        {
            // An unknown name throws rather than returning false.
            throw new InvalidOperationException("BGM [" + name + "] が見つかりません!");
        }
        return this.PlayBGM(clip.clip, loop);
    }

    public bool PlayBGM(AudioClip clip, bool loop = true)
    {
        this.BGM.clip = clip;
        this.BGM.loop = loop;
        this.BGM.Play();
        return true;
    }

    /// <summary>
    /// Leaves the BGM source set to loop after stopping, whatever the last PlayBGM call set.
    /// </summary>
    public bool StopBGM()
    {
        this.BGM.Stop();
        if (!this.BGM.loop)
        {
            this.BGM.loop = true;
        }
        return true;
    }

    public bool PlaySE(string name, bool loop = false)
    {
        var clip = this.SECollection.GetSound(name);
        if (clip == null)
        {
            throw new InvalidOperationException("SE [" + name + "] が見つかりません!");
        }
        return this.PlaySE(clip.clip, loop);
    }

    public bool PlaySE(AudioClip clip, bool loop = false)
    {
        // Picks the first idle source. It returns false without playing when all sources are busy
        // or the list holds only nulls.
        var audioSource = this.SEs.Find((AudioSource _SE) =>
        {
            return _SE != null && !_SE.isPlaying;
        });

        if (audioSource == null)
        {
            return false;
        }

        audioSource.loop = loop;
        audioSource.clip = clip;
        audioSource.Play();
        return true;
    }

    public bool StopSE(string name)
    {
        // Stops only the first playing source whose clip has this name; other sources playing the
        // same clip keep playing.
        var audioSource = this.SEs.Find((AudioSource _SE) =>
        {
            return _SE != null && _SE.isPlaying && _SE.clip.name == name;
        });

        if (audioSource == null)
        {
            return false;
        }

        if (audioSource.loop)
        {
            audioSource.loop = false;
        }
        audioSource.Stop();

        return true;
    }

    public bool StopSE(AudioClip clip)
    {
        var audioSource = this.SEs.Find((AudioSource _SE) =>
        {
            return _SE != null && _SE.isPlaying && _SE.clip == clip;
        });

        if (audioSource == null)
        {
            return false;
        }

        if (audioSource.loop)
        {
            audioSource.loop = false;
        }
        audioSource.Stop();

        return true;
    }

    public bool StopAllSE()
    {
        this.SEs.ForEach((AudioSource SE) =>
        {
            if (SE != null)
            {
                if (SE.loop)
                {
                    SE.loop = false;
                }
                SE.Stop();
            }
        });
        return true;
    }
}
