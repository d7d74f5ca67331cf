/*
 * Sets the canvas width to keep a 720-unit height at the screen's aspect ratio, for example 1280
 * at 16:9.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasWroldSizeFix : MonoBehaviour {
	private void Awake()
	{
		RectTransform rtTran = GetComponent<RectTransform>();
		rtTran.sizeDelta = new Vector2((float)Screen.width / (float)Screen.height * 720f, rtTran.sizeDelta.y);
	}
}
