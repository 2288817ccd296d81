/*
 * Drives the main game screen. It shows the player group's name, head count, game time, level
 * progress and four fame tallies, and keeps a grid of NPCUIobj cards in step with the group's
 * heroes. InitPanel subscribes to the AddHero and DestoryHero events and builds the first state.
 * After that, each TimeRun call refreshes the labels, animates the level slider and re-sorts the
 * cards by level, sliding them to their new cells. Cards are pooled: removed ones are parked
 * off-screen in bufobjs and reused before any new one is instantiated. Fame labels read buffames,
 * a display copy that ReduceFames and NPCUIobj's reward callbacks adjust.
 */
using Excel2Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utility;

public class MainPanel : UIPanelDecorator
{
    public GuidPanel guidPanel;
    public SettingPanel settingPanel;
    public ChooseNpcPanel choosePanel;
    public SrollEventPanel scrollEventPanel;
    public GamePassedPanel gamePassedPanel;
    /// <summary>
    /// Has no instance of its own: every read goes through GameStartPanel's instance and returns
    /// the panel it holds.
    /// </summary>
    public static MainPanel Instance
    {
        get
        {
            return GameStartPanel.Instance.mainPanel;
        }
    }
    public UIGrid grid;
    public UILabel nameLabel;
    public UILabel timeLabel;
    public UILabel levelLabel;
    public UISlider levelSlider;
    public UILabel levelSliderLabel;
    public List<UILabel> fameLabels;
    public List<UILabel> fameReduceLabels;
    public List<TweenPosition> fameReducetweens;
    [HideInInspector]
    public List<ulong> buffames = new List<ulong>();
    /// <summary>
    /// Label prefixes, indexed the same way as buffames and fameLabels. RefreshFameLabel reads
    /// indices 0 to 3, so each of these lists needs four entries.
    /// </summary>
    List<string> fameName = new List<string>() { "平民：", "贵族：", "皇族：", "世界：" };
    public GameObject npcUIObj;
    /// <summary>
    /// Seconds since the last accepted background click. Update stops adding once it reaches 1,
    /// which is enough because Click_BackGroud only compares it with 0.2.
    /// </summary>
    private float clicktime;

    /// <summary>
    /// Cards currently on the grid, in display order; bufobjs is the pool of parked cards waiting
    /// for reuse.
    /// </summary>
    List<NPCUIobj> objs = new List<NPCUIobj>();
    List<NPCUIobj> bufobjs = new List<NPCUIobj>();
    /// <summary>
    /// Set when a card is removed, so the next TimeRun lays the grid out again even if the sort
    /// order did not change.
    /// </summary>
    private bool repoint;
    private Coroutine moveNpcCoroutine;
    private Coroutine levelSliderCoroutine;
    public GameObject changeNamePanel;
    public UIInput input;
    private void Update()
    {
        if (clicktime < 1)
        {
            clicktime += Time.deltaTime;
        }
    }
    public void UpdateFunction()
    {
        scrollEventPanel.UpdateFunction();
    }
    /// <summary>
    /// Expects the hero guid as the first event argument. It starts the fade-and-slide coroutine on
    /// the matching card itself and flags a relayout; the coroutine drops the card from objs at
    /// once, so the gap closes on the next TimeRun.
    /// </summary>
    void DestoryHero(object[] eventObjs)
    {
        ulong guid = (ulong)eventObjs[0];
        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i].owner.guid == guid)
            {
                objs[i].StartCoroutine(DestoryNpcObj(objs[i]));
                break;
            }
        }
        repoint = true;
    }
    /// <summary>
    /// Takes the front pooled card if there is one, otherwise instantiates one, and places it in
    /// the next free cell. Uses the same two-column layout as MoveNpcObj: with 3 cards, x = (1 - 3
    /// % 2) * cellWidth = 0 and y = -(2 / 2) * cellHeight, which is index 2's cell.
    /// </summary>
    void AddHero(object[] eventObjs)
    {
        NpcEntity entity = eventObjs[0] as NpcEntity;
        NPCUIobj tobj = null;
        if (bufobjs.Count > 0)
        {
            tobj = bufobjs[0];
            bufobjs.RemoveAt(0);
        }
        else
        {
            tobj = GameObject.Instantiate(npcUIObj, grid.transform).GetComponent<NPCUIobj>();
        }
        tobj.transform.parent = grid.transform;
        tobj.InitObj(entity);
        objs.Add(tobj);
        tobj.transform.localPosition = new Vector3((1 - objs.Count % 2) * grid.cellWidth, -(objs.Count - 1) / 2 * grid.cellHeight);
    }
    /// <summary>
    /// Must run before TimeRun: it registers the hero listeners, fills the labels and cards from
    /// the player group and copies the fames into buffames. Progress is the fame at the config's
    /// effectPrestige index over levelup; 30 of 120 gives 0.25 and the label 30/120, and a levelup
    /// of 0 shows a full bar and MAX.
    /// </summary>
    public void InitPanel()
    {
        EventManager.Instance.AddEventListener(EventID.AddHero, AddHero);
        EventManager.Instance.AddEventListener(EventID.DestoryHero, DestoryHero);
        PowerGroupEntity groupEntity = GameControler.Instance.playerGroup;
        nameLabel.text = groupEntity.groupName + "(" + groupEntity.npcMap.Count + "/" + ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupEntity.groupLevel).heroCount + ")";

        LevelAttributeConfig config = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupEntity.groupLevel);
        levelLabel.text = config.name;
        levelSlider.value = config.levelup > 0 ? (float)groupEntity.fames[config.effectPrestige] / config.levelup : 1f;
        levelSliderLabel.text = config.levelup > 0 ? groupEntity.fames[config.effectPrestige] + "/" + config.levelup : "MAX";
        InitNpcs();


        buffames = new List<ulong>(groupEntity.fames);
        RefreshFameLabel();
        scrollEventPanel.InitPanel();



        // At game time 360 the rename panel opens and the game is paused, and Click_ChangeName
        // opens the guide later. At any other time the guide opens right away.
        if (GameControler.Instance.gameTime == 360)
        {
            changeNamePanel.SetActive(true);
            GameControler.Instance.isStop = true;
        }
        else
            guidPanel.OpenPanel();
    }

    /// <summary>
    /// Subtracts a per-index amount from the display fames and plays a "-n" pop on each index that
    /// lost something. reduces needs at least as many entries as fameReducetweens.
    /// </summary>
    public void ReduceFames(ulong[] reduces)
    {

        for (int i = 0; i < fameReducetweens.Count; i++)
        {
            // The timer lambda needs its own copy of i. A lambda capturing the loop variable would
            // see its final value, one past the last label.
            int bufint = i;
            buffames[i] -= reduces[i];
            if (reduces[i] > 0)
            {
                fameReduceLabels[bufint].text = "-" + reduces[i];
                fameReducetweens[i].ResetToBeginning();
                fameReducetweens[i].PlayForward();

                // Clears the pop text 0.1 seconds before its tween ends, counted in game time.
                TimerManager.Instance.AddTimer(fameReducetweens[i].duration - 0.1f,
                    () => fameReduceLabels[bufint].text = "", Timer.TimerType.GameTimeUpdate);
            }
        }
        RefreshFameLabel();
    }
    void RefreshFameLabel()
    {
        // Index 0 is always shown; indices 1 to 3 stay blank while their value is 0.
        fameLabels[0].text = this.fameName[0] + buffames[0].ToString();
        fameLabels[1].text = buffames[1] > 0 ? this.fameName[1] + buffames[1].ToString() : "";
        fameLabels[2].text = buffames[2] > 0 ? this.fameName[2] + buffames[2].ToString() : "";
        fameLabels[3].text = buffames[3] > 0 ? this.fameName[3] + buffames[3].ToString() : "";
    }
    /// <summary>
    /// Callback for a landed reward sprite. It adds to a single index and shows that index even if
    /// the value was 0 before, unlike the full refresh.
    /// </summary>
    public void RefreshFameLabel(int id, ulong addcount)
    {
        buffames[id] += addcount;
        fameLabels[id].text = this.fameName[id] + buffames[id].ToString();
    }

    /// <summary>
    /// Called once per game step. It refreshes the header labels, animates the slider only when
    /// progress moved, refreshes every card and re-sorts the cards by descending level.
    /// </summary>
    public void TimeRun()
    {
        PowerGroupEntity groupEntity = GameControler.Instance.playerGroup;

        nameLabel.text = groupEntity.groupName + "(" + groupEntity.npcMap.Count + "/" + ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupEntity.groupLevel).heroCount + ")";
        timeLabel.text = GlobleHelper.ToTimeString(GameControler.Instance.gameTime);

        LevelAttributeConfig config = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(groupEntity.groupLevel);
        float sliderValue = config.levelup > 0 ? (float)groupEntity.fames[config.effectPrestige] / config.levelup : 1f;
        // levelSliderValue holds the last target, not the value on screen, so a running animation
        // restarts only when there is a new target.
        if (Mathf.Abs(sliderValue - levelSliderValue) > 0.0001f)
        {
            levelSliderValue = sliderValue;
            levelSliderLabel.text = config.levelup > 0 ? groupEntity.fames[config.effectPrestige] + "/" + config.levelup : "MAX";
            if (levelSliderCoroutine != null)
                StopCoroutine(levelSliderCoroutine);
            levelSliderCoroutine = StartCoroutine(LevelSliderMove());
        }

        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].RefreshObj();
        }

        bool changed = false;
        // The sorted copy is compared with objs slot by slot; at the first difference objs becomes
        // the copy and the move animation starts.
        List<NPCUIobj> bufobj = new List<NPCUIobj>(objs);
        bufobj.Sort((x, y) => y.owner.level.CompareTo(x.owner.level));
        for (int i = 0; i < bufobj.Count; i++)
        {
            if (bufobj[i] != objs[i])
            {
                changed = true;
                objs = bufobj;
                break;
            }
        }
        // Any running move is stopped first, so two coroutines never write the same positions; the
        // new move starts from wherever the cards are now.
        if (changed || repoint)
        {
            repoint = false;
            if (moveNpcCoroutine != null)
                StopCoroutine(moveNpcCoroutine);
            moveNpcCoroutine = StartCoroutine(MoveNpcObj());
        }

        // A new level name marks a change of group level; reaching config ID 10 also opens
        // gamePassedPanel.
        if (config.name != levelLabel.text)
        {
            levelLabel.text = config.name;
            if (config.ID == 10)
                gamePassedPanel.OpenPanel();
        }

    }
    public void InitNpcs()
    {
        InitNpcs(GameControler.Instance.playerGroup.npcMap.Values.ToList());
    }
    /// <summary>
    /// Rebuilds the grid from scratch. Every current card is parked far off-screen under this panel
    /// and pooled; then each entity gets the front pooled card or a new one, and grid.Reposition
    /// lays them out. Cards that are not needed stay parked in the pool.
    /// </summary>
    void InitNpcs(List<NpcEntity> showList)
    {

        for (int i = 0; i < objs.Count; i++)
        {

            objs[i].transform.parent = this.transform;
            objs[i].transform.localPosition = Vector3.one * 10000;
        }

        bufobjs.AddRange(objs);
        objs.Clear();

        for (int i = 0; i < showList.Count; i++)
        {
            NPCUIobj tobj = null;
            if (bufobjs.Count > 0)
            {
                tobj = bufobjs[0];
                bufobjs.RemoveAt(0);
            }
            else
            {
                tobj = GameObject.Instantiate(npcUIObj, grid.transform).GetComponent<NPCUIobj>();
            }
            tobj.transform.parent = grid.transform;
            tobj.InitObj(showList[i]);
            objs.Add(tobj);
        }
        grid.Reposition();
    }
    /// <summary>
    /// Advances the game by one step, but only if more than 0.2 seconds have passed since the last
    /// accepted click.
    /// </summary>
    public void Click_BackGroud()
    {
        if (clicktime > 0.2f)
        {
            clicktime = 0;
            GameControler.Instance.TimeRun();
            EventManager.Instance.DispatchEvent(EventID.ClickTimeRun);
        }
    }
    public void Click_Setting()
    {
        settingPanel.OpenPanel();
        EventManager.Instance.DispatchEvent(EventID.OpenSettingPanel);

    }
    public float destoryMoveTime = 2f;
    public int destoryMoveDistance = 50;
    public AnimationCurve destoryCurve;
    /// <summary>
    /// Fades a removed card out while it slides destoryMoveDistance units along destoryCurve, then
    /// returns it to the pool. Cards with a local x above 100 slide right; the others slide left.
    /// </summary>
    IEnumerator DestoryNpcObj(NPCUIobj o)
    {
        Vector3 bufvec = o.transform.localPosition.x > 100 ? Vector3.right : Vector3.left;

        var alpha = o.gameObject.AddComponent<TweenAlpha>();
        alpha.duration = destoryMoveTime;
        alpha.from = 1;
        alpha.to = 0;
        // Removed from objs before the animation, so the sort in TimeRun and MoveNpcObj leave this
        // card alone.
        objs.Remove(o);
        alpha.PlayForward();

        float time = 0;
        Transform transform = o.transform;
        Vector3 basicVec3 = transform.localPosition;
        while (true)
        {
            time += Time.deltaTime;
            float currPoint = destoryCurve.Evaluate(time / (destoryMoveTime));
            transform.localPosition = basicVec3 + currPoint * (destoryMoveDistance * bufvec);
            if (time >= destoryMoveTime)
                break;
            yield return 0;
        }
        // The card is set back to full alpha and the added TweenAlpha destroyed before the card
        // goes back to the pool, so a reused card shows and does not get a second one.
        alpha.ResetToBeginning();
        GameObject.Destroy(alpha);
        bufobjs.Add(o);
        o.transform.parent = this.transform;
        o.transform.localPosition = Vector3.one * 10000f;
    }

    public float moveTime = 1f;
    public AnimationCurve moveCurve;
    /// <summary>
    /// Slides each card from where it is to the cell of its index in objs: x = i % 2 * cellWidth, y
    /// = -(i / 2) * cellHeight, so index 3 ends at (cellWidth, -cellHeight). The local bufobjs here
    /// hides the pool field.
    /// </summary>
    private IEnumerator MoveNpcObj()
    {
        List<NPCUIobj> bufobjs = new List<NPCUIobj>(objs);
        List<Vector3> startvecList = new List<Vector3>();
        List<Vector3> moveVecList = new List<Vector3>();
        for (int i = 0; i < bufobjs.Count; i++)
        {
            startvecList.Add(bufobjs[i].transform.localPosition);
            moveVecList.Add(new Vector3(i % 2 * grid.cellWidth, -(i / 2) * grid.cellHeight) - bufobjs[i].transform.localPosition);
        }

        var time = 0f;
        while (true)
        {
            time += Time.deltaTime;
            for (int i = 0; i < bufobjs.Count; i++)
            {
                // Skips cards that left objs during the move, such as ones being destroyed, so the
                // two animations do not fight over their position.
                if (objs.Contains(bufobjs[i]))
                {

                    bufobjs[i].transform.localPosition = moveCurve.Evaluate(time / (moveTime)) * moveVecList[i] + startvecList[i];
                }
            }
            if (time >= moveTime)
                break;
            yield return 0;
        }
    }


    public float levelSliderMoveTime = 1f;
    private float levelSliderValue;
    public AnimationCurve levelSliderCurve;
    /// <summary>
    /// Eases the slider from the value it shows to the target captured at the start. A restart
    /// partway through begins from the partly moved value.
    /// </summary>
    private IEnumerator LevelSliderMove()
    {
        float oldValue = levelSlider.value, newValue = levelSliderValue;
        float time = 0f;
        while (true)
        {
            time += Time.deltaTime;
            levelSlider.value = levelSliderCurve.Evaluate(time / levelSliderMoveTime) * (newValue - oldValue) + oldValue;
            if (time >= levelSliderMoveTime)
                break;
            yield return 0;
        }

    }
    /// <summary>
    /// Saves the name from the input, refreshes the labels through TimeRun, resumes the game and
    /// opens the guide, finishing what InitPanel held back at game time 360.
    /// </summary>
    public void Click_ChangeName()
    {
        GameControler.Instance.playerGroup.groupName = input.value;
        this.changeNamePanel.SetActive(false);
        this.TimeRun();
        GameControler.Instance.isStop = false;
        guidPanel.OpenPanel();
    }
}
