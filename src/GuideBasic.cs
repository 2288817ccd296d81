using UnityEngine;
using Utility;

/// <summary>
/// One guide step: shown at once (afterId 0) or after guide afterId ends; its endEvent ends it.
/// </summary>
public class GuideBasic : MonoBehaviour
{
    public int id;
    public int afterId;
    public EventID endEvent;

    public void InitGuide()
    {
        if (afterId == 0)
        {
            ShowGuide();
            return;
        }
        EventManager.Instance.AddEventListener(EventID.GuideEnd, (objs) =>
        {
            if (objs.Length > 0 && (int)objs[0] == afterId)
            {
                ShowGuide();
            }
        });
    }

    void ShowGuide()
    {
        // A guide shows once: not while shown, not after it ended.
        if (gameObject.activeSelf || AccountFileInfo.Instance.settingInfo.guideList.Contains(id))
        {
            return;
        }
        gameObject.SetActive(true);
        EventManager.Instance.AddEventListener(endEvent, EndGuide);
    }

    void EndGuide(object[] objs)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        gameObject.SetActive(false);
        AccountFileInfo.Instance.settingInfo.guideList.Add(id);
        EventManager.Instance.DispatchEvent(EventID.GuideEnd, id);
    }
}
