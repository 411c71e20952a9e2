/*
 * Shows a banner texture in a popup sized to keep the texture's aspect ratio, opens the banner's
 * URL on click, and on close saves the banner id in PlayerPrefs under showed_banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsDialog : MonoBehaviour {
	[SerializeField] RawImage image;

	BannerInfo _bannerInfo;

	public void ShowBanner(BannerInfo bannerInfo) {
		_bannerInfo = bannerInfo;
		gameObject.SetActive (true);

		var rectTransform = image.rectTransform;
		var size = rectTransform.sizeDelta;
		// Width stays fixed; for example, width 600 with a 1024×512 texture gives height 300.
		size.y = (size.x * bannerInfo.texture.height) / bannerInfo.texture.width;
		rectTransform.sizeDelta = size;

		image.texture = bannerInfo.texture;
	}

	public void Close() {
		_bannerInfo.showed = true;
		PlayerPrefs.SetString ("showed_banner", _bannerInfo.id);
		_bannerInfo = null;
		image.texture = null;

		gameObject.SetActive (false);
	}

	public void OnBannerClick() {
		if (_bannerInfo.url != null) {
			Application.OpenURL (_bannerInfo.url);
		}
	}
}
