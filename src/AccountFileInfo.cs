/*
 * Keeps the player's settings and current save as JSON in a file under the persistent data folder.
 * Init creates the file when it is absent, reads it into a fresh SettingInfo, then runs the given
 * callback. Save writes the current SettingInfo back over the same file, so callers edit
 * settingInfo in place before calling it. SaveDataInfo holds the per-run state nested inside the
 * settings.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.Collections;
using Utility;
/// <summary>
/// 账户文件信息 保存玩家存档，玩家设置
/// </summary>
public class AccountFileInfo : Singleton<AccountFileInfo>
{
    public SettingInfo settingInfo;
    string path;
    string appSettingPath;
    System.Action callBack;
    /// <summary>
    /// 初始化
    /// </summary>
    public AccountFileInfo()
    {
        appSettingPath = Application.streamingAssetsPath + "/AppSetting.txt";
        path = Application.persistentDataPath + "/setting.txt";
    }

    public void Init(Action callBack)
    {
        this.callBack = callBack;
        Debug.Log(Application.persistentDataPath);

        Debug.Log(path);
        if (!File.Exists(path))
        {
            Debug.Log("没有文件");
            // File.Create returns an open stream, and closing it at once releases the file so
            // OpenText below can read it.
            File.Create(path).Close();
        }
       Debug.Log("读取文件文件");
        StreamReader sr = File.OpenText(path);
        string str = sr.ReadToEnd();
        sr.Close();
        settingInfo = new SettingInfo();
        // Fields missing from the JSON keep the defaults declared in SettingInfo, because
        // FromJsonOverwrite only overwrites fields present in the text.
        JsonUtility.FromJsonOverwrite(str, settingInfo);
        callBack();
    }

    /// <summary>
    /// Polls once per frame until the request finishes; on error it logs and stops without running
    /// callBack.
    /// </summary>
    IEnumerator LoadSetting()
    {
        WWW loader = new WWW(appSettingPath);
        while (!loader.isDone)
        {
            yield return 0;
        }
        if (!string.IsNullOrEmpty(loader.error))
        {
            Debug.LogError(loader.error);
            yield break;
        }

        callBack();

    }
    
    public void Save()
    {
        string str = JsonUtility.ToJson(settingInfo);
        // Replaces the whole file; settingInfo must already be set by Init, or the result is
        // serialised from null.
        File.WriteAllText(path, str);
    }
    
    #region struct
    [Serializable]
    public class SettingInfo
    {
        public bool auto = false;//是否自动
        public int combatSpeed = 1;
        /// <summary>
        /// Null means no run is in progress; GameStartPanel and GameControler both branch on this.
        /// </summary>
        public SaveDataInfo datainfo;
        [SerializeField]
        public List<int> guideList=new List<int>();
        public bool isBgmOn=true;
        public bool isOtherAudionOn=true;
        [SerializeField]
        public List<PowerGroupEntity> historyGroupEntity = new List<PowerGroupEntity>();
    }

    #endregion
}
[Serializable]
public class SaveDataInfo
{
    public ulong gameTime;
    public ulong nextGuid;
    [SerializeField]
    public PowerGroupEntity playerGroupData;
    [SerializeField]
    public ScrollEventControler ScrollEventControler;
}
