using UnityEngine;
using System.Collections;

public class TakeTScrenshot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Keypad9))
		{
			StartCoroutine(captureEditor());
		}
	}

	IEnumerator captureEditor()
	{
		// Waits until rendering finishes so the capture holds the complete frame.
		yield return new WaitForEndOfFrame();

		zzTransparencyCapture.captureScreenshot("screenshot.png");
	}
}
