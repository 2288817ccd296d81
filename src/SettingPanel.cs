/*
 * A settings panel that pauses the game while open and lets the player pick a time speed of 1, 2,
 * 4 or 8, each gated by mercenary group level. It also offers save, save and return to the start
 * panel, and save and quit. The entries in timeSpeedSprites match those speeds in order.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class SettingPanel : MonoBehaviour
{
    public UILabel helperLabel;
    public List<UISprite> timeSpeedSprites;
    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // The hint text is cleared each time the panel opens, so an earlier refusal message does
        // not linger.
        helperLabel.text = "";
        GameControler.Instance.isStop = true;
        RefreshTimeSpeedSprite();
    }
    public void ClosePanel()
    {
        gameObject.SetActive(false);
        GameControler.Instance.isStop = false;
    }
    void RefreshTimeSpeedSprite()
    {
        // All markers are hidden first, and a speedX outside 1, 2, 4 and 8 leaves none shown. The
        // list needs at least four entries.
        for (int i = 0; i < timeSpeedSprites.Count; i++)
        {
            timeSpeedSprites[i].gameObject.SetActive(false);
        }
        switch (GameControler.Instance.speedX)
        {
            case 1:
                timeSpeedSprites[0].gameObject.SetActive(true);
                return;
            case 2:
                timeSpeedSprites[1].gameObject.SetActive(true);
                return;
            case 4:
                timeSpeedSprites[2].gameObject.SetActive(true);
                return;
            case 8:
                timeSpeedSprites[3].gameObject.SetActive(true);
                return;
        }
    }
    public void Click_TimeSpeed0()
    {
        GameControler.Instance.speedX = 1;
        RefreshTimeSpeedSprite();
    }
    public void Click_TimeSpeed1()
    {
        // Each speed unlock needs a group level strictly above its threshold: above 1 for x2,
        // above 3 for x4, above 5 for x8. Otherwise the hint label explains why, using NGUI colour
        // markup.
        if (GameControler.Instance.playerGroup.groupLevel > 1)
        {
            GameControler.Instance.speedX = 2;
            RefreshTimeSpeedSprite();
        }
        else
        {
            helperLabel.text = "X2速需要佣兵团等级到达[ffff00]青铜级";
        }
    }
    public void Click_TimeSpeed2()
    {
        if (GameControler.Instance.playerGroup.groupLevel > 3)
        {
            GameControler.Instance.speedX = 4;
            RefreshTimeSpeedSprite();
        }
        else
        {
            helperLabel.text = "X4速需要佣兵团等级到达[ffff00]黄金级";
        }
    }
    public void Click_TimeSpeed4()
    {
        if (GameControler.Instance.playerGroup.groupLevel > 5)
        {
            GameControler.Instance.speedX = 8;
            RefreshTimeSpeedSprite();
        }
        else
        {
            helperLabel.text = "X8速需要佣兵团等级到达[ffff00]钻石级";
        }
    }
    public void Click_Save()
    {
        GameControler.Instance.Save();
    }

    public void Click_SaveAndBacktoStartPanel()
    {
        // Saving comes before CleanGameInfo, so the current state is written before it is cleared.
        // ClosePanel also unpauses the game.
        Click_Save();
        ClosePanel();
        GameControler.Instance.CleanGameInfo();
        MainPanel.Instance.SetActive(false);
        GameStartPanel.Instance.OpenPanel();
    }
    public void Click_QuitAndSaveGame()
    {
        Click_Save();
        // Application.Quit has no effect in the editor, so there only the save takes place.
        Application.Quit();
    }
}
