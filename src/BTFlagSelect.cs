/*
 * Highlights the chosen national flag among marker images indexed by flag number. A pick writes
 * PlayerFlag and refreshes the profile at once. The server update runs only on disable, and only
 * when the flag differs from the one shown when the panel opened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BTFlagSelect : MonoBehaviour
{

    public Sprite[] flags;

    public Transform flagRoot;

    public List<Image> flagSelect = new List<Image>();

    public GameObject flagPrefab;


    int lastFlag = -1;
    int firstFlag = -1;
    public void OnEnable()
    {

        if (lastFlag > -1)
        {
            flagSelect[lastFlag].enabled = false;
        }

        // firstFlag remembers the flag at open so OnDisable can tell whether anything changed.
        firstFlag = lastFlag = BTPlayerData.Intance.PlayerFlag;
        flagSelect[lastFlag].enabled = true;
    }

    public void OnDisable()
    {
        if (firstFlag != lastFlag)
        {
            BTMainUI.Instance.UpdateAPI();
        }
    }

    /// <summary>
    /// 국기 선택
    /// </summary>
    /// <param name="i"></param>
    public void SelectFlag(int i)
    {
        if (lastFlag > -1)
        {
            flagSelect[lastFlag].enabled = false;
        }
        flagSelect[i].enabled = true;
        lastFlag = i;

        BTPlayerData.Intance.PlayerFlag = i;
        BTMainUI.Instance.ProfileUpdate();
    }

}
