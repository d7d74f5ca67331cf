using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a merged tank like BTGachaPopup does a drawn one: name, one star per level, the popup
/// preview. A tap closes it.
/// </summary>
public class BTUpgradePopup : MonoBehaviour, IPointerDownHandler
{
    public TextMeshProUGUI tankName;
    public BTStarIcon[] star;
    public float starSize = 92;

    public BTInventoryData target;

    void OnEnable()
    {
        tankName.text = BTMainUI.Instance.gamedata.GetTankRecord(target.tankID).displayName;

        float startPos = (target.tankLevel - 1) * -starSize * 0.5f;
        for (int i = 0; i < star.Length; i++)
        {
            star[i].star_icon.enabled = i < target.tankLevel;
            star[i].thisTransform.localPosition = new Vector3(startPos + (i * starSize), 0, 0);
        }

        BTMainUI.Instance.OnTankChangePopup(target);
        BTMainUI.Instance.tankPopupAnim.SetTrigger("upgrade");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        BTMainUI.Instance.ClosePopup();
    }

    void OnDisable()
    {
        BTMainUI.Instance.ShowTankPopup(false);
    }
}
