/*
 * One tile in the tank lists, set up from a tank record and a mode: 0 for the main inventory, 1
 * inert, and 2 for a merge material. Setup shows the level, sprite, type icon and mode-specific
 * markers. Clicks hand the tile to the matching BTInventory, where a mode 2 click selects and
 * merges in one step.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BTInventoryItem : MonoBehaviour
{
    public TextMeshProUGUI lvl;

    public GameObject stateBG;
    public GameObject stateText;

    public Image tankImage;
    public Image[] tankType;


    public GameObject selectFrame;
    public GameObject newText;

    public BTInventoryData curdata;

    int state = -1;

    /// <summary>
    /// Mode chosen in Setup; it stays -1 until then, so a click before Setup does nothing.
    /// </summary>
    int itemType = -1;

    public void OnTankClick()
    {
        // 메인
        if (itemType == 0)
        {
            // 신규 숨기고
            curdata.isNew = false;
            newText.SetActive(false);

            // 선택
            stateBG.SetActive(true);
            stateText.SetActive(true);

            // SelectTank clears the marker on the previously selected tile and makes this tank the
            // current one.
            BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().SelectTank(this);
        }
        // 합성
        else if (itemType == 1)
        {
            // 아무것도 안함.
        }
        else if (itemType == 2)
        {
            stateBG.SetActive(false);
            stateText.SetActive(false);

            // Selecting and then calling MergeTankPopup means one click on a material merges it
            // into the target at once.
            BTMainUI.Instance.popups[(int)BTPOPUP.MERGE].GetComponent<BTInventory>().SelectTank(this);
            BTMainUI.Instance.popups[(int)BTPOPUP.MERGE].GetComponent<BTInventory>().MergeTankPopup();
        }
    }

    public void Setup(BTInventoryData data, int type = 0)
    {
        itemType = type;

        curdata = data;
        lvl.text = string.Empty + data.tankLevel;

        var tankdata = BTMainUI.Instance.gamedata.GetTankRecord(curdata.tankID);

        // The sprite is found by matching the atlas sprite name to the tank's prefabName; without
        // a match the tile keeps its previous sprite.
        foreach(var image in BTMainUI.Instance.tankAtlas)
        {
            if(image.name == tankdata.prefabName)
            {
                tankImage.sprite = image;
                break;
            }
        }

        UpdateTankType(tankdata);

        if (itemType == 1)
        {
            
        }
        else if (itemType == 0)
        {
            
            newText.SetActive(curdata.isNew);
            selectFrame.SetActive(false);

            // Only the player's current tank shows the selected markers; other tiles keep whatever
            // state the prefab set.
            if (BTPlayerData.Intance.currentSelectedTank == curdata.uid)
            {
            stateBG.SetActive(true);
            stateText.SetActive(true);
                state = 1;
            }
        }
        else
        {
            selectFrame.SetActive(true);
            newText.SetActive(false);
        }
    }

    private void UpdateTankType(TGDataCommon.TankData tankdata)
    {
        // Clears all three icons first; types 1, 2 and 3 light icons 0, 1 and 2, and any other
        // type falls back to icon 0.
        tankType[0].enabled = false;
        tankType[1].enabled = false;
        tankType[2].enabled = false;
        if (tankdata.tank_type == 1)
        {
            tankType[0].enabled = true;
        }
        else if (tankdata.tank_type == 2)
        {
            tankType[1].enabled = true;
        }
        else if (tankdata.tank_type == 3)
        {
            tankType[2].enabled = true;
        }
        else
        {
            tankType[0].enabled = true;
        }
    }

    /// <summary>
    /// Called by BTInventory on the old tile when another tank is picked.
    /// </summary>
    public void Unselect()
    {
        stateBG.SetActive(false);
        stateText.SetActive(false);
    }
}
