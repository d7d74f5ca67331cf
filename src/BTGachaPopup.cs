/*
 * Reveal popup for a newly obtained tank: target must be set before the popup is enabled, since
 * OnEnable reads its level and ID to show the name, type sprite and centred stars. A tap while the
 * reveal animation plays speeds time up tenfold until the animation ends, and a tap afterwards
 * closes the popup. On disable the time scale is restored and OnComplete, if set, is scheduled,
 * which lets callers chain several reveals.
 */
using System;
using Ether.WeightedSelector.Algorithm;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BTGachaPopup : MonoBehaviour, IPointerDownHandler
{
    public Animator animator;

    public TextMeshProUGUI tankName;
    public BTStarIcon[] star;
    public int targetStar;

    public BTInventoryData target;

    [Header("[ 별간격 ]")]
    public float starSize = 92;

    public Action OnComplete;

    void OnEnable()
    {
        targetStar = target.tankLevel;
        UpdateTankInfo();
        UpdateStar();
    }

    void UpdateStar()
    {
        // Centres the lit stars: for targetStar 3 and starSize 92, startPos is -92, which places
        // stars at -92, 0 and 92.
        float startPos = (targetStar - 1) * -starSize * 0.5f;

        // Expects ten star icons; stars past targetStar are still positioned but hidden.
        for (int i = 0; i < 10; i++)
        {
            star[i].star_icon.enabled = i < targetStar;
            star[i].thisTransform.localPosition = new Vector3(startPos + (i * starSize), 0, 0);
        }
    }

    bool startFast;
    public void OnPointerDown(PointerEventData eventData)
    {

        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            startFast = true;
        }
        else
        {
            BTMainUI.Instance.ClosePopup();
        }
    }

    public void Update()
    {
        if (startFast)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                Time.timeScale = 1;
                startFast = false;
            }
            else
            {
                Time.timeScale = 10;
            }
        }
    }

    public void UpdateTankInfo()
    {
        var data = BTMainUI.Instance.gamedata.GetTankRecord(target.tankID);
        // tank_type 2 maps to the D sprite, 3 to S, and any other value to A.
        string tankType = "<sprite name=\"A\">";
        if (data.tank_type == 2)
        {
            tankType = "<sprite name=\"D\">";
        }
        else if (data.tank_type == 3)
        {
            tankType = "<sprite name=\"S\">";
        }
        tankName.text = tankType + data.displayName;

        BTMainUI.Instance.OnTankChangePopup(target);
        BTMainUI.Instance.tankPopupAnim.SetTrigger("gacha");
    }

    public void OnDisable()
    {
        // Undoes the speed-up in case the popup closes mid-animation.
        Time.timeScale = 1;

        if(OnComplete != null)
        {
            // Deferred through LeanTween instead of called here, so a callback that reopens this
            // popup runs after this disable has finished.
            LeanTween.delayedCall(0, () => { OnComplete(); });
        }

        BTMainUI.Instance.ShowTankPopup(false);
    }
}
