/*
 * A serialisable store of timed world events. Each game day, TimeRun drops events older than
 * destoryTime days. When more than nextLimit days have passed since the last creation, it creates
 * a new event with a 5% chance per day. New events are 65% plain events, 15% training and 20%
 * recruitment, and each is mirrored into the main panel's scroll event list. Save and Load pass
 * through to each entry so the list survives JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class ScrollEventControler
{
    public const int nextLimit = 20;//下首首个间隔要大于20天
    public const float creatR = 0.05f;//每一天触发概率
    public const int destoryTime =180;//事件存在时间

    public List<ScrollEventInfo> eventinfos = new List<ScrollEventInfo>();

    [Serializable]
    public class ScrollEventInfo
    {
        [SerializeField]
        public EventEntity EventEntity;
        [SerializeField]
        public NpcEntity EventRecruitHero;
        public ulong creatTime=0;
        public int randy=0;

        /// <summary>
        /// Copies recruitHero into EventRecruitHero before writing, and Load puts it back onto
        /// EventEntity, so the two fields must stay paired.
        /// </summary>
        public void Save()
        {
            this.EventEntity.Save();
            if (this.EventEntity.recruitHero != null)
            {
                EventRecruitHero = this.EventEntity.recruitHero;
                EventRecruitHero.Save();
            }
        }
        public void Load()
        {
            this.EventEntity.Load();
            if (EventRecruitHero != null)
            {
                this.EventEntity.recruitHero = EventRecruitHero;
            }
        }
    }

    public ulong lastCreatTime = 0;
    public void Save()
    {
        for(int i = 0; i < eventinfos.Count; i++)
        {
            eventinfos[i].Save();
        }
    }
    public void Load()
    {
        for (int i = 0; i < eventinfos.Count; i++)
        {
            eventinfos[i].Load();
        }
    }
    public void Reset()
    {
        eventinfos.Clear();
        lastCreatTime = 0;
    }
    public void TimeRun()
    {
        for (int i = 0; i < eventinfos.Count; i++)
        {
            // An event created on day 400 is removed once gameTime passes 580, that is on day 581.
            // i is decremented after RemoveAt so the next entry is not skipped.
            if (GameControler.Instance.gameTime > eventinfos[i].creatTime + destoryTime)
            {
                MainPanel.Instance.scrollEventPanel.RemoveObj(eventinfos[i]);
                eventinfos.RemoveAt(i);
                i--;
            }
        }
        // The random roll happens only once the gap passes 20 days, and lastCreatTime is reset on
        // creation.
        if (GameControler.Instance.gameTime > lastCreatTime + nextLimit && UnityEngine.Random.value < creatR)
        {
            CreatRule();
        }
    }
    void CreatRule()
    {
        float rule = UnityEngine.Random.value;
        EventEntity entity = null;
        // A roll below 0.65 gives a plain event, below 0.8 gives training, and anything else gives
        // recruitment.
        if (rule < 0.65f)
        {
            entity = CreatEvent();
        }
        else if (rule < 0.8f)
        {
            entity = CreatTraining();
        }
        else
        {
            entity = CreatRecruit();
        }
        ScrollEventInfo info = new ScrollEventInfo();
        info.creatTime = GameControler.Instance.gameTime;
        info.EventEntity = entity;
        // The int upper bound is exclusive, so randy ranges from -100 to 99.
        info.randy=UnityEngine.Random.Range(-100,100);
        lastCreatTime = info.creatTime;
        eventinfos.Add(info);
        MainPanel.Instance.scrollEventPanel.AddObj(info);
    }
    EventEntity CreatEvent()
    {
        EventEntity entity = new EventEntity(null, EventState.Event, 0);
        // Rarity goes up by one unless it is already 2.
        if (entity.eventRare != 2)
        {
            entity.eventRare++;
        }
        return entity;
    }
    EventEntity CreatRecruit()
    {
        int talent = 0;
        // In 90% of cases talent is drawn from 1 to groupLevel*10+20; otherwise the upper limit
        // rises to groupLevel*10+50.
        if (UnityEngine.Random.value < 0.9)
        {
            talent = UnityEngine.Random.Range(1, GameControler.Instance.playerGroup.groupLevel * 10 + 21);
        }
        else
        {
            talent = UnityEngine.Random.Range(1, GameControler.Instance.playerGroup.groupLevel * 10 + 51);
        }
        NpcEntity hero = new NpcEntity(GameControler.Instance.playerGroup, talent, 1);
        return new EventEntity(null, EventState.Recruit, 0, hero);
    }
    EventEntity CreatTraining()
    {
        // Training cost ranges from 3 to 9.
        int cost = UnityEngine.Random.Range(3, 10);
        return new EventEntity(null, EventState.Training, cost);
    }
}
