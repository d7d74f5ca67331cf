/*
 * One leaderboard row: SetRank fills in the kill count, name, flag and rank number and marks the
 * local player's row with the background image; Hide blanks the texts and flag but leaves the
 * background as it is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITopRank : MonoBehaviour
{
        public Image bg;

        public Image imgFlag;

        public TextMeshProUGUI KillCount;

        public Text PlayerName;

        public TextMeshProUGUI RankText;

        private RectTransform thisTransform;

        public Color topPlayerColor;

        public Color myPlayerColor;

        private void Awake()
        {
                thisTransform = GetComponent<RectTransform>();
        }

        public void Hide()
        {
                imgFlag.enabled = false;
                KillCount.enabled = false;
                PlayerName.enabled = false;
                RankText.enabled = false;
        }

        public void SetRank(int rank, int killcount, Sprite sprFlag, string nickname, bool isLocalPlayer = false, bool playerinrank = false)
        {
                KillCount.enabled = true;
                PlayerName.enabled = true;
                RankText.enabled = true;
                // A null flag hides the flag image rather than showing an empty sprite.
                if (sprFlag != null)
                {
                        imgFlag.enabled = true;
                        imgFlag.sprite = sprFlag;
                }
                else
                {
                        imgFlag.enabled = false;
                }
                // All three texts use topPlayerColor whatever the rank or player.
                RankText.color = PlayerName.color = KillCount.color = topPlayerColor;
                if (isLocalPlayer)
                {
                        bg.enabled = true;
                }
                else
                {
                        bg.enabled = false;
                }
                KillCount.text = killcount.ToString();
                PlayerName.text = nickname;
                // rank is zero-based: 0 shows "1", and -1 or lower shows "-" for a player with no
                // rank.
                if (rank > -1)
                {
                        RankText.text = (rank + 1).ToString();
                }
                else
                {
                        RankText.text = "-";
                }
        }
}
