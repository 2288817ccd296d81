/*
 * Drives the game clock. Awake publishes the instance with a no-op update. StartGameInfo loads a
 * saved run or builds a new one, then swaps in ProtectUpdate, which advances one game day whenever
 * unpaused frame time reaches speed/speedX. Each day updates the player group, runs yearly logic
 * every 360 days, runs scrolling events, queued end actions and the main panel, and autosaves at
 * each year boundary. CleanGameInfo restores the no-op update and clears timers, listeners and
 * music.
 */
using UnityEngine;
using Utility;
using System;
using System.Collections.Generic;
public class GameControler : MonoBehaviour
{
    public static GameControler Instance;
    public ScrollEventControler scrollEventControler;
    public float speed = 0.1f;
    public ulong gameTime = 360;//游戏以日为单位
    public const int FAME_3_VALUE = 30;
    public  AudioSource audio;
    [HideInInspector]
    public ulong NPC_NEXTGUID=0;
    public PowerGroupEntity playerGroup;
    public bool isAuto = false;
    public int speedX;
    public bool isStop = false;//暂停app
    public float t=0;
    System.Action updateAction;
    [HideInInspector]
    public List<System.Action> endActioning = new List<System.Action>();
    void Awake()
    {
        Instance = this;
        // A no-op so Update does nothing before a game starts.
        updateAction = () => { };
    }
    public void Save()
    {
        Singleton<AccountFileInfo>.Instance.settingInfo.auto = isAuto;
        Singleton<AccountFileInfo>.Instance.settingInfo.combatSpeed = speedX;
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo = new SaveDataInfo();
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.nextGuid = NPC_NEXTGUID;
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.gameTime = gameTime;
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.playerGroupData = playerGroup;
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo.ScrollEventControler = scrollEventControler;
        // The group and the event controller prepare their own data before the whole SettingInfo
        // is written to disk on the last line.
        playerGroup.Save();
        scrollEventControler.Save();
        Singleton<AccountFileInfo>.Instance.Save();
    }
    public void StartGameInfo(AccountFileInfo.SettingInfo dataInfo)
    {
        isAuto = dataInfo.auto;
        speedX = dataInfo.combatSpeed;
        audio.Play();
        // No saved run, so a new run starts: day 360, speed 8, and three NPCs with talents 39, 29
        // and 29, each given an initial event.
        if (dataInfo.datainfo == null)
        {
            gameTime = 360;
            // This overrides the combat speed just read from the settings.
            speedX = 8;
            playerGroup = new PowerGroupEntity();
            scrollEventControler.Reset();
            NpcEntity testNpc = new NpcEntity(playerGroup, 39, 10);
            NpcEntity testNpc1 = new NpcEntity(playerGroup, 29, 10);
            NpcEntity testNpc2 = new NpcEntity(playerGroup, 29, 10);
            playerGroup.npcMap.Add(testNpc.guid, testNpc);
            playerGroup.npcMap.Add(testNpc1.guid, testNpc1);
            playerGroup.npcMap.Add(testNpc2.guid, testNpc2);
            testNpc.eventEntity = new EventEntity(testNpc, EventState.Event, 0);
            testNpc1.eventEntity = new EventEntity(testNpc1, EventState.Event, 0);
            testNpc2.eventEntity = new EventEntity(testNpc2, EventState.Event, 0);
        }
        else
        {
            playerGroup = dataInfo.datainfo.playerGroupData;
            NPC_NEXTGUID = dataInfo.datainfo.nextGuid;
            gameTime = dataInfo.datainfo.gameTime;
            scrollEventControler = dataInfo.datainfo.ScrollEventControler;
            // Load restores what the matching Save calls prepared before writing.
            playerGroup.Load();
            scrollEventControler.Load();
        }
        MainPanel.Instance.InitPanel();
        // Per-frame ticking starts only here.
        updateAction = ProtectUpdate;
    }
    public void CleanGameInfo()
    {
        updateAction = () => { };
        TimerManager.Instance.Dispose();
        EventManager.Instance.CleanAllListener();
        audio.Stop();
    }
    public void Update()
    {
        updateAction();
    }


    void ProtectUpdate()
    {
        if (!isStop)
        {
            t += Time.deltaTime;
            // With speed 0.1 and speedX 8, a day is due each time t reaches 0.0125 s. Since t
            // resets and at most one day runs per frame, the frame rate caps the pace.
            if (t >= speed / speedX)
            {
                t = 0;
                TimeRun();
            }
            MainPanel.Instance.UpdateFunction();
        }
    }
    public void TimeRun()
    {
        if (isStop)
            return;
        gameTime++;
        playerGroup.TimeRun();
        // The check comes after the increment, so going from 719 to 720 triggers YearExcute.
        if (gameTime % 360 == 0)
        {
            playerGroup.YearExcute();
        }
        playerGroup.TimeRunEnd();
        scrollEventControler.TimeRun();
        // Actions queued during the day run after all the updates. Count is re-read on each pass,
        // so actions added while running also run before the Clear.
        for (int i = 0; i < endActioning.Count; i++)
        {
            endActioning[i]();
        }
        endActioning.Clear();
        MainPanel.Instance.TimeRun();
        if (gameTime % 360 == 0)
        {
            // Autosaves once per in-game year, after the panel has updated.
            Save();
        }
    }
}
