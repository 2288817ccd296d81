/*
 * Plays named sound effects and background music through a pool of AudionPlayElement players, each
 * owning one AudioSource on a child object of the manager. The manager finds a clip by name across
 * its AudionSettingConfig assets and takes the first idle element, or creates one. That element
 * handles loading, an optional start delay, and a game-time timer that marks it idle again when a
 * non-looping clip ends. Elements are reused until CloseAllAudio or Dispose, isPlay decides
 * whether an element can be reused, and the manager's volume is copied into each source at play
 * time.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

/// <summary>
/// One reusable player slot. When isPlay is false, GetAudionPlayElementForPlay may hand it out
/// again, and clipName stays set after stopping, so name lookups still find it.
/// </summary>
public class AudionPlayElement
{
    public bool isPlay = false;
    public AudionSettingConfig.AudionConfig clipConfig;
    //音乐播放器
    public AudioSource source;
    //播放音乐的名字
    public string clipName;

    /// <summary>
    /// AudionEnd invokes this once on natural completion or on a failed load; StopClip discards it
    /// without calling it.
    /// </summary>
    System.Action callBackEnd;
    private Timer timer;
    private Timer delayTimer;

    /// <summary>
    /// 声音循环播放    
    /// </summary>
    public void Play(AudionSettingConfig.AudionConfig config)
    {
        try
        {
            // A missing config (GetAudionConfig returned null) leaves the element idle and silent.
            if (config == null)
            {
                return;
            }
            // The AudioSource is created on first use and parented under the manager, so DeleAudio
            // can destroy it later.
            if (source == null)
            {
                GameObject tempobj = new GameObject("ASC");
                //进行节点挂载
                tempobj.transform.SetParent(AudioManager.Instance.transform);
                source = tempobj.AddComponent<AudioSource>();
            }
            if (config.audionClip.loadState != AudioDataLoadState.Loaded)
            {
                // If the clip data cannot be loaded, the element ends at once, which also fires
                // any callback already registered.
                if (!config.audionClip.LoadAudioData())
                {
                    AudionEnd();
                    return;
                }
            }
            clipName = config.audionName;
            isPlay = true;
            clipConfig = config;
            source.playOnAwake = false;
            source.clip = config.audionClip;
            source.loop = config.isLoop;
            // With a delay, PlayAudion runs later from a game-time timer; delayTimer is kept so
            // that stopping can cancel it.
            if (config.delayTime > 0)
            {
                delayTimer = TimerManager.Instance.AddTimer(config.delayTime, PlayAudion, Timer.TimerType.GameTimeUpdate, 1u);
            }
            else
            {
                PlayAudion();
            }
        }
        catch (System.Exception e) { Debug.LogError(e); }
    }

    public void AddCallBack(System.Action callBackEnd)
    {
        this.callBackEnd = callBackEnd;
    }

    private void PlayAudion()
    {
        try
        {
            if (source.clip == null)
            {
                return;
            }
            // Volume is read here rather than in Play, so a SetVolume call during the delay still
            // applies.
            source.volume = AudioManager.Instance.volume;
            source.Play();
            // Only non-looping clips with a positive length get an end timer. Looping ones play
            // until StopClip, and isPlay stays true meanwhile.
            if (clipConfig.audionClip.length > 0 && !source.loop)
            {
                timer = TimerManager.Instance.AddTimer(clipConfig.audionClip.length, AudionEnd, Timer.TimerType.GameTimeUpdate, 1u);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError( clipName + " 音效失败" + e.StackTrace);
        }
    }

    /// <summary>
    /// Stops without notifying: the end callback is cleared rather than invoked, and both timers
    /// are removed so a pending delayed start cannot fire later.
    /// </summary>
    public void StopClip()
    {
        isPlay = false;
        if (source == null)
        {
            return;
        }
        source.Stop();
        TimerManager.Instance.RemoveTimer(delayTimer);
        TimerManager.Instance.RemoveTimer(timer);
        callBackEnd = null;
    }

    /// <summary>
    /// Natural end path, run by the timer after the clip length or on a load failure. It frees the
    /// slot before invoking the callback once.
    /// </summary>
    private void AudionEnd()
    {
        isPlay = false;
        if (source == null)
        {
            return;
        }
        source.Stop();
        TimerManager.Instance.RemoveTimer(delayTimer);
        TimerManager.Instance.RemoveTimer(timer);
        if (callBackEnd != null)
        {
            callBackEnd();
        }
        callBackEnd = null;
    }

    public void DeleAudio()
    {
        if (source != null)
        {
            GameObject.Destroy(source.gameObject);
        }
    }
}

public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    List<AudionPlayElement> aps = new List<AudionPlayElement>();  
    [HideInInspector]
    public float volume = 1;

    public string m_currBGM;
    public string currBGM
    {
        get { return m_currBGM; }
    }

    private AudionPlayElement GetAudionPlayElementForPlay()
    {
        // Returns the first idle element, or else grows the pool. For example, with [playing,
        // idle] the second element is reused and nothing new is created.
        for (int i = 0; i < aps.Count; i++)
        {
            if (!aps[i].isPlay)
            {
                return aps[i];
            }
        }
        AudionPlayElement ape = new AudionPlayElement();
        aps.Add(ape);
        return ape;
    }

    private AudionPlayElement GetAudionPlayElementForName(string clipName)
    {
        // Matches by the last played name whatever isPlay is, so it can return an element that has
        // already stopped.
        for (int i = 0; i < aps.Count; i++)
        {
            if (aps[i].clipName == clipName)
            {
                return aps[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 关闭全部音乐
    /// </summary>
    public void CloseAllAudio()
    {
        // Each element is stopped before its source object is destroyed, and then the pool is
        // emptied so later plays start fresh.
        for (int i = 0; i < aps.Count; i++)
        {
            aps[i].StopClip();
            aps[i].DeleAudio();
        }
        aps.Clear();
    }
    [SerializeField]
    public List<AudionSettingConfig> audionSettingConfigs = new List<AudionSettingConfig>();
    /// <summary>
    /// 增加音效配置
    /// </summary>
    /// <param name="setting"></param>
    public void AddAudionSettingConfig(AudionSettingConfig setting)
    {
        // Configs are deduplicated by asset name; a second asset with the same name is ignored.
        for (int i = 0; i < audionSettingConfigs.Count; i++)
        {
            if (audionSettingConfigs[i].name == setting.name)
            {
                return;
            }
        }
        audionSettingConfigs.Add(setting);
    }

    /// <summary>
    /// 移除同名的音效配置
    /// </summary>
    /// <param name="setting"></param>
    public void RemoveAudionSettingConfig(AudionSettingConfig setting)
    {
        for (int i = 0; i < audionSettingConfigs.Count; i++)
        {
            if (audionSettingConfigs[i].name == setting.name)
            {
                audionSettingConfigs.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// 获取音效配置
    /// </summary>
    /// <param name="clipName"></param>
    /// <returns></returns>
    AudionSettingConfig.AudionConfig GetAudionConfig(string clipName)
    {
        // Searches the assets in list order and returns the first entry that has a clip, so
        // earlier assets win when names repeat. With no match it warns and returns null, which
        // Play treats as nothing to play.
        for (int i = 0; i < audionSettingConfigs.Count; i++)
        {
            AudionSettingConfig.AudionConfig ac = audionSettingConfigs[i].GetAudionConfig(clipName);
            if (ac != null && ac.audionClip != null)
            {
                return ac;
            }
        }
        Debug.LogWarning("没有配置这个音效：" + clipName);
        return null;
    }

    /// <summary>
    /// 设置音量
    /// </summary>
    /// <param name="volume"></param>
    public void SetVolume(float volume)
    {
        // The value is stored for later plays. Only elements that are playing now have their
        // source updated here; idle ones pick it up in PlayAudion.
        this.volume = volume;
        for (int i = 0; i < aps.Count; i++)
        {
            if (aps[i].isPlay)
            {
                aps[i].source.volume = volume;
            }
        }
    }

    public void StopAudion()
    {
    }

    public void StopAudion(string clipName)
    {
        AudionPlayElement ape = GetAudionPlayElementForName(clipName);
        if (ape != null)
        {
            ape.StopClip();
        }
    }

    public void StopBGM(string clipName)
    {
        AudionPlayElement ape = GetAudionPlayElementForName(clipName);
        if (ape != null)
        {
            ape.StopClip();
        }
    }

    public AudionPlayElement PlayBGM(string clipName)
    {
        // The name is remembered so StopBgm can stop the same track later; the element itself is
        // not kept.
        m_currBGM = clipName;
        return PlayBGMAudion(clipName);
    }

    private AudionPlayElement PlayBGMAudion(string clipName)
    {
        AudionPlayElement ape = GetAudionPlayElementForPlay();
        ape.Play(GetAudionConfig(clipName));
        return ape;
    }

    public AudionPlayElement PlayAudion(string clipName)
    {
        AudionPlayElement ape = GetAudionPlayElementForPlay();
        ape.Play(GetAudionConfig(clipName));
        return ape;
    }

    public AudionPlayElement PlayAudion(string clipName,bool isOverride)
    {
        // Without override this is an ordinary play, which may overlap an instance of the same
        // clip that is already playing.
        if (!isOverride)
        {
            return PlayAudion(clipName);
        }
        // With override, an element that last played this name is stopped and reused, so the clip
        // restarts instead of stacking.
        AudionPlayElement ape = GetAudionPlayElementForName(clipName);
        if (ape != null)
        {
            ape.StopClip();
        }
        else
        {
            ape = GetAudionPlayElementForPlay();
        }
        ape.Play(GetAudionConfig(clipName));
        return ape;
    }

    public void StopBgm()
    {
        // Stops by name, so it affects the first element whose clipName matches the remembered
        // track.
        StopAudion(currBGM);
    }

    public void StopSound()
    {
    }

    public void RecoverSound()
    {
    }

    public override void Dispose()
    {
        // Unlike CloseAllAudio this skips StopClip, and it also drops every registered config
        // before the base disposal.
        for (int i = 0; i < aps.Count; i++)
        {
            aps[i].DeleAudio();
        }
        aps.Clear();
        audionSettingConfigs.Clear();
        base.Dispose();
    }
}
