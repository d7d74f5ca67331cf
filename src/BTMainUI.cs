using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The main menu: a stack of popups over popups[] (indexed by BTPOPUP), the user panel and the tank
/// previews, and the menu jobs no popup starts itself: the inventory setup, the merge list, the daily
/// reward, a match's result (kills, rank, 3-day mission), the rank-up, the language refresh and the
/// sound toggles.
/// </summary>
public class BTMainUI : MonoBehaviour
{
    public static BTMainUI Instance;
    /// <summary>
    /// A/B test group; 1 plays offline only.
    /// </summary>
    public static int ABTYPE = 0;
    /// <summary>
    /// The rank changed since the rank list was last opened; the rank icon shows a "new" mark.
    /// </summary>
    public static bool isRankIconDirty;
    /// <summary>
    /// A rank-up waits to be shown.
    /// </summary>
    public static bool isRankUpDirty;

    public GameObject[] popups;
    public GameObject currentPopup;
    Stack<GameObject> popupStack = new Stack<GameObject>();

    public GameDataObject gamedata;
    public RankRewardDataObject rankrewarddata;
    public Sprite[] rankIcons;
    public Sprite[] tankAtlas;
    public Sprite[] flagIcons;
    public Animator tankPopupAnim;
    public Light sceneLight;
    public GameObject CanvasObject;
    public GameObject uiCamObject;

    [Header("User panel")]
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI nickNameText;
    public TextMeshProUGUI bestKillText;
    public TextMeshProUGUI totalKillText;
    public Image rankIcon;
    public GameObject rankIconNew;
    public Image flagIcon;
    public Image tankPreview;
    public Image tankPopupPreview;

    [Header("Result")]
    public TextMeshProUGUI resultKill;
    public TextMeshProUGUI resultLevel;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // BTInventory.OnEnable shows selectedData, which only Setup fills.
        popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>().Setup();
        OnTankChange();
        UserSet();

        BTProperty lastDaily = BTPlayerData.Intance.GetProperty("lastDailyRewardDate");
        if (lastDaily == null || DateTime.FromBinary(long.Parse(lastDaily.stringValue)).Date != DateTime.Today)
        {
            OpenPopup(BTPOPUP.DAILY);
        }
    }

    void Update()
    {
        rankIconNew.SetActive(isRankIconDirty);

        // A rank-up shows once the menu is back with no popup open, e.g. after the result closes.
        if (isRankUpDirty && currentPopup == null && CanvasObject.activeSelf)
        {
            OpenPopup(BTPOPUP.RANKUP);
        }
    }

    /// <summary>
    /// Shows the popup over the current one, which is hidden until this one closes.
    /// </summary>
    public void OpenPopup(BTPOPUP popup)
    {
        if (currentPopup)
        {
            popupStack.Push(currentPopup);
            currentPopup.SetActive(false);
        }
        currentPopup = popups[(int)popup];
        currentPopup.SetActive(true);
    }

    /// <summary>
    /// Hides the current popup and shows again the one it covered.
    /// </summary>
    public void ClosePopup()
    {
        GameObject closing = currentPopup;
        currentPopup = popupStack.Count > 0 ? popupStack.Pop() : null;
        if (closing)
        {
            closing.SetActive(false);
        }
        if (currentPopup)
        {
            currentPopup.SetActive(true);
        }
    }

    /// <summary>
    /// The inventory's upgrade button: lists the tanks that can merge into the selected one.
    /// </summary>
    public void OpenMergeList()
    {
        BTInventory inventory = popups[(int)BTPOPUP.INVENTORY].GetComponent<BTInventory>();
        popups[(int)BTPOPUP.MERGE].GetComponent<BTInventory>().Setup(inventory.selectedData.uid);
        OpenPopup(BTPOPUP.MERGE);
    }

    public void BuyCoinBtn(int amount)
    {
        BTPlayerData.Intance.Coin += amount;
        BTPlayerData.Save();
    }

    public void OnTankChange()
    {
        BTPlayerData data = BTPlayerData.Intance;
        tankPreview.sprite = TankSprite(data.GetByTankUID(data.currentSelectedTank));
    }

    public void OnTankChangePopup(BTInventoryData tank)
    {
        tankPopupPreview.sprite = TankSprite(tank);
        ShowTankPopup(true);
    }

    public void ShowTankPopup(bool show)
    {
        tankPopupAnim.gameObject.SetActive(show);
    }

    Sprite TankSprite(BTInventoryData tank)
    {
        string prefabName = gamedata.GetTankRecord(tank.tankID).prefabName;
        return Array.Find(tankAtlas, p => p.name == prefabName);
    }

    public void ProfileUpdate()
    {
        nickNameText.text = BTPlayerData.Intance.PlayerNickName;
        flagIcon.sprite = flagIcons[BTPlayerData.Intance.PlayerFlag];
    }

    /// <summary>
    /// Offline there is no profile server to tell; the profile is saved.
    /// </summary>
    public void UpdateAPI()
    {
        BTPlayerData.Save();
    }

    /// <summary>
    /// A match's end: counts its kills into the total, the rank and the 3-day mission, saves, and fills
    /// the result popup.
    /// </summary>
    public void ResultUpdate(int kills, int level)
    {
        BTPlayerData data = BTPlayerData.Intance;
        data.TotalKill += kills;
        Mission3Day.Instance.AddKill(kills);

        RankRewardData[] ranks = rankrewarddata.dataArray;
        int rank = data.currentRank;
        while (rank + 1 < ranks.Length && ranks[rank + 1].value <= data.TotalKill)
        {
            rank++;
        }
        if (rank > data.currentRank)
        {
            data.currentRank = rank;
            isRankUpDirty = true;
            isRankIconDirty = true;
        }
        BTPlayerData.Save();

        resultKill.text = kills.ToString();
        resultLevel.text = level.ToString();
    }

    public void UserSet()
    {
        BTPlayerData data = BTPlayerData.Intance;
        coinText.text = data.Coin.ToString();
        bestKillText.text = data.BestKill.ToString();
        totalKillText.text = data.TotalKill.ToString();
        rankIcon.sprite = rankIcons[data.currentRank];
        ProfileUpdate();
    }

    public void FindSceneLight(Scene scene)
    {
        sceneLight = null;
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            sceneLight = root.GetComponentInChildren<Light>();
            if (sceneLight)
            {
                break;
            }
        }
    }

    /// <summary>
    /// A language button, after BTLanguageSelect.OnChangeLanguage: the localised components reload.
    /// </summary>
    public void OnLanguageChange()
    {
        LocalizeTMPText.LocalizeChange();
        LocalizeText.LocalizeChange();
        LocalizeImage.LocalizeChange();
        LocalizeParticleSystem.LocalizeChange();
    }

    public void OnBGMToggle(bool isOn)
    {
        SoundManager.Instance.EnableBGM = isOn;
    }

    public void OnSFXToggle(bool isOn)
    {
        SoundManager.Instance.EnableSFX = isOn;
    }
}
