/// <summary>
/// What a notification's key is: a localised text, a localised image, or the text itself.
/// </summary>
public enum NotificationType
{
	LOCTEXT,
	LOCIMAGE,
	KEYISTEXT
}
