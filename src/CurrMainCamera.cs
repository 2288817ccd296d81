using UnityEngine;
using Utility;

public class CurrMainCamera : SingletonMonoBehaviour<CurrMainCamera>
{
	//当前MainCamera
	public static Camera mainCamera;
	
	//当前摄像机
	private Camera myCame;


	public Camera came
	{
		get { return myCame; }
	}

	
	/// <summary>
	/// Every enable overwrites the static mainCamera, so the last enabled instance wins.
	/// </summary>
	public void OnEnable()
	{
		myCame = GetComponent<Camera>();
		mainCamera = myCame;
	}
}
