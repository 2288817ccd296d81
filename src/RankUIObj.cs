/*
 * Fills one leaderboard row with the rank, the group name and the group's final recorded time,
 * formatted by GlobleHelper.ToTimeString.
 */
using UnityEngine;

public class RankUIObj : MonoBehaviour
{
    public UILabel idLabel;
    public UILabel groupName;
    public UILabel timeLabel;
    private PowerGroupEntity group;

    public void InitObj(int id, PowerGroupEntity group)
    {
        this.group = group;
        idLabel.text = id.ToString();
        groupName.text = group.groupName;
        // 从time数组的最后一个元素取时间
        timeLabel.text = GlobleHelper.ToTimeString(group.recordTime[group.recordTime.Count - 1]);
    }
}
