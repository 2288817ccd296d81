/*
 * Holds the state of the mercenary group and its heroes and moves it forward one day at a time.
 * PowerGroupEntity owns the heroes in npcMap and uses npcList as their serialized copy. Save fills
 * the list before writing, and Load rebuilds the map and relinks each hero's event, whose owner is
 * not serialized. Each day, TimeRun advances every hero's EventEntity and TimeRunEnd checks for a
 * rank-up. An event that finishes settles its outcome in End: it changes the hero's level or hp or
 * the group's fame, or queues a recruit on GameControler.endActioning.
 */
using System;
using System.Collections.Generic;
using Excel2Json;
using UnityEngine;
using Utility;

public enum EventState { Idle, Nomal, Event, Recruit, Training, Out }

/// <summary>
/// The player's mercenary group: rank, the four fame counters and the heroes.
/// </summary>
[Serializable]
public class PowerGroupEntity
{
    public string groupName = "佣兵团";
    public int groupLevel = 1;
    public List<ulong> fames = new List<ulong>() { 0, 0, 0, 0 };
    /// <summary>
    /// Day of each rank-up; nine entries make a finished run.
    /// </summary>
    public List<ulong> recordTime = new List<ulong>();
    [NonSerialized]
    public Dictionary<ulong, NpcEntity> npcMap = new Dictionary<ulong, NpcEntity>();
    public List<NpcEntity> npcList = new List<NpcEntity>();

    public void Save()
    {
        // The list is rebuilt from the map, so it holds exactly the heroes now in the group.
        npcList = new List<NpcEntity>(npcMap.Values);
        foreach (NpcEntity hero in npcList)
        {
            hero.Save();
        }
    }
    public void Load()
    {
        npcMap = new Dictionary<ulong, NpcEntity>();
        foreach (NpcEntity hero in npcList)
        {
            // The indexer overwrites, so of two heroes with the same guid only the later one
            // stays.
            npcMap[hero.guid] = hero;
            hero.Load();
        }
    }
    /// <summary>
    /// Drops the heroes, for the history list.
    /// </summary>
    public void SaveSimple()
    {
        npcList = new List<NpcEntity>();
        npcMap = new Dictionary<ulong, NpcEntity>();
    }
    public void TimeRun()
    {
        // A copy is iterated, so a change to npcMap during a hero's TimeRun can't break the loop.
        foreach (NpcEntity hero in new List<NpcEntity>(npcMap.Values))
        {
            hero.eventEntity.TimeRun();
        }
    }
    /// <summary>
    /// Each counter loses a tenth once a year.
    /// </summary>
    public void YearExcute()
    {
        ulong[] reduces = new ulong[fames.Count];
        for (int i = 0; i < fames.Count; i++)
        {
            // Integer division: a counter of 25 loses 2 and keeps 23, and a counter below 10 loses
            // nothing.
            reduces[i] = fames[i] / 10;
            fames[i] -= reduces[i];
        }
        MainPanel.Instance.ReduceFames(reduces);
    }
    /// <summary>
    /// Ranks up when the rank's counter reaches levelup, and offers heroes if there is room.
    /// </summary>
    public void TimeRunEnd()
    {
        LevelAttributeConfig config = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupLevel);
        // A levelup of 0 or less means there is no rank past this one. With effectPrestige 1 and
        // levelup 100, a fames[1] of 120 ranks up; at most one rank is gained per call.
        if (config.levelup > 0 && fames[config.effectPrestige] >= (ulong)config.levelup)
        {
            groupLevel++;
            recordTime.Add(GameControler.Instance.gameTime);
            // The hero count is compared with the new rank's heroCount, so the panel opens only
            // when there is a free place.
            if (npcMap.Count < ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupLevel).heroCount)
            {
                MainPanel.Instance.choosePanel.OpenPanel();
            }
        }
    }
}

[Serializable]
public class NpcEntity
{
    static readonly string[] surnames = { "李", "王", "张", "刘", "陈", "杨", "赵", "周" };
    static readonly string[] givenNames = { "云", "风", "雪", "峰", "月", "龙", "青", "山" };
    public ulong guid;
    public string name;
    public int talent;
    public int level;
    public int hp;
    public bool isman;
    public int hearid;
    public int mouseid;
    public Color backColor;
    public Color hearColor;
    public EventEntity eventEntity;

    public NpcEntity(PowerGroupEntity group, int talent, int level)
    {
        guid = GameControler.Instance.NPC_NEXTGUID++;
        name = surnames[UnityEngine.Random.Range(0, surnames.Length)] + givenNames[UnityEngine.Random.Range(0, givenNames.Length)];
        this.talent = talent;
        this.level = level;
        isman = UnityEngine.Random.value < 0.5f;
        // Range on ints excludes the top value, so both ids fall between 1 and 3.
        hearid = UnityEngine.Random.Range(1, 4);
        mouseid = UnityEngine.Random.Range(1, 4);
        backColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        hearColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        hp = 50 + talent;
        // A new hero starts Idle with the default maxTime of 10 days.
        eventEntity = new EventEntity(this, EventState.Idle, 0);
    }
    public void Save()
    {
        eventEntity.Save();
    }
    public void Load()
    {
        // owner is not serialized, so it is set again before the event loads.
        eventEntity.owner = this;
        eventEntity.Load();
    }
}

/// <summary>
/// A hero's task. It runs one day per TimeRun, ends at maxTime, and the day after the hero gets the next one.
/// </summary>
[Serializable]
public class EventEntity
{
    static readonly string[] eventNames = { "讨伐哥布林", "护送商队", "清剿山贼", "探索遗迹", "猎杀魔狼", "守卫村庄" };
    [NonSerialized]
    public NpcEntity owner;
    public EventState state;
    public string eventName;
    public int eventLevel;
    public int eventRare;
    public int denger;
    public int time;
    public int maxTime = 10;
    public int cost;
    public bool isPass;
    public NpcEntity recruitHero;
    /// <summary>
    /// Load rebuilds this from eventLevel.
    /// </summary>
    [NonSerialized]
    public LevelAttributeConfig config;

    public EventEntity(NpcEntity owner, EventState state, int cost, NpcEntity recruitHero = null)
    {
        this.owner = owner;
        this.state = state;
        this.cost = cost;
        this.recruitHero = recruitHero;
        switch (state)
        {
            case EventState.Event:
                // The event's level is the hero's level plus -5 to 5, and at least 1, so a hero of
                // level 12 gets 7 to 17.
                eventLevel = Mathf.Max(1, (owner != null ? owner.level : GameControler.Instance.playerGroup.groupLevel * 10) + UnityEngine.Random.Range(-5, 6));
                float rare = UnityEngine.Random.value;
                // Rarity is 0 at 70%, 1 at 25% and 2 at 5%.
                if (rare < 0.7f)
                {
                    eventRare = 0;
                }
                else if (rare < 0.95f)
                {
                    eventRare = 1;
                }
                else
                {
                    eventRare = 2;
                }
                // The value ranges from 0 to eventLevel / 10 + 1, so level 17 gives 0 to 2.
                denger = UnityEngine.Random.Range(0, eventLevel / 10 + 2);
                maxTime = 30;
                eventName = eventNames[UnityEngine.Random.Range(0, eventNames.Length)];
                break;
            case EventState.Recruit:
                eventLevel = recruitHero.talent;
                maxTime = 30;
                eventName = "招募" + recruitHero.name;
                break;
            case EventState.Training:
                // A cost of 2 means 20 days and, on End, two more levels. Nomal, Idle and Out keep
                // 10 days.
                maxTime = cost * 10;
                eventName = "训练";
                break;
            case EventState.Nomal:
                eventName = "休息";
                break;
            case EventState.Idle:
                eventName = "空闲";
                break;
            case EventState.Out:
                eventName = "阵亡";
                break;
        }
        // This sets config from eventLevel. States other than Event and Recruit leave eventLevel
        // at 0 and so use level 1.
        Load();
    }

    /// <summary>
    /// One day: progress until maxTime (then the event ends); the day after, the next event.
    /// </summary>
    public void TimeRun()
    {
        if (state == EventState.Out)
        {
            return;
        }
        // With maxTime 10, calls 1 to 10 count time up and the 10th also runs End; the 11th makes
        // the next event. A Training with cost 0 has maxTime 0, so End never runs and the first
        // call moves on.
        if (time < maxTime)
        {
            time++;
            if (time == maxTime)
            {
                End();
            }
            return;
        }
        EventState next;
        // A hero reaches Out here, on the day after an event leaves hp at 0 or less. Every event
        // made here has cost 0.
        if (owner.hp <= 0)
        {
            next = EventState.Out;
        }
        else if (state == EventState.Nomal || state == EventState.Idle)
        {
            next = EventState.Event;
        }
        else
        {
            next = EventState.Nomal;
        }
        owner.eventEntity = new EventEntity(owner, next, 0);
    }

    void End()
    {
        if (state == EventState.Training)
        {
            isPass = true;
            owner.level += cost;
        }
        if (state != EventState.Event && state != EventState.Recruit)
        {
            return;
        }
        // The same chance the card shows.
        int chance = Mathf.Clamp(100 - (int)((eventLevel - owner.level + 5) / (state == EventState.Event ? 15f : 60f) * 100), 0, 100);
        isPass = UnityEngine.Random.Range(0, 100) < chance;
        PowerGroupEntity group = GameControler.Instance.playerGroup;
        if (!isPass)
        {
            // denger is set only for Event, so a failed recruit costs no hp.
            owner.hp -= denger;
        }
        else if (state == EventState.Event)
        {
            owner.level++;
            // The sum the flying coins add to the fame labels.
            for (int i = config.effectPrestige; i >= 0; i--)
            {
                // Rank i gets rareGetPrestige[eventRare] times (effectPrestige - i) * 20, or times
                // 1 when that is 0. With effectPrestige 2 and a rare value of 5, ranks 2, 1 and 0
                // get 5, 100 and 200.
                group.fames[i] += (ulong)(config.rareGetPrestige[eventRare] * Mathf.Max(1, (config.effectPrestige - i) * 20));
            }
        }
        else
        {
            NpcEntity hero = recruitHero;
            // The recruit joins only when the queued action runs, and only if the group then has
            // fewer heroes than its rank allows; otherwise the hero is dropped. Add throws on a
            // guid that is already present.
            GameControler.Instance.endActioning.Add(() =>
            {
                if (group.npcMap.Count < ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(group.groupLevel).heroCount)
                {
                    hero.Load();
                    group.npcMap.Add(hero.guid, hero);
                    EventManager.Instance.DispatchEvent(EventID.AddHero, hero);
                }
            });
        }
    }

    public void Save()
    {
        recruitHero?.Save();
    }
    public void Load()
    {
        // An eventLevel of 17 gives level 2, 95 gives 10, and 0 gives 1.
        config = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(Mathf.Clamp(eventLevel / 10 + 1, 1, 10));
        recruitHero?.Load();
    }
}
