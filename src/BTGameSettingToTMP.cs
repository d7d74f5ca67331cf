/*
 * Shows one game setting value, looked up by key, as text once at start.
 */
using TMPro;
using UnityEngine;

public class BTGameSettingToTMP : MonoBehaviour
{

    public TextMeshProUGUI targetText;

    public string gameSettingKey;

    void Start()
    {
        targetText.text = BTMainUI.Instance.gamedata.data.gameSetting.GetData(gameSettingKey).ToString();
    }
}
