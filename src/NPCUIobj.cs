/*
 * Renders one hero card: name, level number coloured from the level config, hp, talent stars, head
 * icon, and the hero's current event with its progress bar. MainPanel calls InitObj when it binds
 * a new or pooled card, and RefreshObj on each game step. RefreshObj compares cached copies of hp,
 * level and the event object with the owner, so the pop tweens play and the event section is
 * rebuilt only on a change. When an event succeeds with a prestige reward, it sends
 * RandomMoveControler sprites toward MainPanel's fame label, and each sprite adds to the fame
 * tallies when it lands.
 */
using Excel2Json;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class NPCUIobj : MonoBehaviour
{
    public UILabel levelLabel;
    public UISprite levelSprite;
    public UILabel nameLabel;
    public UILabel hpLabel;
    public List<UISprite> stars;
    public UISlider slider;
    public NpcEntity owner;

    [HideInInspector]
    public EventEntity eventEntity;
    public GameObject eventobj;
    public UILabel otherEventLabel;

    public UILabel eventLabelLabel;
    public UILabel eventNameLabel;
    public UILabel eventDengerLabel;
    public UISprite eventSprite;

    public UISprite headicon_bg;
    public UISprite headicon_hear;
    public UISprite headicon_mouse;
    public GameObject eventHead;
    public UISprite headicon_bg_event;
    public UISprite headicon_hear_event;
    public UISprite headicon_mouse_event;

    public TweenPosition levelupTween;

    public TweenPosition hpdownTween;

    /// <summary>
    /// The last values shown, which RefreshObj compares against. _eventEntity starts null, so the
    /// first refresh always builds the event section.
    /// </summary>
    private EventEntity _eventEntity;
    private int _hp;
    private int _level;
    private Timer levelupTimer;
    private Timer hpdownTimer;

    public void InitObj(NpcEntity owner)
    {
        this.owner = owner;
        nameLabel.text = owner.name;


        // Snapshot taken before RefreshObj runs, so binding a card, new or reused, does not play
        // the hp or level pop.
        _hp = owner.hp;
        _level = owner.level;

        // Star i picks a sprite by talent: at least 100 + 10i gives the third sprite, 50 + 10i up
        // to 99 the second, 10i up to 49 the plain one, and anything else hides the star. Talent
        // 65 gives the second sprite on stars 0 and 1 and hides star 2 and the rest.
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(true);
            if (owner.talent >= 100 + i * 10)
                stars[i].spriteName = "icon_xingji3";
            else if (owner.talent >= 50 + i * 10 && owner.talent < 100)
                stars[i].spriteName = "icon_xingji2";
            else if (owner.talent >= 0 + i * 10 && owner.talent < 50)
                stars[i].spriteName = "icon_xingji";
            else stars[i].gameObject.SetActive(false);
        }

        RefreshObj();

        ShowHeadIcon();
    }

    public void ShowHeadIcon()
    {
        headicon_bg.color = owner.backColor;
        headicon_hear.spriteName = string.Format("HeadIcon_{0}{1}", owner.isman ? "b" : "g", owner.hearid);
        headicon_hear.color = owner.hearColor;
        headicon_mouse.spriteName = string.Format("HeadIcon_m{0}", owner.mouseid);
    }
    public void RefreshObj()
    {
        // The config index is level / 10 + 1, clamped to 1..10: level 37 uses 4, and level 95 or
        // higher uses 10.
        LevelAttributeConfig config = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(Mathf.Clamp(owner.level / 10 + 1, 1, 10));
        Color start = NGUIText.ParseColor24(config.color[0], 0), end = NGUIText.ParseColor24(config.color[1], 0);

        levelLabel.text = owner.level.ToString();
        levelLabel.gradientTop = start;
        levelLabel.gradientBottom = end;

        levelSprite.gradientTop = start;
        levelSprite.gradientBottom = end;

        hpLabel.text = owner.hp.ToString();


        // Any hp change, up or down, replays the pop. The previous hide timer is removed first, so
        // a change within 2.9 seconds is not hidden early by the older timer.
        if (_hp != owner.hp)
        {
            _hp = owner.hp;

            if (hpdownTimer != null)
                TimerManager.Instance.RemoveTimer(hpdownTimer);

            hpdownTween.gameObject.SetActive(true);
            hpdownTween.ResetToBeginning();
            hpdownTween.PlayForward();
            hpdownTimer = TimerManager.Instance.AddTimer(2.9f, () =>
            {
                hpdownTimer = null;
                hpdownTween.gameObject.SetActive(false);
            }, Timer.TimerType.GameTimeUpdate);
            EventManager.Instance.DispatchEvent(EventID.HeroHpDownShow, hpLabel.gameObject);
        }
        if (_level != owner.level)
        {
            _level = owner.level;
            if (levelupTimer != null)
                TimerManager.Instance.RemoveTimer(levelupTimer);
            levelupTween.gameObject.SetActive(true);
            levelupTween.ResetToBeginning();
            levelupTween.PlayForward();
            levelupTimer = TimerManager.Instance.AddTimer(2.9f, () =>
            {
                levelupTimer = null;
                levelupTween.gameObject.SetActive(false);
            }, Timer.TimerType.GameTimeUpdate);
        }

        // This compares references: the section is rebuilt only when the owner gets a different
        // EventEntity object, not when fields of the same one change. owner.eventEntity must not
        // be null, because its state is read below.
        if (_eventEntity != owner.eventEntity)
        {
            _eventEntity = owner.eventEntity;

            if (_eventEntity.state == EventState.Event)
            {
                eventHead.SetActive(false);
                eventobj.SetActive(true);
                eventSprite.gameObject.SetActive(true);
                eventDengerLabel.gameObject.SetActive(_eventEntity.denger > 0);
                otherEventLabel.text = "";
                slider.foregroundWidget.color = Color.yellow;
                LevelAttributeConfig eventConfig = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(Mathf.Clamp(_eventEntity.eventLevel / 10 + 1, 1, 10));
                Color eventStart = NGUIText.ParseColor24(eventConfig.color[0], 0), eventEnd = NGUIText.ParseColor24(eventConfig.color[1], 0);

                eventNameLabel.text = _eventEntity.eventName;
                switch (_eventEntity.eventRare)
                {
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


                eventSprite.spriteName = "icon_rw" + _eventEntity.eventRare;
                eventSprite.gradientTop = eventStart;
                eventSprite.gradientBottom = eventEnd;
                // The chance drops 100 points across a 15-level gap. An eventLevel of 15 against
                // hero level 20 gives 100, equal levels give 100 - 33 = 67, and an eventLevel of
                // 30 gives 0. A chance of 70 or more shows green, and 30 or less shows red.
                int prec = 100 - (int)((_eventEntity.eventLevel - owner.level + 5) / 15f * 100);
                prec = Mathf.Clamp(prec, 0, 100);
                eventLabelLabel.text = prec + "% ";
                if (prec >= 70)
                {
                    eventLabelLabel.color = Color.green;
                }
                else if (prec <= 30)
                {
                    eventLabelLabel.color = Color.red;
                }
                else
                {
                    eventLabelLabel.color = Color.white;
                }

                eventDengerLabel.text = _eventEntity.denger + "";
            }
            else if (_eventEntity.state == EventState.Recruit)
            {
                eventHead.SetActive(true);
                eventobj.SetActive(true);
                eventDengerLabel.gameObject.SetActive(false);
                otherEventLabel.text = "";
                slider.foregroundWidget.color = new Color(0, 0, 0.6f);
                LevelAttributeConfig eventConfig = ConfigDataManager.Instance.GetConfigData<LevelAttributeConfig>(Mathf.Clamp(_eventEntity.eventLevel / 10 + 1, 1, 10));
                Color eventStart = NGUIText.ParseColor24(eventConfig.color[0], 0), eventEnd = NGUIText.ParseColor24(eventConfig.color[1], 0);

                eventNameLabel.text = _eventEntity.eventName;
                eventNameLabel.gradientTop = eventStart;
                eventNameLabel.gradientBottom = eventEnd;

                // Same formula spread over 60 levels, so equal levels give 100 - 8 = 92.
                int prec = 100 - (int)((_eventEntity.eventLevel - owner.level + 5) / 60f * 100);
                prec = Mathf.Clamp(prec, 0, 100);
                eventLabelLabel.text = prec + "% ";
                if (prec >= 70)
                {
                    eventLabelLabel.color = Color.green;
                }
                else if (prec <= 30)
                {
                    eventLabelLabel.color = Color.red;
                }
                else
                {
                    eventLabelLabel.color = Color.white;
                }


                // This head shows the hero being recruited, not the owner.
                headicon_bg_event.color = owner.eventEntity.recruitHero.backColor;
                headicon_hear_event.spriteName = string.Format("HeadIcon_{0}{1}", owner.eventEntity.recruitHero.isman ? "b" : "g", owner.eventEntity.recruitHero.hearid);
                headicon_hear_event.color = owner.eventEntity.recruitHero.hearColor;
                headicon_mouse_event.spriteName = string.Format("HeadIcon_m{0}", owner.eventEntity.recruitHero.mouseid);

            }
            else if (_eventEntity.state == EventState.Training)
            {
                eventHead.SetActive(false);
                eventobj.SetActive(false);
                eventSprite.gameObject.SetActive(false);
                eventDengerLabel.gameObject.SetActive(false);

                otherEventLabel.text = _eventEntity.eventName;
                slider.foregroundWidget.color = new Color(0, 0, 0.6f);
            }
            else
            {
                eventHead.SetActive(false);
                eventobj.SetActive(false);
                otherEventLabel.text = _eventEntity.eventName;
                slider.foregroundWidget.color = _eventEntity.state == EventState.Nomal ? Color.green : Color.blue;
                // The Out state fills the bar red and returns, skipping the progress and result
                // code below. Later refreshes keep the bar that way, because the progress update
                // skips Out.
                if (_eventEntity.state == EventState.Out)
                {
                    slider.foregroundWidget.color = Color.red;
                    slider.value = 1;
                    return;
                }
            }
        }

        if (_eventEntity.state != EventState.Out)
            slider.value = Mathf.Clamp((float)_eventEntity.time / _eventEntity.maxTime, 0, 1);


        // Once the event completes, the percentage is replaced by one of two fixed words, shown
        // green when isPass is true and red otherwise.
        if (_eventEntity.state == EventState.Event || _eventEntity.state == EventState.Recruit)
            if (_eventEntity.time == _eventEntity.maxTime)
            {

                eventLabelLabel.text = _eventEntity.isPass ? "成功" : "失败";
                eventLabelLabel.color = _eventEntity.isPass ? Color.green : Color.red;
                // Only the Event state pays prestige, and only when the config gives this rarity a
                // positive amount. That amount is the number of sprites, and the callback runs
                // once per landed sprite.
                if (_eventEntity.state == EventState.Event && _eventEntity.isPass && _eventEntity.config.rareGetPrestige[_eventEntity.eventRare] > 0)
                {
                    int bufeffect = _eventEntity.config.effectPrestige;
                    RandomMoveControler.ShowAnimation(_eventEntity.config.effectPrestige, _eventEntity.config.rareGetPrestige[_eventEntity.eventRare], eventobj.transform.position, MainPanel.Instance.fameLabels[_eventEntity.config.effectPrestige].transform, () =>
                    {
                        // Adds to the reward index and to every lower index, with more going
                        // further down: with effectPrestige 2, index 2 gets 1, index 1 gets 20 and
                        // index 0 gets 40.
                        for (int i = bufeffect, x = 0; i >= 0; i--, x++)
                        {
                            MainPanel.Instance.RefreshFameLabel(i, (ulong)Mathf.Clamp(x * 20, 1, int.MaxValue));
                        }
                    });
                }
            }
    }

    /// <summary>
    /// Only an Event is abandoned. The owner gets a new Idle EventEntity, and because it is a new
    /// object, the next RefreshObj rebuilds the card.
    /// </summary>
    public void QuitEvent()
    {
        if (this.owner.eventEntity.state == EventState.Event)
            this.owner.eventEntity = new EventEntity(this.owner, EventState.Idle,
                0, null);
    }
}
