/*
 * Each time it is enabled, stores its own Camera in the static mainCamera, so the camera enabled
 * last is the one held there.
 */
using UnityEngine;
using Utility;

public class CurrMainCamera : SingletonMonoBehaviour<CurrMainCamera>
{
	//当前MainCamera
	public static Camera mainCamera;
	
	//当前摄像机
	private Camera myCamera;


	public Camera currCamera
	{
		get { return myCamera; }
	}

	
	public void OnEnable()
	{
		myCamera = GetComponent<Camera>();
		mainCamera = myCamera;
	}
}
