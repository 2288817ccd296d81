/*
 * Drives the game end to end through World: each test builds the scene, sends host commands such
 * as call, type, click and drag to object paths under the start panel or the cloned main panel,
 * steps frames or calls TimeRun directly, and then checks the GameControler and MainPanel
 * singletons, the player group and the save file. Every helper reads the current GameControler
 * instance, so it only works after World.Start has built a scene. Hero, Card, Task and Offer also
 * need a new game to have created the player group. Restart rebuilds the scene on the same data
 * folder, which is how saved state reaches a second run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Utility;
using Xunit;

/// <summary>The game's flows, through the start's scene, each from a fresh scene and data folder.</summary>
public class GameTests
{
    const string Start = "Scene/GameStartPanel";
    /// <summary>
    /// Unity names an instantiated object with a (Clone) suffix, so the main panel is found under
    /// that name; Grid is the parent of the hero cards.
    /// </summary>
    const string Main = "Scene/MainPanel(Clone)";
    const string Grid = Main + "/Grid";

    /// <summary>
    /// Both properties are read through the instance on every use rather than cached, so each test
    /// sees the singletons of its own scene after World.Reset has cleared the old ones.
    /// </summary>
    static GameControler Clock { get { return GameControler.Instance; } }
    static PowerGroupEntity Group { get { return GameControler.Instance.playerGroup; } }

    /// <summary>
    /// Builds a fresh scene, starts a new game, types the name into the rename panel and confirms
    /// it; the rename test shows that the clock is running after this.
    /// </summary>
    static void NewGame(string name = "铁血")
    {
        World.Start();
        World.Do("call " + Start + " Click_StartGame", "type " + Main + "/ChangeNamePanel/input " + name, "call " + Main + " Click_ChangeName");
    }

    /// <summary>
    /// Picks a hero by the npcMap's enumeration order; ElementAt throws when index is not below the
    /// count.
    /// </summary>
    static NpcEntity Hero(int index)
    {
        return Group.npcMap.Values.ElementAt(index);
    }

    /// <summary>
    /// Looks only at active cards under the grid, and Single throws unless exactly one of them
    /// belongs to the hero, so every call also checks there is one card per hero.
    /// </summary>
    static NPCUIobj Card(NpcEntity hero)
    {
        return World.Find(Grid).GetComponentsInChildren<NPCUIobj>(false).Single(card => card.owner == hero);
    }

    /// <summary>
    /// Makes the task due in daysLeft days: with a maxTime of 10 and the default daysLeft of 1,
    /// time becomes 9, so the next TimeRun finishes it.
    /// </summary>
    static EventEntity Task(NpcEntity hero, EventEntity task, int eventLevel, int daysLeft = 1)
    {
        task.owner = hero;
        task.eventLevel = eventLevel;
        task.time = task.maxTime - daysLeft;
        task.Load();
        hero.eventEntity = task;
        return task;
    }

    /// <summary>
    /// The quest is created as an EventState.Event due in one day; rare and denger are set only
    /// after Task has called Load.
    /// </summary>
    static EventEntity Quest(NpcEntity hero, int eventLevel, int rare = 0, int denger = 0)
    {
        EventEntity quest = Task(hero, new EventEntity(hero, EventState.Event, 0), eventLevel);
        quest.eventRare = rare;
        quest.denger = denger;
        return quest;
    }

    /// <summary>
    /// Registers the event on both sides of the scroll list, the controller's list and the panel's
    /// card, and stamps it with today's day so its lifetime starts now.
    /// </summary>
    static ScrollEventControler.ScrollEventInfo Offer(EventEntity task)
    {
        ScrollEventControler.ScrollEventInfo info = new ScrollEventControler.ScrollEventInfo { EventEntity = task, creatTime = Clock.gameTime };
        Clock.scrollEventControler.eventinfos.Add(info);
        MainPanel.Instance.scrollEventPanel.AddObj(info);
        return info;
    }

    /// <summary>
    /// Rebuilds the scene without a new data folder, so whatever was saved is read again.
    /// </summary>
    static void Restart()
    {
        World.Start(false);
    }

    [Fact]
    public void StartScreenShowsVersionAndContinueOnlyWithASave()
    {
        World.Start();
        Assert.Equal("version: " + Application.version, World.Get<UILabel>(Start + "/verLabel").text);
        Assert.False(World.Find(Start + "/continuGameBtn").activeSelf);
        Assert.Same(World.Get<Camera>("Scene/Camera"), CurrMainCamera.mainCamera);
        // Starting a game and saving from the settings panel writes the save whose presence makes
        // the continue button appear after Restart.
        World.Do("call " + Start + " Click_StartGame", "call " + Main + "/SettingPanel Click_Save");
        Restart();
        Assert.True(World.Find(Start + "/continuGameBtn").activeSelf);
    }

    [Fact]
    public void NewGameStartsPausedOnDay360WithThreeHeroesAndAsksBeforeWipingASave()
    {
        World.Start();
        World.Do("call " + Start + " Click_StartGame");
        Assert.Equal(360UL, Clock.gameTime);
        Assert.Equal(3, World.Find(Grid).GetComponentsInChildren<NPCUIobj>(false).Length);
        Assert.True(World.Find(Main + "/ChangeNamePanel").activeSelf && Clock.isStop);
        // The group gets a name and nine record days before saving, so that wiping the save later
        // has a run to move into the history.
        Group.groupName = "旧团";
        Group.recordTime = Enumerable.Range(400, 9).Select(day => (ulong)day).ToList();
        Clock.Save();
        Restart();
        World.Do("call " + Start + " Click_StartGame");
        Assert.True(World.Find(Start + "/messageObj").activeSelf);
        // Cancelling closes the prompt and keeps the saved data in place.
        World.Do("call " + Start + " Click_StartGame_Cancel");
        Assert.False(World.Find(Start + "/messageObj").activeSelf);
        Assert.NotNull(AccountFileInfo.Instance.settingInfo.datainfo);
        // Confirming replaces the save: after Restart there is nothing to continue and the old
        // group is the single entry in historyGroupEntity.
        World.Do("call " + Start + " Click_StartGame", "call " + Start + " Click_StartGame_Ok");
        Restart();
        Assert.False(World.Find(Start + "/continuGameBtn").activeSelf);
        Assert.Equal("旧团", Assert.Single(AccountFileInfo.Instance.settingInfo.historyGroupEntity).groupName);
    }

    [Fact]
    public void RenameStartsTheClockAndAFinishedGuideStaysFinished()
    {
        NewGame();
        Assert.Equal("铁血(3/3)", World.Get<UILabel>(Main + "/nameLabel").text);
        Assert.False(Clock.isStop);
        Assert.True(World.Find(Main + "/GuidPanel/GuideClickBackground").activeSelf);
        World.Frames(13);
        World.Do("call " + Main + " Click_BackGroud");
        Assert.False(World.Find(Main + "/GuidPanel/GuideClickBackground").activeSelf);
        Assert.True(World.Find(Main + "/GuidPanel/GuideSetting").activeSelf);
        // The guide step reached before saving, with the background click hidden and the setting
        // step shown, comes back unchanged through ContinueGame.
        Clock.Save();
        Restart();
        World.Do("call " + Start + " Click_ContinueGame");
        Assert.False(World.Find(Main + "/GuidPanel/GuideClickBackground").activeSelf);
        Assert.True(World.Find(Main + "/GuidPanel/GuideSetting").activeSelf);
    }

    [Fact]
    public void ClockPassesDaysBySpeedPausesAndSavesEachYear()
    {
        NewGame();
        Group.groupLevel = 10;
        ulong day = Clock.gameTime;
        // At the starting speed fifteen frames pass fifteen days; while the setting panel is open
        // no day passes; after TimeSpeed0 and closing, fifteen frames pass only two days, and two
        // background clicks one more.
        World.Frames(15);
        Assert.Equal(day + 15, Clock.gameTime);
        World.Do("call " + Main + " Click_Setting", "call " + Main + "/SettingPanel Click_TimeSpeed0");
        World.Frames(15);
        Assert.Equal(day + 15, Clock.gameTime);
        World.Do("call " + Main + "/SettingPanel ClosePanel");
        World.Frames(15);
        Assert.Equal(day + 17, Clock.gameTime);
        World.Do("call " + Main + " Click_BackGroud", "call " + Main + " Click_BackGroud");
        Assert.Equal(day + 18, Clock.gameTime);
        // Frames run while isStop is set add nothing; a single click afterwards brings the clock
        // to day+19.
        Clock.isStop = true;
        World.Frames(13);
        Clock.isStop = false;
        World.Do("call " + Main + " Click_BackGroud");
        Assert.Equal(day + 19, Clock.gameTime);
        // From day 719 one TimeRun reaches 720, a multiple of 360, and the save file then records
        // that day.
        Clock.gameTime = 719;
        Clock.TimeRun();
        Assert.Contains("\"gameTime\":720", File.ReadAllText(Path.Combine(Application.persistentDataPath, "setting.txt")));
    }

    [Fact]
    public void QuestPassRaisesLevelAndFameAndFailCostsHpThenRestThenANewQuest()
    {
        NewGame();
        Group.groupLevel = 4;
        NpcEntity hero = Hero(0), weak = Hero(1);
        // The level 45 hero passes a level 40 quest of rare 2, while weak, with hp 3, fails a
        // level 60 quest of denger 5 and ends at hp -2, five less.
        hero.level = 45;
        weak.hp = 3;
        Quest(hero, 40, 2);
        EventEntity lost = Quest(weak, 60, 0, 5);
        Clock.TimeRun();
        Assert.Equal(46, hero.level);
        Assert.Equal(new ulong[] { 80, 4, 0, 0 }, Group.fames);
        Assert.Equal("成功", Card(hero).eventLabelLabel.text);
        Assert.Equal(-2, weak.hp);
        Assert.Equal("失败", Card(weak).eventLabelLabel.text);
        // On the next day the passed task turns Nomal and the failed one Out, with the weak hero's
        // slider full.
        Clock.TimeRun();
        Assert.Equal(EventState.Nomal, hero.eventEntity.state);
        Assert.Equal(EventState.Out, weak.eventEntity.state);
        Assert.Equal(1f, Card(weak).slider.value);
        // Ten more days still leave the hero Nomal; only the eleventh brings a new Event, while
        // the weak hero stays Out.
        for (int i = 0; i < 10; i++)
        {
            Clock.TimeRun();
        }
        Assert.Equal(EventState.Nomal, hero.eventEntity.state);
        Clock.TimeRun();
        Assert.Equal(EventState.Event, hero.eventEntity.state);
        Assert.Equal(EventState.Out, weak.eventEntity.state);
    }

    [Fact]
    public void ScrollEventsAppearDriftAndExpire()
    {
        NewGame();
        Group.groupLevel = 10;
        // Runs up to a thousand days until any scroll event appears; index 0 below throws if none
        // did.
        for (int i = 0; i < 1000 && Clock.scrollEventControler.eventinfos.Count == 0; i++)
        {
            Clock.TimeRun();
        }
        ScrollEventControler.ScrollEventInfo info = Clock.scrollEventControler.eventinfos[0];
        ScrollEventObj card = MainPanel.Instance.scrollEventPanel.objs.Single(o => o.info == info);
        MainPanel.Instance.UpdateFunction();
        float x = card.transform.localPosition.x;
        Clock.TimeRun();
        MainPanel.Instance.UpdateFunction();
        // One day moves the card left by 800/180, about 4.44 units, so it crosses 800 units over
        // its 180-day life.
        Assert.Equal(x - 800f / 180, card.transform.localPosition.x, 2);
        // Once the day passes creatTime+180, the event is gone from both the controller's list and
        // the panel's cards.
        while (Clock.gameTime <= info.creatTime + 180)
        {
            Clock.TimeRun();
        }
        Assert.DoesNotContain(info, Clock.scrollEventControler.eventinfos);
        Assert.DoesNotContain(MainPanel.Instance.scrollEventPanel.objs, o => o.info == info);
    }

    [Fact]
    public void DraggedEventsBecomeTasksRecruitsJoinWhenThereIsRoomAndTrainingAddsLevels()
    {
        NewGame();
        NpcEntity hero = Hero(0);
        EventEntity recruit = new EventEntity(null, EventState.Recruit, 0, new NpcEntity(Group, 1, 1));
        Offer(recruit);
        // Dropping the scroll card on the first hero card's event slot gives the hero that event,
        // empties the list and parks the card at x 10000.
        World.Do("drag " + Main + "/SrollEventPanel/ScrollEventObj(Clone) " + Grid + "/NPCUIobj(Clone)/eventobj");
        Assert.Same(recruit, hero.eventEntity);
        Assert.Empty(Clock.scrollEventControler.eventinfos);
        Assert.Equal(10000f, World.Find(Main + "/SrollEventPanel/ScrollEventObj(Clone)").transform.localPosition.x);
        // At the starting rank a finished recruit adds nobody; after raising groupLevel to 2 the
        // next one joins, and the grid and name label show four.
        Task(hero, recruit, 1);
        Clock.TimeRun();
        Assert.Equal(3, Group.npcMap.Count);
        Group.groupLevel = 2;
        Task(hero, new EventEntity(hero, EventState.Recruit, 0, new NpcEntity(Group, 1, 1)), 1);
        Clock.TimeRun();
        Assert.Equal(4, World.Find(Grid).GetComponentsInChildren<NPCUIobj>(false).Length);
        Assert.Equal("铁血(4/4)", World.Get<UILabel>(Main + "/nameLabel").text);
        int level = Hero(1).level;
        // A Training event of level 5 raises the hero's level by exactly five when it finishes.
        Task(Hero(1), new EventEntity(null, EventState.Training, 5), 0);
        Clock.TimeRun();
        Assert.Equal(level + 5, Hero(1).level);
    }

    [Fact]
    public void QuitTaskIdlesAndDismissedHeroLeavesAsTheOthersMoveUp()
    {
        NewGame();
        // The clock is stopped so that no day passes during the dragging and fading below.
        Clock.isStop = true;
        NpcEntity first = Hero(0), second = Hero(1), third = Hero(2);
        // The path finds the first card, the first hero's, and QuitEvent leaves that hero Idle.
        World.Do("call " + Grid + "/NPCUIobj(Clone) QuitEvent");
        Assert.Equal(EventState.Idle, first.eventEntity.state);
        second.level = 11;
        third.level = 12;
        NPCUIobj leaving = Card(first);
        GameObject dismiss = World.Find(Main + "/DestoryNpcUIObj");
        Vector3 home = dismiss.transform.localPosition;
        // Dropped away from any card, the dismiss handle returns to where it started.
        dismiss.SendMessage("OnDragStart");
        dismiss.transform.localPosition = new Vector3(300, 300, 0);
        dismiss.SendMessage("OnDragEnd");
        Assert.Equal(home, dismiss.transform.localPosition);
        // Dropped on the first hero's card, it removes that hero from npcMap.
        World.Do("drag " + Main + "/DestoryNpcUIObj " + Grid + "/NPCUIobj(Clone)");
        Assert.False(Group.npcMap.ContainsKey(first.guid));
        // Thirty frames into the fade the leaving card's alpha is between 0.5 and 0.9.
        World.Frames(30);
        Assert.InRange(leaving.GetComponent<UIWidget>().alpha, 0.5f, 0.9f);
        // After a TimeRun and 150 frames the leaving card is parked at x 10000 without its
        // TweenAlpha, and the remaining cards close up with the level 12 hero at x 0 and the level
        // 11 hero at x 200.
        MainPanel.Instance.TimeRun();
        World.Frames(150);
        Assert.Equal(10000f, leaving.transform.localPosition.x);
        Assert.Null(leaving.GetComponent<TweenAlpha>());
        Assert.Equal(new Vector3(0, 0, 0), Card(third).transform.localPosition);
        Assert.Equal(new Vector3(200, 0, 0), Card(second).transform.localPosition);
        // A hero added afterwards reuses the parked card, with its alpha back at 1.
        NpcEntity recruit = new NpcEntity(Group, 5, 1);
        EventManager.Instance.DispatchEvent(EventID.AddHero, recruit);
        Assert.Same(leaving, Card(recruit));
        Assert.Equal(1f, leaving.GetComponent<UIWidget>().alpha);
    }

    [Fact]
    public void FameRaisesTheRankAndOffersHeroesUntilRankTenPassesTheGame()
    {
        NewGame();
        // Ten fame in the first counter lifts the rank to 2 on the next day, records that day and
        // opens the hero choice with the clock stopped.
        Group.fames[0] = 10;
        Clock.TimeRun();
        Assert.Equal(2, Group.groupLevel);
        Assert.Equal(new[] { Clock.gameTime }, Group.recordTime);
        Assert.True(World.Find(Main + "/ChooseNpcPanel").activeSelf && Clock.isStop);
        // After sixty frames the level slider reads 10/30 to two decimal places.
        World.Frames(60);
        Assert.Equal(10f / 30, World.Get<UISlider>(Main + "/levelSlider").value, 2);
        // Picking a choice adds the hero, closes the panel and restarts the clock.
        World.Do("click " + Main + "/ChooseNpcPanel/ChooseNpcObj1");
        Assert.Equal(4, Group.npcMap.Count);
        Assert.False(World.Find(Main + "/ChooseNpcPanel").activeSelf || Clock.isStop);
        // Left alone for 1810 frames, the choice panel adds a fifth hero by itself and lets the
        // clock run again.
        Group.groupLevel = 4;
        Group.fames[1] = 10;
        Clock.TimeRun();
        Assert.True(Clock.isStop);
        World.Frames(1810);
        Assert.Equal(5, Group.npcMap.Count);
        Assert.False(Clock.isStop);
        Group.groupLevel = 6;
        Group.fames[1] = 60;
        Clock.TimeRun();
        // Quit closes the choice without adding anyone.
        World.Do("call " + Main + "/ChooseNpcPanel Quit");
        Assert.False(World.Find(Main + "/ChooseNpcPanel").activeSelf || Clock.isStop);
        Assert.Equal(5, Group.npcMap.Count);
        // Reaching rank ten shows the game-passed panel and the slider label reads MAX.
        Group.groupLevel = 9;
        Group.fames[2] = 60;
        Clock.TimeRun();
        Assert.True(World.Find(Main + "/gamePassedPanel").activeSelf);
        Assert.Equal("MAX", World.Get<UILabel>(Main + "/levelSliderLabel").text);
    }

    [Fact]
    public void EachYearTakesATenthOfEveryFameCounter()
    {
        NewGame();
        Group.groupLevel = 10;
        Group.fames = new List<ulong> { 100, 50, 9, 0 };
        MainPanel.Instance.buffames = new List<ulong>(Group.fames);
        // The day-720 TimeRun takes a tenth by integer division: 100 becomes 90, 50 becomes 45,
        // and 9 keeps 9 because 9/10 is 0; counters that lose nothing show empty labels, and
        // buffames ends equal to the counters.
        Clock.gameTime = 719;
        Clock.TimeRun();
        Assert.Equal(new ulong[] { 90, 45, 9, 0 }, Group.fames);
        Assert.Equal(new[] { "-10", "-5", "", "" }, MainPanel.Instance.fameReduceLabels.Select(l => l.text ?? ""));
        Assert.Equal(new ulong[] { 90, 45, 9, 0 }, MainPanel.Instance.buffames);
        Assert.Equal("平民：90", MainPanel.Instance.fameLabels[0].text);
    }

    [Fact]
    public void SpeedsFollowTheRankAndASavedGameContinuesAsItWas()
    {
        NewGame();
        string setting = "call " + Main + "/SettingPanel ";
        World.Do("call " + Main + " Click_Setting");
        Assert.True(Clock.isStop);
        // Each speed button is refused one rank below its tuple's rank, leaving speedX at 1 and
        // ending the helper label with the rank's name, and is accepted at that rank; TimeSpeed4
        // sets speedX to 8.
        foreach ((string button, int rank, int speed, string refusal) in new[] { ("Click_TimeSpeed1", 2, 2, "青铜级"), ("Click_TimeSpeed2", 4, 4, "黄金级"), ("Click_TimeSpeed4", 6, 8, "钻石级") })
        {
            Group.groupLevel = rank - 1;
            Clock.speedX = 1;
            World.Do(setting + button);
            Assert.EndsWith(refusal, World.Get<UILabel>(Main + "/SettingPanel/helperLabel").text);
            Assert.Equal(1, Clock.speedX);
            Group.groupLevel = rank;
            World.Do(setting + button);
            Assert.Equal(speed, Clock.speedX);
        }
        // Save and back returns to the start panel; ContinueGame then restores the day, the first
        // hero's name, task, level and owner link, the three cards and the offered scroll event.
        Offer(new EventEntity(null, EventState.Training, 4));
        NpcEntity hero = Hero(0);
        string task = hero.eventEntity.eventName;
        ulong day = Clock.gameTime;
        World.Do(setting + "Click_SaveAndBacktoStartPanel");
        Assert.True(World.Find(Start).activeSelf && World.Find(Start + "/continuGameBtn").activeSelf);
        Restart();
        World.Do("call " + Start + " Click_ContinueGame");
        Assert.Equal(day, Clock.gameTime);
        Assert.Equal((hero.name, task, hero.level), (Hero(0).name, Hero(0).eventEntity.eventName, Hero(0).level));
        Assert.Same(Hero(0), Hero(0).eventEntity.owner);
        Assert.Equal(3, World.Find(Grid).GetComponentsInChildren<NPCUIobj>(false).Length);
        Assert.Equal("训练", Assert.Single(MainPanel.Instance.scrollEventPanel.objs).eventNameLabel.text);
        // The clock runs three days after the rename closes the setting panel; quitting raises
        // Application.quitting and saves day+3.
        bool quit = false;
        Application.quitting += () => quit = true;
        World.Do("call " + Main + " Click_ChangeName");
        World.Frames(3);
        World.Do(setting + "Click_QuitAndSaveGame");
        Assert.True(quit);
        Assert.Contains("\"gameTime\":" + (day + 3), File.ReadAllText(Path.Combine(Application.persistentDataPath, "setting.txt")));
    }

    [Fact]
    public void RankListSortsFinishedRunsByTheirLastRecord()
    {
        World.Start();
        // Builds a run whose nine record days are consecutive and end on last.
        PowerGroupEntity Run(string name, int last)
        {
            return new PowerGroupEntity { groupName = name, recordTime = Enumerable.Range(last - 8, 9).Select(d => (ulong)d).ToList() };
        }
        // Finished runs and the group in the current save are listed together, sorted by their
        // last record day, ascending: 3000, 4000, 5000.
        AccountFileInfo.Instance.settingInfo.historyGroupEntity.AddRange(new[] { Run("甲", 5000), Run("乙", 3000) });
        AccountFileInfo.Instance.settingInfo.datainfo = new SaveDataInfo { playerGroupData = Run("丙", 4000) };
        World.Do("call " + Start + " Click_Rank");
        RankUIObj[] rows = World.Find(Start + "/RankPanel/grid").GetComponentsInChildren<RankUIObj>(false);
        Assert.Equal(new[] { "乙", "丙", "甲" }, rows.Select(r => r.groupName.text));
        Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.idLabel.text));
        Assert.Equal(GlobleHelper.ToTimeString(3000), rows[0].timeLabel.text);
    }

    [Fact]
    public void PassedQuestCoinsFlyToTheFameLabel()
    {
        NewGame();
        // The pass is applied at once, but the fame label only reaches 4 once 120 frames have let
        // the coins arrive; the clock is stopped in between so no further day passes.
        Quest(Hero(0), 5, 2);
        Clock.TimeRun();
        Clock.isStop = true;
        UILabel fame = MainPanel.Instance.fameLabels[0];
        Assert.Equal("平民：0", fame.text);
        World.Frames(120);
        Assert.Equal("平民：4", fame.text);
    }

    [Fact]
    public void ButtonsPlayTheirSounds()
    {
        World.Start();
        World.Frames(1);
        // One frame runs first; then the button click and the three gui commands leave four
        // sources playing, compared here in name order.
        World.Do("click " + Start + "/StartButton", "gui A1", "gui A2", "gui A3");
        IEnumerable<string> playing = World.Find("Scene/AudioManager").GetComponentsInChildren<AudioSource>(true).Where(s => s.isPlaying).Select(s => s.clip.name);
        Assert.Equal(new[] { "area_occupy", "area_unlock", "building_bar", "click" }, playing.OrderBy(n => n));
    }
}
