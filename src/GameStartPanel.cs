/*
 * Title screen. Awake chains asset bundle setup, config loading and account file loading, and only
 * when all three finish does it create the main panel, mark itself ready and show itself. Continue
 * resumes the saved run. New Game asks for confirmation when a save exists, archives a finished
 * run into history, clears the save and starts a fresh run.
 */
using UnityEngine;
using Utility;
public class GameStartPanel : MonoBehaviour
{
    public static GameStartPanel Instance;
    public RankPanel rankPanel;
    public GameObject mainPanelobj;
    [HideInInspector]
    public MainPanel mainPanel;
    public UILabel verLabel;
    public GameObject continuGameBtn;
    bool isConfigReady = false;
    public GameObject messageObj;
    public void Awake()
    {
        Instance = this;
        verLabel.text = "version: " + Application.version;
        // Each step starts inside the previous step's callback, so settingInfo exists before
        // OpenPanel reads it.
        SingletonMonoBehaviour<AssetBundleLoadManager>.Instance.InitAssetsManager(() =>
        {
            ConfigDataManager.Instance.Init(() =>
               {
                   AccountFileInfo.Instance.Init(() =>
                   {
                       mainPanel = Instantiate(mainPanelobj, transform.parent).GetComponent<MainPanel>();
                       isConfigReady = true;
                       OpenPanel();
                   });
               });
        });
    }
    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // Continue is offered only when a run is saved.
        continuGameBtn.SetActive(AccountFileInfo.Instance.settingInfo.datainfo != null);

    }
    void ClosePanel()
    {
        gameObject.SetActive(false);
    }
    public void Click_ContinueGame()
    {
        // Clicks are ignored until the loading chain has completed.
        if (isConfigReady)
        {
            ClosePanel();
            mainPanel.SetActive(true);
            GameControler.Instance.StartGameInfo(AccountFileInfo.Instance.settingInfo);
        }
    }
    public void Click_StartGame()//开始新游戏需要清除自动存档
    {
        if (isConfigReady)
        {
            if (AccountFileInfo.Instance.settingInfo.datainfo != null)
            {
                messageObj.SetActive(true);
            }
            else
            {
                Click_StartGame_Ok();
            }
        }
    }
    public void Click_StartGame_Ok()
    {
        messageObj.SetActive(false);
        ClosePanel();
        mainPanel.SetActive(true);
        if (AccountFileInfo.Instance.settingInfo.datainfo != null)
        {
            // A run whose recordTime holds exactly 9 entries is reduced with SaveSimple and added
            // to historyGroupEntity before the slot is cleared.
            if (AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData.recordTime.Count == 9)
            {
                AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData.SaveSimple();
                AccountFileInfo.Instance.settingInfo.historyGroupEntity.Add(AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData);
            }
            AccountFileInfo.Instance.settingInfo.datainfo = null;
            // Writing now puts the cleared slot and any new history entry in the file before the
            // new run begins.
            AccountFileInfo.Instance.Save();
        }
        // Cleared in both branches, so StartGameInfo always takes its new-game path here.
        AccountFileInfo.Instance.settingInfo.datainfo = null;
        GameControler.Instance.StartGameInfo(AccountFileInfo.Instance.settingInfo);
    }
    public void Click_StartGame_Cancel()
    {
        messageObj.SetActive(false);
    }
    public void Click_Rank()
    {
        rankPanel.OpenPanel();

    }
    public void Click_AuthorInfo()
    {

    }
    public void Click_QuitGame()
    {
        Application.Quit();
    }
}
