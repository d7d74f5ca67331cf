/*
 * Sums pending gold gifts when opened and credits them once, either through GetGift or when the
 * popup is disabled. lastGift holds the unclaimed amount. Both paths credit only a positive
 * amount, remove the gifts and then zero it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BTGiftPopup : MonoBehaviour
{
    public TextMeshProUGUI goldCount;

    int lastGift;

    void OnEnable()
    {
        List<GIFTITEM> gifts = ApiManager.GiftLoad();
        int goldTotal = 0;
        int gemTotal = 0;
        foreach(var gift in gifts)
        {
            if(gift.name == "gold")
            {
                goldTotal += gift.count;
            }
            if (gift.name == "gem")
            {
                gemTotal += gift.count;
            }
        }
        lastGift = goldTotal;
        goldCount.text = goldTotal.ToString();
    }

    void OnDisable()
    {
        if(lastGift > 0)
        {
            BTMainUI.Instance.BuyCoinBtn(lastGift);
            ApiManager.GiftRemove();
        }
        lastGift = 0;
    }

    public void GetGift()
    {
        if (lastGift > 0)
        {
            BTMainUI.Instance.BuyCoinBtn(lastGift);
            ApiManager.GiftRemove();
        }
        // Zeroed before closing, so the OnDisable that closing may trigger finds nothing left and
        // does not credit the gold twice.
        lastGift = 0;
        BTMainUI.Instance.ClosePopup();
    }
}
