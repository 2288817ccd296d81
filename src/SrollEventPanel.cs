/*
 * Lays out event cards on a strip that scrolls right to left. Each card starts at +x and slides
 * eachDistance per unit of elapsed game time, so it reaches -x after destoryTime units. Cards are
 * pooled between objs, the visible ones, and bufObjs, the ones parked off-screen, and every add or
 * remove is announced through EventManager. InitPanel must run before UpdateFunction so that
 * eachDistance is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;
/// <summary>
/// 任务滚动区域
/// </summary>
public class SrollEventPanel : MonoBehaviour
{
    public int x = 400;
    [HideInInspector]
    public List<ScrollEventObj> objs = new();
    [HideInInspector]
    public List<ScrollEventObj> bufObjs = new();
    public GameObject obj;

    float eachDistance;
    ScrollEventControler _controler { get { return GameControler.Instance.scrollEventControler; } }
    int destoryTime { get { return ScrollEventControler.destoryTime; } }

    public void InitPanel()
    {
        // For example, x = 400 and destoryTime = 20 give 800 / 20 = 40 units per day.
        eachDistance = (float)(x * 2) / destoryTime;

        // Existing cards are parked and pooled, and then one card is rebuilt for each controller
        // entry.
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.localPosition = Vector3.one * 10000;
        }
        bufObjs.AddRange(objs);
        objs.Clear();
        for (int i = 0; i < _controler.eventinfos.Count; i++)
        {
            AddObj(_controler.eventinfos[i]);
        }
        UpdateFunction();
    }
    public void RemoveObj(ScrollEventControler.ScrollEventInfo info)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i].info == info)
            {
                // A card that is being dragged is not moved, so the drag in progress is not
                // disturbed.
                if (!objs[i].isDrag)
                {
                    objs[i].transform.localPosition = Vector3.one * 10000;
                }
                bufObjs.Add(objs[i]);
                // The event is dispatched before the card leaves objs.
                EventManager.Instance.DispatchEvent(EventID.ScrollEventInfoRemove, objs[i]);
                objs.RemoveAt(i);
                return;
            }
        }
    }
    public void AddObj(ScrollEventControler.ScrollEventInfo info)
    {
        ScrollEventObj temp = null;
        if (bufObjs.Count > 0)  // 如果有缓冲池的对象
        {
            temp = bufObjs[0];
            bufObjs.RemoveAt(0); // 从缓冲池移除对象
        }
        else
        {
            temp = Instantiate(obj, transform).GetComponent<ScrollEventObj>();// 实例化对象
        }
        temp.InitObj(info);// 初始化对象
        objs.Add(temp);   // 将对象存储到列表
        EventManager.Instance.DispatchEvent(EventID.ScrollEventInfoAdd, temp);
    }
    public void UpdateFunction()
    {
        for (int i = 0; i < objs.Count; i++)
        {
            // 对象不被拖拽的情况下
            if (!objs[i].isDrag)
            {
                ulong passedDays = GameControler.Instance.gameTime - objs[i].info.creatTime;
                // speed times speedX must be non-zero. stepFraction adds a fraction of a step on top
                // of the whole elapsed ticks.
                float stepFraction = GameControler.Instance.t / (GameControler.Instance.speed * GameControler.Instance.speedX);
                // Worked example: x = 400, eachDistance = 40, passedDays = 5 and stepFraction =
                // 0.5 give 400 - (200 + 20) = 180 horizontally, with randy as the vertical offset.
                objs[i].transform.localPosition = Vector3.right * x + Vector3.left * (passedDays * eachDistance + eachDistance * stepFraction) + Vector3.up * objs[i].info.randy;
            }
        }
    }
}
