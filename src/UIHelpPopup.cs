/// <summary>
/// Popup dialog whose OnClose handler closes it through the base dialog logic.
/// </summary>
public class UIHelpPopup : UIPopupDlg
{
	public override void Open()
	{
		base.Open();
	}

	public void OnClose()
	{
		Close();
	}
}
