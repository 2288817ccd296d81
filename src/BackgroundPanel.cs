/*
 * Keeps one shared semi-transparent backdrop just under whichever decorated window is on top,
 * treating the windows as a stack. Adding a window pushes the current one onto the list and makes
 * the new one current. Removing the current window restores the last pushed entry and its depth,
 * or hides the backdrop when the list is empty. Clicks on the backdrop reach only the current
 * window.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

/// <summary>
/// UIPanel半透明视图管理者
/// </summary>
public class BackgroundPanel : MonoBehaviour {
    public UIPanel uipanel;
    Utility.UIPanelDecorator currPanelDecort;
    List<Utility.UIPanelDecorator> panelDecorator = new List<UIPanelDecorator>();
    public void AddUIPanelDecorator(Utility.UIPanelDecorator panel,int depth)
    {
        if (currPanelDecort != null)
        {
            // A window that is added again is first taken out of the list, so it does not also
            // stay lower in the stack.
            if (panelDecorator.Contains(panel)) {
                panelDecorator.Remove(panel);
            }
        
            panelDecorator.Add(currPanelDecort);
            currPanelDecort = panel;
        }
        SetDepth(depth);
        currPanelDecort = panel;

    }
    public void ClickObjcet()
    {
        if (currPanelDecort != null)
        {
            currPanelDecort.OnClickBlackBG();
        }
    }

    /// <summary>
    /// 设置图层
    /// </summary>
    /// <param name="depth">Depth.</param>
    void SetDepth(int depth)
    {
        uipanel.depth = depth - 1;
        // Activating here undoes the hiding done when the last window was removed, so a later add
        // shows the backdrop again.
        gameObject.SetActive(true);
    }

    public void RemoveUIPanelDecorator(Utility.UIPanelDecorator panel)
    {

        if (panel == currPanelDecort)
        {
            if (panelDecorator.Count > 0)
            {
                currPanelDecort = panelDecorator[panelDecorator.Count - 1];
                // Backdrop goes just under the restored window, e.g. depth 10 gives 9.
                SetDepth(currPanelDecort.depth);

                panelDecorator.Remove(currPanelDecort);
            }
            else
                if (panelDecorator.Count <= 0)
                {
                    // Stack empty: no current window, hide the backdrop.
                    currPanelDecort = null;
                    gameObject.SetActive(false);
                }
           
        }
        else if (panelDecorator.Contains(panel))
        {
            panelDecorator.Remove(panel);
        }


    }

}
