/*
 * Draws three on-screen buttons that each play a named clip through the AudioManager singleton;
 * the second button also passes true as a second argument.
 */
using UnityEngine;
using Utility;

public class TestAudion : MonoBehaviour {
    void OnGUI()
    {
        if (GUILayout.Button("A1"))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudion("area_occupy");
        }
        if (GUILayout.Button("A2"))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudion("area_unlock",true);
        }

        if (GUILayout.Button("A3"))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayAudion("building_bar");
        }

    }

}
