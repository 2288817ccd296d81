/*
 * A ScriptableObject asset, created from the editor menu, that holds a serialized list of named
 * clip settings for AudioManager to search by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音乐设置配置单
/// </summary>
[CreateAssetMenu(menuName = "AudionSetting/CreateConfig" ,fileName = "修改此处名字方便归类")]
public class AudionSettingConfig : ScriptableObject
{
    [Serializable]
    public class AudionConfig
    {
        /// <summary>
        /// 描述这个音效作用
        /// </summary>
        public string describe = "描述这个音效作用";
        /// <summary>
        /// 音效文件
        /// </summary>
        public AudioClip audionClip;
        /// <summary>
        /// 音效名字
        /// </summary>
        public string audionName = "";
        /// <summary>
        /// 延迟时间
        /// </summary>
        public float delayTime = 0;
        /// <summary>
        /// 是否循环
        /// </summary>
        public bool isLoop = false;
    
        public float max = 1;
    }

    [SerializeField]
    [HideInInspector]
    private List<AudionConfig> configs = new List<AudionConfig>();

    /// <summary>
    /// Returns the first entry whose name matches and whose clip is assigned. Entries without a
    /// clip are skipped, and a null list or no match gives null.
    /// </summary>
    public AudionConfig GetAudionConfig(string clipName)
    {
        if (configs == null)
        {
            return null;
        }
        for (int i = 0; i < configs.Count; i++)
        {
            if (configs[i].audionClip == null)
            {
                continue;
            }
            if (configs[i].audionName == clipName)
            {
                return configs[i];
            }
        }
        return null;
    }
}
