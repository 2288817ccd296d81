/*
 * Plays the sound named by audioName through the AudioManager singleton whenever this object is
 * clicked.
 */
using UnityEngine;
using Utility;

public class ButtonAudioPlay : MonoBehaviour {

	public string audioName ;

	// Use this for initialization
	void Start () {
		UIEventListener.Get (this.gameObject).onClick += delegate(GameObject go){			
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudion(audioName);
		};
	}
	

}
