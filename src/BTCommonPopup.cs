/*
 * Generic yes/no popup: Awake wires the yes and no buttons to the onYes and onNo callbacks, which
 * callers assign before clicks arrive. Close deactivates the object, and onClose runs only on a
 * non-forced close. onClose2 runs from OnDisable on every deactivation, forced or not.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
public class BTCommonPopup : MonoBehaviour
{

    public Button btnYes;
    public Button btnNo;

    public Button btnClose;
    public Action onYes;
    public Action onNo;
    public Action onClose;
    public Action onClose2;

    public TextMeshProUGUI mainText;

    void Awake()
    {
        if (btnYes)
        {
            btnYes.onClick.AddListener(() => { onYes();});
        }
        if (btnNo)
        {
            btnNo.onClick.AddListener(() => { onNo(); });
        }
    }

    public bool Close(bool isForce = false)
    {
        if (!isForce && onClose != null)
        {
            onClose();
        }
        gameObject.SetActive(false);
        return true;
    }

    void OnDisable()
    {
        if(onClose2 != null)
        {
            onClose2();
        }
    }
}
