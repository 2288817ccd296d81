/*
 * Shows or hides its own game object, with no other state.
 */
using UnityEngine;

public class GamePassedPanel : MonoBehaviour
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }
    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
