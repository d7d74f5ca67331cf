/*
 * On enable, shows BannerManager's last banner texture and caches its target URL. A click logs a
 * "bannerClick" Firebase event with that banner's URL, read at click time, and then opens the
 * cached URL.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Lorvoro;

public class BannerAutoLoad : MonoBehaviour {

	public Button bannerButton;
	public RawImage bannerTexture;
	public string bannerTarget;
	// Use this for initialization
	void Awake () {
		bannerButton.onClick.AddListener(()=>
		{
			FirebaseAnalytics.LogEvent(
				"bannerClick",
				new Parameter("url", Lorvoro.BannerManager.Instance.lastBanner.target_url),
				new Parameter(FirebaseAnalytics.ParameterValue, 1)
			);
			Application.OpenURL(bannerTarget);
		});
	}

	void OnEnable()
	{
		bannerTexture.texture = Lorvoro.BannerManager.Instance.lastBanner.Texture;
		bannerTarget = Lorvoro.BannerManager.Instance.lastBanner.target_url;
	}
}
