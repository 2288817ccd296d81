/*
 * Shows one candidate NPC in the hero choice panel: its name, HP, a row of stars graded by talent,
 * and a head icon built from the NPC's colours and sprite ids. Clicking the object hands the NPC
 * to the choose panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChooseNpcObj : MonoBehaviour
{
    public NpcEntity owner;
    public UILabel nameLabel;
    public UILabel hpLabel;
    public List<UISprite> stars;

    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;

    public void InitObj(NpcEntity owner)
    {
        this.owner = owner;

        nameLabel.text = owner.name;
        // Star i uses thresholds raised by i*10. With talent 65, star 0 (tiers at 0/50/100) shows
        // tier 2, star 1 (10/60/110) shows tier 2, and star 2 (20/70/120) shows tier 1. A star
        // whose lowest threshold is above the talent is hidden.
        for(int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(true);
            if (owner.talent >= 100 + i * 10)//三星
            {
                stars[i].spriteName = "icon_xingji3";
            }
            else if (owner.talent >= 50 + i * 10)
            {
                stars[i].spriteName = "icon_xingji2";
            }
            else if (owner.talent >= 0 + i * 10)//一星
            {
                stars[i].spriteName = "icon_xingji";
            }
            else
            {
                stars[i].gameObject.SetActive(false);
            }
        }
        hpLabel.text = owner.hp.ToString();
        ShowHeadIcon();

    }
    public void ShowHeadIcon()
    {
        headicon_bg.color = owner.backColor;
        // The sprite name joins "HeadIcon_", then b or g chosen by isman, then hearid, for example
        // "HeadIcon_b3".
        headicon_hear.spriteName = "HeadIcon_" + (owner.isman ? "b" : "g") + owner.hearid;
        headicon_hear.color = owner.hearColor;
        headicon_mouse.spriteName = "HeadIcon_m" + owner.mouseid;
    }
    private void OnClick()
    {
        MainPanel.Instance.choosePanel.ClickObj(owner);
    }
}
