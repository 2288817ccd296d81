/*
 * Reads key=value settings from GameConfig.text in the streaming assets folder and exposes the
 * online flag and two server addresses. The path is fixed in the constructor. LoadConfig runs the
 * read as a coroutine on the StaticUpdater singleton, so the values keep their defaults until the
 * callback runs. On a load error it logs and stops without calling the callback.
 */
using System.Collections;
using System.Collections.Generic;
using Utility;
using UnityEngine;
using System;
public class GameConfigManager : Singleton<GameConfigManager>
{
    private bool m_isOnline = false;
    private string m_logicServer;
    private string m_assetServer;

    public bool isOnline
    {
        get
        {
            return m_isOnline;
        }

        set
        {
            m_isOnline = value;
        }
    }

    public string logicServer
    {
        get
        {
            return m_logicServer;
        }
    }

    public string assetServer
    {
        get
        {
            return m_assetServer;
        }
    }
    string gameConfigPath = "";
    public GameConfigManager()
    {
        gameConfigPath = UtilTools.CombineString(Application.streamingAssetsPath, "/GameConfig.text");
    }


    public void LoadConfig(Action callBack)
    {
        Singleton<StaticUpdater>.Instance.StartCoroutine(Load(callBack));

    }

    IEnumerator Load(Action callBack)
    {
        Debug.Log(gameConfigPath);
        WWW loader = new WWW(gameConfigPath);

        while (!loader.isDone)
        {
            yield return 0;
        }

        if (!string.IsNullOrEmpty(loader.error))
        {
            Debug.LogError(Application.streamingAssetsPath + "文件不存在" + gameConfigPath);
            Debug.LogError(loader.error);

            yield break;
        }

        string[] configs = loader.text.Split('\n');
        for (int i = 0; i < configs.Length; i++)
        {
            // Empty lines and lines that begin with // carry no setting and are skipped.
            if (configs[i] == null || configs[i].Equals(""))
            {
                continue;
            }

            if (configs[i].IndexOf("//") == 0)
            {
                continue;
            }

            // Stripping \r lets files with Windows line endings parse, e.g. "isOnline=true\r"
            // still gives "true" to bool.Parse.
            configs[i] = configs[i].Replace("\r", "");
            // The value is the text between the first and second '=', so a value that itself
            // contains '=' is cut at that point; keys other than the three below are ignored.
            string[] keyValue = configs[i].Split('=');

            if (keyValue[0].Equals("isOnline"))
            {
                m_isOnline = bool.Parse(keyValue[1]);
            }
            else if (keyValue[0].Equals("logicServer"))
            {
                m_logicServer = keyValue[1];
            }
            else if (keyValue[0].Equals("assetServer"))
            {
                m_assetServer = keyValue[1];
            }

        }

        if (callBack != null)
        {
            callBack();
            Debug.Log("完成");
        }
        Debug.Log("完成");

    }
}
