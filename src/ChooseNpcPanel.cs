/*
 * Runs a timed choice of one new hero. OpenPanel makes one random NPC per slot and pauses the game
 * clock. Picking one adds it to the player group, closes the panel and broadcasts AddHero. The
 * slider counts down, and when time runs out a random candidate is picked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utility;
public class ChooseNpcPanel : MonoBehaviour
{
    public List<ChooseNpcObj> objs;
    List<NpcEntity> heros;
    public UISlider slider;
    private float time;
    public float maxTime = 30;
    public void OpenPanel()
    {
        heros = new List<NpcEntity>();
        for (int i = 0; i < objs.Count; i++)
        {
            // Talent is drawn from 1 to groupLevel*10+20, because the int upper bound of
            // Random.Range is exclusive; at level 1 that gives 1 to 30.
            heros.Add(new NpcEntity(GameControler.Instance.playerGroup, UnityEngine.Random.Range(1, GameControler.Instance.playerGroup.groupLevel * 10 + 21), 1));
            objs[i].InitObj(heros[i]);
        }
        time = 0;
        gameObject.SetActive(true);
        GameControler.Instance.isStop = true;
    }
    public void ClickObj( NpcEntity hero)
    {
        GameControler.Instance.playerGroup.npcMap.Add(hero.guid, hero);
        ClosePanel();
        EventManager.Instance.DispatchEvent(EventID.AddHero, hero);
    }
    public void Quit()
    {
        ClosePanel();
    }
    public void Update()
    {
        time += Time.deltaTime;
        // Update only runs while the panel is active, and ClickObj deactivates it, so the
        // automatic pick fires once per opening.
        if (time > maxTime)
        {
            ClickObj(heros[UnityEngine.Random.Range(0, heros.Count)]);
        }
        // The slider falls from 1 to 0 over maxTime seconds and is clamped at 0 after that.
        slider.value = Mathf.Clamp(maxTime - time, 0, maxTime) / maxTime;
    }
    public void ClosePanel()
    {
        gameObject.SetActive(false);
        GameControler.Instance.isStop = false;
    }

}
