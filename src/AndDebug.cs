/*
 * Mirrors every Unity log message onto an on-screen NGUI label and keeps only the ten most recent
 * lines. Awake hooks the global log callback into Log, which relies on the singleton instance and
 * its label being assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class AndDebug :SingletonMonoBehaviour<AndDebug>
{
    public UILabel label;
    [HideInInspector]
    public List<string> str = new List<string>();
    private void Awake()
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            Log(condition + ": " + type);
        };
    }
    /// <summary>
    ///  打印log
    /// </summary>
    /// <param name="message"></param>
    public static void Log(string message)
    {
        // When the list is full, the oldest line is dropped so that at most ten remain.
        if (Instance.str.Count == 10)
        {
            Instance.str.RemoveAt(0);
        }
        Instance.str.Add(message);
        // The text is rebuilt from scratch on each call, with the oldest line first.
        Instance.label.text = "";
        for (int i = 0; i < Instance.str.Count; i++)
        {
            Instance.label.text += Instance.str[i] + "\n";
        }

    }
}
