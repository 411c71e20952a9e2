/*
 * Renders one coin pack in the shop, either as a normal item or as a timed special offer with old
 * and new coin counts and a countdown. UpdateView needs coinsProduct to be set first. On its first
 * call it caches the default title and the default sprites of the LeftSide, RightSide and
 * IconBackground children, so later calls can switch back after an offer ends. UpdateTime only
 * rewrites the countdown label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class ShopCoinsItem : MonoBehaviour
{
	public string id;
	public TMP_Text titleLabel;
	public TMP_Text ammountLabel;
	public TMP_Text ammountLabelOld;
    public TMP_Text ammountLabelNew;
    public Text costLabel;
    public Text specialCostLabel;
    public Text specialTimeLabel;
    public Sprite specialLeftSideBackground;
    public Sprite specialRightSideBackground;
    public GameObject waitingGo;

    private Image _leftSideImage;
    private Image _rightSideImage;
    private Sprite _leftSideBackgroundSprite;
    private Sprite _rightSideBackgroundSprite;
    private Image _iconBackground;
    private Sprite _iconBackgroundDefaultSprite;
    public Sprite iconBackgroundSpecialSprite;
	public CoinsProduct coinsProduct;
	private string _defaultTitle;

    public void UpdateView()
    {
		// Cached before the title is ever overwritten with the offer text, so the scene's original
		// title is what gets restored.
		if (_defaultTitle == null)
		{
			_defaultTitle = titleLabel.text;
		}

		if (!_leftSideImage)
		{
			_leftSideImage = transform.Find("LeftSide").GetComponent<Image>();
			_leftSideBackgroundSprite = _leftSideImage.sprite;
		}

		if (!_rightSideImage)
		{
			_rightSideImage = transform.Find("RightSide").GetComponent<Image>();
			_rightSideBackgroundSprite = _rightSideImage.sprite;
		}

        if (!_iconBackground)
        {
            _iconBackground = _leftSideImage.transform.Find("IconBackground").GetComponent<Image>();
            _iconBackgroundDefaultSprite = _iconBackground.sprite;
        }

        // An offer counts only while its end time, compared against local time, is still ahead.
        bool is_special_item = (coinsProduct.isSpecial && coinsProduct.endTime > DateTime.Now);
		titleLabel.text = is_special_item ? "Special Offer!" : _defaultTitle;
        ammountLabel.gameObject.SetActive(!is_special_item);
        ammountLabelOld.gameObject.SetActive(is_special_item);
        ammountLabelNew.gameObject.SetActive(is_special_item);
        costLabel.gameObject.SetActive(!is_special_item && !string.IsNullOrEmpty(coinsProduct.cost));
        specialCostLabel.transform.parent.gameObject.SetActive(is_special_item && !string.IsNullOrEmpty(coinsProduct.cost));
        // An empty cost shows the waiting indicator and hides both price labels.
        waitingGo.SetActive(string.IsNullOrEmpty(coinsProduct.cost));

        if (!is_special_item)
		{
            costLabel.text = coinsProduct.cost;
			ammountLabel.text = coinsProduct.count + " coins";
		}
		else
		{
            specialCostLabel.text = coinsProduct.cost;
			ammountLabelOld.text = coinsProduct.count + " coins";
			ammountLabelNew.text = coinsProduct.specialCount + " coins";

			UpdateTime();
		}

		// Puts the cached default sprites back when the item is not special.
		_leftSideImage.sprite = is_special_item ? specialLeftSideBackground : _leftSideBackgroundSprite;
        _rightSideImage.sprite = is_special_item ? specialRightSideBackground : _rightSideBackgroundSprite;
        _iconBackground.sprite = is_special_item ? iconBackgroundSpecialSprite : _iconBackgroundDefaultSprite;
    }

	public void UpdateTime()
	{
		string time_string = null;
		TimeSpan remaining_time = coinsProduct.endTime - DateTime.Now;

		if (remaining_time.Days > 0)
		{
			if (remaining_time.Days == 1)
			{
				time_string = "1 day ";
			}
			else
			{
				time_string = string.Format("{0} days ", remaining_time.Days);
			}
		}
		else
		{
			time_string = string.Empty;
		}

		// Days appear only when at least one remains. With 2 days 3:04:05 left this gives "2 days
		// 03:04:05", with 1 day it gives "1 day 03:04:05", and with under a day just "03:04:05".
		time_string += string.Format("{0:00}:{1:00}:{2:00}", remaining_time.Hours, remaining_time.Minutes, remaining_time.Seconds);

		specialTimeLabel.text = time_string;
	}
}
