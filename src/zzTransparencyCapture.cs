/// <summary>
/// Screenshot helper. There is no renderer to read pixels from, so nothing is written.
/// </summary>
public static class zzTransparencyCapture
{
	public static void captureScreenshot(string filename)
	{
	}
}
