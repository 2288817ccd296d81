/*
 * Displays one research slot: a progress slider driven by the owning hero's event time, the hero's
 * portrait, and the hero's level and hp coloured by tier. RefreshObj can be called repeatedly; the
 * portrait is rebuilt only when the owner changes.
 */
using UnityEngine;
using Utility;

public class TechObj : MonoBehaviour
{
    public int id;
    public UISlider slider;
    public UILabel levelLabel;
    /// <summary>
    /// 掌管研究项目的英雄
    /// </summary>
    public NpcEntity owner;
    public UILabel heroLabel;
    public UISprite heroSprite;
    public UILabel hpLabel;
    public GameObject heroobj;


    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;
    private NpcEntity lastowner;
    public void RefreshObj()
    {
        if (owner != null)
        {
            // The float cast keeps the ratio fractional, so time 30 of maxTime 120 gives 0.25. It
            // needs the owner's eventEntity to be set and maxTime to be non-zero.
            slider.value = (float)owner.eventEntity.time / owner.eventEntity.maxTime;
        }
        else
        {
            slider.value = 0;
        }
        // lastowner starts null, so a first refresh with no owner leaves heroobj in its scene
        // state.
        if (lastowner != owner)
        {
            ShowHeadIcon();
            lastowner = owner;
        }
        if (owner != null)
        {
            // Tier is level / 10 + 1, clamped to 1..10, so level 57 uses tier 6 and level 0 uses
            // tier 1.
            Excel2Json.LevelAttributeConfig configData = ConfigDataManager.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(Mathf.Clamp(owner.level / 10 + 1, 1, 10));
            heroLabel.text = owner.level.ToString();
            heroLabel.gradientTop = NGUIText.ParseColor24(configData.color[0], 0);
            heroLabel.gradientBottom = NGUIText.ParseColor24(configData.color[1], 0);
            heroSprite.gradientTop = NGUIText.ParseColor24(configData.color[0], 0);
            heroSprite.gradientBottom = NGUIText.ParseColor24(configData.color[1], 0);
            hpLabel.text = owner.hp.ToString();
        }
        
    }
    /// <summary>
    /// 选择填充
    /// </summary>
    public  void ShowHeadIcon()
    {
        if (owner != null)
        {
            heroobj.SetActive(true);
            headicon_bg.color = owner.backColor;
            headicon_hear.spriteName = "HeadIcon_" + (owner.isman ? "b" : "g") + owner.hearid;
            headicon_hear.color = owner.hearColor;
            headicon_mouse.spriteName = "HeadIcon_m" + owner.mouseid;
        }
        else
        {
            heroobj.SetActive(false);
        }
    }
}
