/*
 * A draggable card on the scrolling event strip that shows a ScrollEventInfo in one of three
 * looks: a rated event, a recruitable hero's portrait, or a training entry. Dragging remembers
 * where the card sat, and on release it snaps back. If it is dropped on one of the player's own
 * heroes, the event is assigned to that hero and the card leaves both the controller's list and
 * the panel's active list. SrollEventPanel reads isDrag and stops positioning a card while it is
 * dragged.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class ScrollEventObj : UIDragDropItem
{
    public UILabel eventLabelLabel;
    public UILabel eventNameLabel;
    public UILabel eventDengerLabel;
    public UISprite eventSprite;
    public GameObject headobj;
    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;
    public UILabel hpLabel;
    private Transform oldParent;
    private Vector3 oldPosition;
    public ScrollEventControler.ScrollEventInfo info;
    public bool isDrag;

    public void InitObj(ScrollEventControler.ScrollEventInfo info)
    {
        this.info = info;
        switch (info.EventEntity.state)
        {
            case EventState.Event:
                headobj.SetActive(false);
                eventSprite.gameObject.SetActive(true);
                // Level maps to a colour tier: eventLevel / 10 + 1, clamped to 1..10, so level 25
                // uses tier 3 and level 120 uses tier 10. The tier's two colour strings give the
                // top and bottom of the gradient.
                Excel2Json.LevelAttributeConfig configData = ConfigDataManager.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(Mathf.Clamp(info.EventEntity.eventLevel / 10 + 1, 1, 10));
                Color topColor = NGUIText.ParseColor24(configData.color[0], 0);
                Color bottomColor = NGUIText.ParseColor24(configData.color[1], 0);
                eventNameLabel.text = info.EventEntity.eventName;
                // 根据稀有度设置名字颜色
                switch (info.EventEntity.eventRare)
                {
                    // Rarities other than 0, 1 or 2 keep whatever gradient the label last had,
                    // since cards are pooled and reused.
                    case 0:
                        eventNameLabel.gradientTop = Color.white;
                        eventNameLabel.gradientBottom = Color.white;
                        break;
                    case 1:
                        eventNameLabel.gradientTop = Color.magenta;
                        eventNameLabel.gradientBottom = Color.magenta;
                        break;
                    case 2:
                        eventNameLabel.gradientTop = Color.yellow;
                        eventNameLabel.gradientBottom = Color.yellow;
                        break;
                }
                eventSprite.spriteName = "icon_rw" + info.EventEntity.eventRare;
                eventSprite.gradientTop = topColor;
                eventSprite.gradientBottom = bottomColor;
                eventLabelLabel.text = info.EventEntity.eventLevel.ToString();
                eventLabelLabel.gradientTop = topColor;
                eventLabelLabel.gradientBottom = bottomColor;
                // The danger label is shown only when danger is positive.
                eventDengerLabel.gameObject.SetActive(info.EventEntity.denger > 0);
                eventDengerLabel.text = info.EventEntity.denger.ToString();
                break;
            case EventState.Recruit:
                ShowHeadIcon();
                break;
            case EventState.Training:
                // Training entries hide every icon and the level text, leaving only a yellow name.
                headobj.SetActive(false);
                eventSprite.gameObject.SetActive(false);
                eventDengerLabel.gameObject.SetActive(false);
                eventLabelLabel.text = "";
                eventNameLabel.text = info.EventEntity.eventName;
                eventNameLabel.gradientBottom = Color.yellow;
                eventNameLabel.gradientTop = Color.yellow;
                break;
        }
    }

    /// <summary>
    /// 显示招募英雄的头像
    /// </summary>
    public void ShowHeadIcon()
    {
        // The portrait is built from separate layers: a tinted background, a hair sprite chosen by
        // gender and hair id, and a mouth sprite. Talent picks the colour tier with the same clamp
        // used for event levels.
        headobj.SetActive(true);
        eventSprite.gameObject.SetActive(false);
        eventDengerLabel.gameObject.SetActive(false);
        NpcEntity hero = info.EventEntity.recruitHero;
        Excel2Json.LevelAttributeConfig configData = ConfigDataManager.Instance.GetConfigData<Excel2Json.LevelAttributeConfig>(Mathf.Clamp(hero.talent / 10 + 1, 1, 10));
        headicon_bg.color = hero.backColor;
        headicon_hear.spriteName = "HeadIcon_" + (hero.isman ? "b" : "g") + hero.hearid;
        headicon_hear.color = hero.hearColor;
        headicon_mouse.spriteName = "HeadIcon_m" + hero.mouseid;
        hpLabel.text = hero.hp.ToString();
        eventNameLabel.text = hero.name;
        eventNameLabel.gradientBottom = Color.white;
        eventNameLabel.gradientTop = Color.white;
        eventLabelLabel.text = hero.talent.ToString();
        eventLabelLabel.gradientTop = NGUIText.ParseColor24(configData.color[0], 0);
        eventLabelLabel.gradientBottom = NGUIText.ParseColor24(configData.color[1], 0);
    }

    protected override void OnDragStart()
    {
        // Parent and local position are captured before the base drag handling, so they can be
        // restored on release.
        oldParent = transform.parent;
        oldPosition = transform.localPosition;
        isDrag = true;
        base.OnDragStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // The NPCUIobj is looked up on the drop surface itself first.
        NPCUIobj npcObj = surface != null ? surface.GetComponent<NPCUIobj>() : null;
        // The card always returns to its slot first; a successful assignment below then moves it
        // off-screen.
        transform.parent = oldParent;
        transform.localPosition = oldPosition;
        // A surface tagged NpcEventObj is a child of the hero object, so the parent's NPCUIobj is
        // used instead.
        if (surface != null && surface.CompareTag("NpcEventObj"))
        {
            npcObj = surface.transform.parent.GetComponent<NPCUIobj>();
        }
        PowerGroupEntity group = GameControler.Instance.playerGroup;
        // 放到自己的英雄身上时分配任务
        if (npcObj != null && group.npcMap.ContainsKey(npcObj.owner.guid))
        {
            // The link is set both ways: the hero gets the event, and the event records its owner.
            npcObj.owner.eventEntity = info.EventEntity;
            info.EventEntity.owner = npcObj.owner;
            if (GameControler.Instance.scrollEventControler.eventinfos.Contains(info))
            {
                GameControler.Instance.scrollEventControler.eventinfos.Remove(info);
            }
            // RemoveObj puts this card back in the panel's pool, but while isDrag is still true it
            // leaves the position alone, so the next step parks the card off-screen here.
            if (MainPanel.Instance.scrollEventPanel.objs.Contains(this))
            {
                MainPanel.Instance.scrollEventPanel.RemoveObj(info);
            }
            transform.localPosition = Vector3.one * 10000;
            npcObj.RefreshObj();
        }
        // Cleared last, so SrollEventPanel resumes moving the card only after everything above has
        // run.
        isDrag = false;
    }
}
