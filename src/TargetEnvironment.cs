/// <summary>
/// The environment LogManager logs for.
/// </summary>
public enum TargetEnvironment
{
	Test
}
