/*
 * Manages a list of owned tanks in one of two modes. In MAIN mode Setup() lists every tank, and
 * selecting one makes it the player's current tank. In the other mode Setup(uid) lists only merge
 * materials for an upgrade target, and selecting one merges it at once. Both paths rebuild item
 * objects from player data, sort them and reorder their siblings to match. GetFreeTank draws a
 * tank by gacha weight, adds it, rebuilds the list and opens the reveal popup, while MergeTank
 * raises the target's level and removes the material.
 */
using System;
using System.Collections.Generic;
using Ether.WeightedSelector;
using Ether.WeightedSelector.Algorithm;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 탱크 인벤토리요
/// </summary>
public class BTInventory : MonoBehaviour
{
    // Content Root
    public ScrollRect scroll;
    public Transform contentRoot;
    public GameObject prefab;
    public InventoryType inventoryType;

    /// <summary>
    /// In MAIN mode this is the current tank; in merge mode it is the chosen material, reset to
    /// null by each merge Setup.
    /// </summary>
    public BTInventoryData selectedData;
    /// <summary>
    /// The tank being upgraded in merge mode; each merge adds one to its level.
    /// </summary>
    public BTInventoryData upgradeData;
    public Button upgradeBtn;

    /// <summary>
    /// Each flag flips the direction of its matching sort mode, and sortMode picks which one
    /// applies.
    /// </summary>
    public bool sortMode1 = false;
    public bool sortMode2 = false;
    public bool sortMode3 = false;

    public TextMeshProUGUI tankName;
    public TextMeshProUGUI tankDesc;
    public TextMeshProUGUI tankAttrAtk;
    public TextMeshProUGUI tankAttrDef;
    public TextMeshProUGUI tankAttrSpd;

    public GameObject sortModeUid;
    public GameObject sortModeLevel;

    public GameObject noStuffItem;

    public Image[] level_fg;

    public List<BTInventoryItem> listData = new List<BTInventoryItem>();

    /// <summary>
    /// 1 sorts by level, 2 by uid as a number, and 3 by uid as text.
    /// </summary>
    public int sortMode = 1;
    void Awake()
    {
        if (inventoryType == InventoryType.MAIN)
        {
            sortMode = 1;
        }
        else
        {
            sortMode = 2;
        }
        SetupTankSelector();
    }

    public void SetupTankSelector()
    {
        // Built once per component; changes to tankData after that are not picked up.
        if (tankSelector == null)
        {
            var weights = new WeightedSelector<int>(null);
            int index = 0;

            // Keys are positions in tankData, so Select returns an index that GetFreeTank uses to
            // read tankData directly.
            foreach (var tank in BTMainUI.Instance.gamedata.data.tankData)
            {
                weights.Add(index, tank.gacha_weight);
                index++;
            }

            weights.CalculateCumulativeWeights();

            tankSelector = new SingleSelector<int>(weights);
        }
    }

    public void SortModeToggle(int mode)
    {
        // sortMode is set before the toggle, so a mode outside 1–3 sorts nothing but still
        // reorders siblings.
        sortMode = mode;
        if (mode == 1)
        {
            sortMode1 = !sortMode1;

            // sortModeLevel shows while level order is on, and sortModeUid shows otherwise.
            if (sortMode1)
            {
                sortModeUid.SetActive(false);
                sortModeLevel.SetActive(true);
            }
            else
            {
                sortModeUid.SetActive(true);
                sortModeLevel.SetActive(false);
            }
        }
        else if (mode == 2)
        {
            sortMode2 = !sortMode2;
        }
        else if (mode == 3)
        {
            sortMode3 = !sortMode3;
        }

        doSort();
    }

    void doSort()
    {

        // UID 정렬
        if (sortMode == 2)
        {

            listData.Sort((a, b) =>
            {
                if (sortMode2)
                {
                    // Parses uids as integers, so every uid must be a numeric string; sortMode2
                    // true gives ascending order, false gives descending.
                    return int.Parse(a.curdata.uid).CompareTo(int.Parse(b.curdata.uid));
                }
                return int.Parse(b.curdata.uid).CompareTo(int.Parse(a.curdata.uid));
            });
        }
        // 레벨정렬
        else if (sortMode == 1)
        {
            listData.Sort((a, b) =>
            {
                if (sortMode1)
                {
                    // Highest level first; with sortMode1 off, this mode falls back to the highest
                    // numeric uid first.
                    return (b.curdata.tankLevel.CompareTo(a.curdata.tankLevel));
                }
                return (int.Parse(b.curdata.uid).CompareTo(int.Parse(a.curdata.uid)));
            });
        }
        else if (sortMode == 3)
        {
            listData.Sort((a, b) =>
            {
                if (sortMode3)
                {
                    // Compares uids as text, so "10" sorts before "9", unlike the numeric order of
                    // mode 2.
                    return (a.curdata.uid.CompareTo(b.curdata.uid));
                }
                return (b.curdata.uid.CompareTo(a.curdata.uid));
            });
        }

        // Moves the item objects to match the sorted list so the layout shows the new order.
        for (int i = 0, count = listData.Count; i < count; i++)
        {
            listData[i].transform.SetSiblingIndex(i);
        }
    }

    void OnEnable()
    {
        if (inventoryType == InventoryType.MAIN)
        {
            // Syncs the sort icons with the kept sortMode1 and refreshes the details for the
            // current tank each time the popup opens.
            if (sortMode1)
            {
                sortModeUid.SetActive(false);
                sortModeLevel.SetActive(true);
            }
            else
            {
                sortModeUid.SetActive(true);
                sortModeLevel.SetActive(false);
            }
            UpdateTankInfo(selectedData);
        }
    }

    /// <summary>
    /// Set by GetFreeTank and consumed in LateUpdate, which scrolls to the top after the list has
    /// been rebuilt; 1 is the top of a vertical ScrollRect.
    /// </summary>
    bool scrollToNew;
    private SingleSelector<int> tankSelector;

    void LateUpdate()
    {
        if (scrollToNew)
        {
            scrollToNew = false;
            scroll.verticalNormalizedPosition = 1;
        }
    }

    public void SelectTank(BTInventoryItem item)
    {
        SoundManager.Instance.PlaySFX(15, 1);

        // 기존거 해제.
        if (selectedData != item.curdata)
        {
            // Clears the marker on the previously selected tile, found by its data, when a
            // different tank is picked; nothing happens if no tile holds that data.
            if (selectedData != null)
            {
                BTInventoryItem old = listData.Find(p => (p.curdata == selectedData));
                if (old)
                {
                    old.Unselect();
                }
            }
            // upgradeBtn is optional; picking a tank enables it.
            if (upgradeBtn)
            {
                upgradeBtn.interactable = true;
            }

            selectedData = item.curdata;
        }

        if (inventoryType == InventoryType.MAIN)
        {
            // Only MAIN mode stores the choice as the player's current tank and saves at once; in
            // merge mode selectedData only marks the material.
            BTPlayerData.Intance.currentSelectedTank = selectedData.uid;
            BTPlayerData.Save();
            BTMainUI.Instance.OnTankChange();
            UpdateTankInfo(selectedData);
        }
    }

    public void UpdateTankInfo(BTInventoryData tank)
    {
        var data = BTMainUI.Instance.gamedata.GetTankRecord(tank.tankID);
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
        // Stats and level text show only when tankDesc is assigned.
        if (tankDesc)
        {
            // levelNewData is indexed by level minus one, so tankLevel must be at least 1; damage
            // 10 at a level whose upgrade_dmg is 5 shows attack 15.
            var levelData = BTMainUI.Instance.gamedata.data.levelNewData[tank.tankLevel - 1];
            tankDesc.text = string.Format(LeanLocalization.GetTranslationText("INVENTORY_13"), tank.tankLevel);
            tankAttrAtk.text = (data.damage + levelData.upgrade_dmg).ToString();
            tankAttrDef.text = (data.hp + levelData.upgrade_hp).ToString();
            tankAttrSpd.text = (data.moveSpeed).ToString();
        }

        // Lights the first tankLevel of ten level bars; level 4 lights bars 0–3.
        for (int i = 0; i < 10; i++)
        {
            level_fg[i].enabled = tank.tankLevel > i;
        }
    }

    public void Setup()
    {
        // Destroy takes effect at the end of the frame, and listData is replaced below, so old
        // tiles are never sorted together with new ones.
        foreach (Transform child in contentRoot)
        {
            Destroy(child.gameObject);
        }

        // selectedData is looked up again from the saved current-tank uid on each rebuild.
        selectedData = BTPlayerData.Intance.GetByTankUID(BTPlayerData.Intance.currentSelectedTank);

        listData = new List<BTInventoryItem>();

        foreach (var tank in BTPlayerData.Intance.inventory)
        {
            var go = GameObject.Instantiate(prefab);
            go.transform.SetParent(contentRoot);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            go.GetComponent<BTInventoryItem>().Setup(tank);

            listData.Add(go.GetComponent<BTInventoryItem>());
        }

        UpdateTankInfo(selectedData);

        // Each rebuild returns to level order, regardless of the last toggle.
        sortMode = 1;
        doSort();
    }

    public void Setup(string upgradeTank)
    {
        foreach (Transform child in contentRoot)
        {
            Destroy(child.gameObject);
        }

        selectedData = null;
        upgradeData = BTPlayerData.Intance.GetByTankUID(upgradeTank);
        listData = new List<BTInventoryItem>();

        foreach (var tank in BTPlayerData.Intance.inventory)
        {
            // Only tanks of the target's level are offered, excluding the target itself; a level 3
            // target lists the other level 3 tanks.
            if (tank.tankLevel != upgradeData.tankLevel)
            {
                continue;
            }

            if (tank.uid == upgradeData.uid)
            {
                continue;
            }

            var go = GameObject.Instantiate(prefab);
            go.transform.SetParent(contentRoot);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            // Type 2 tiles merge straight away when clicked.
            go.GetComponent<BTInventoryItem>().Setup(tank, 2);

            listData.Add(go.GetComponent<BTInventoryItem>());
        }

        // Shows the empty hint when no material qualifies.
        noStuffItem.SetActive(listData.Count == 0);
        UpdateTankInfo(upgradeData);

        sortMode = 2;
        doSort();
    }

    public void GatchaTank()
    {
        int gatchaCost = BTMainUI.Instance.gamedata.data.gameSetting.GetData("GATCHA_COST");
        // Coin is deducted only when it covers the cost; otherwise the not-enough popup opens and
        // no tank is drawn.
        if(BTPlayerData.Intance.Coin >= gatchaCost) {
            BTPlayerData.Intance.Coin -= gatchaCost;
            GetFreeTank();
        }
        else
        {
            BTMainUI.Instance.OpenPopup(BTPOPUP.NOTENOUGH);
        }
    }

    /// <summary>
    /// level is the new tank's level; 0 keeps the table's start level.
    /// </summary>
    public void GetFreeTank(int level = 0)
    {
        // Makes sure the selector exists even if Awake has not yet run on this component.
        SetupTankSelector();

        int index = tankSelector.Select();

        BTInventoryData newData = new BTInventoryData();
        newData.tankID = BTMainUI.Instance.gamedata.data.tankData[index].id;
        // GetFreeTank(3) adds a level 3 tank, while GetFreeTank() uses the drawn tank's
        // start_level.
        newData.tankLevel = level > 0 ? level : BTMainUI.Instance.gamedata.data.tankData[index].start_level;
        newData.isNew = true;
        BTPlayerData.Intance.InventoryAdd(newData);
        // Turning level order off makes the level sort in Setup fall back to the highest uid
        // first.
        sortMode1 = false;

        Setup();
        BTPlayerData.Save();

        // target must be set before OpenPopup, because the reveal popup reads it in OnEnable.
        BTMainUI.Instance.popups[(int)BTPOPUP.GETGACHA].GetComponent<BTGachaPopup>().target = newData;
        BTMainUI.Instance.OpenPopup(BTPOPUP.GETGACHA);
        scrollToNew = true;
    }

    public void MergeTankPopup()
    {
        if (selectedData != null && upgradeData != null)
        {
            // MergeTank runs first, so the upgrade popup receives upgradeData with its level
            // already raised.
            MergeTank();
            // 업그레이드 팝업 넘기고

            BTMainUI.Instance.popups[(int)BTPOPUP.GETUPGRADE].GetComponent<BTUpgradePopup>().target = upgradeData;
            BTMainUI.Instance.OpenPopup(BTPOPUP.GETUPGRADE);
        }
    }

    public void MergeTank()
    {
        if (selectedData != null && upgradeData != null)
        {
            // Merging two level 2 tanks leaves the target at level 3 and removes the material.
            upgradeData.tankLevel++;

            string removeTankId = selectedData.uid;
            BTPlayerData.Intance.InventoryRemove(selectedData);
            // Rebuilds this merge list for the target at its new level, then rebuilds the main
            // inventory so the removed tank disappears there too.
            Setup(upgradeData.uid);
            BTMainUI.Instance.popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().Setup();
            BTMainUI.Instance.ClosePopup();
            BTPlayerData.Save();
        }
    }
}
