/*
 * Loading popup that shows a message and an optional line naming the server being connected to;
 * Open clears that line, so SetServerName has to follow each Open.
 */
using UnityEngine.UI;

public class UILoadingPopup : UIPopupDlg
{
        public Text textMessageBox;

        public Text textServerName;

        public void Open(CommonPopupType pType, string msg)
        {
                textMessageBox.text = msg;
                textServerName.text = string.Empty;
                Open();
        }

        public void SetServerName(string serverName)
        {
                textServerName.text = "Connecting to '" + serverName + "'";
        }
}
