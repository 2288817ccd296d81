/*
 * Hides every guide, then starts each one whose id is not in the saved guideList. It then
 * broadcasts GuideEnd for every recorded id so listeners can react to guides already finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class GuidPanel : MonoBehaviour
{
    int id=0;
    public List<GuideBasic> guides;
    public void OpenPanel()
    {
        for(int i = 0; i < guides.Count; i++)
        {
            guides[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < guides.Count;i++ )
        {
            if (!AccountFileInfo.Instance.settingInfo.guideList.Contains(guides[i].id))
            {
                guides[i].InitGuide();
            }
        }
        for (int i = 0; i < AccountFileInfo.Instance.settingInfo.guideList.Count; i++)
        {
            EventManager.Instance.DispatchEvent(EventID.GuideEnd, AccountFileInfo.Instance.settingInfo.guideList[i]);
        }
    }
}
