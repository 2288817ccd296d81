using System;
using System.Collections.Generic;
using System.IO;
using Excel2Json;
using LitJson;
using UnityEngine;
using Utility;

/// <summary>
/// Config tables from StreamingAssets, rows kept per type by ID.
/// </summary>
public class ConfigDataManager : Singleton<ConfigDataManager>
{
    Dictionary<Type, Dictionary<int, object>> datas = new Dictionary<Type, Dictionary<int, object>>();

    public void Init(Action callBack)
    {
        Dictionary<int, object> rows = new Dictionary<int, object>();
        string json = File.ReadAllText(Application.streamingAssetsPath + "/LevelAttributeConfig.json");
        foreach (LevelAttributeConfig row in JsonMapper.ToObject<LevelAttributeConfig[]>(json))
        {
            rows[row.ID] = row;
        }
        datas[typeof(LevelAttributeConfig)] = rows;
        callBack();
    }

    public T GetConfigData<T>(int id)
    {
        Dictionary<int, object> rows;
        object row;
        return datas.TryGetValue(typeof(T), out rows) && rows.TryGetValue(id, out row) ? (T)row : default(T);
    }
}

namespace Excel2Json
{
    /// <summary>
    /// One rank of the group (1..10); heroes and events use the band level / 10 + 1.
    /// </summary>
    public class LevelAttributeConfig
    {
        public int ID;
        public string name;
        public int heroCount;
        /// <summary>
        /// Fame needed in counter effectPrestige to rank up; 0 at the top rank.
        /// </summary>
        public int levelup;
        public int effectPrestige;
        /// <summary>
        /// Two "RRGGBB" gradient colours, top and bottom.
        /// </summary>
        public string[] color;
        /// <summary>
        /// Fame coins by event rarity 0..2.
        /// </summary>
        public int[] rareGetPrestige;
    }
}
