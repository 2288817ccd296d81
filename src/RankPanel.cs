/*
 * Builds a leaderboard of finished runs from the saved history groups plus the current save's
 * group once it has nine recorded times. Groups are sorted by their ninth time, smallest first,
 * and row objects are reused each time the panel opens.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class RankPanel : MonoBehaviour
{
    public UIGrid grid;
    public GameObject rankObj;
    private List<RankUIObj> objs = new List<RankUIObj>();

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        List<PowerGroupEntity> groups = new List<PowerGroupEntity>(AccountFileInfo.Instance.settingInfo.historyGroupEntity);
        // 当前存档已完成全部记录时也参与排名
        if (AccountFileInfo.Instance.settingInfo.datainfo != null && AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData.recordTime.Count == 9)
        {
            // Every group in the list needs at least nine recorded times, because the sort reads
            // index 8.
            groups.Add(AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData);
        }
        // 按最终记录时间从小到大排序
        groups.Sort((x, y) => x.recordTime[8].CompareTo(y.recordTime[8]));
        // Row i shows rank i + 1, so the fastest group gets rank 1. New rows are instantiated only
        // when the pool is shorter than the list.
        for (int i = 0; i < groups.Count; i++)
        {
            RankUIObj temp = null;
            if (objs.Count > i)
            {
                temp = objs[i];
            }
            else
            {
                temp = Instantiate(rankObj, grid.transform).GetComponent<RankUIObj>();
                objs.Add(temp);
            }
            temp.InitObj(i + 1, groups[i]);
        }
        grid.Reposition();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
