// Stands in for zzTransparencyCapture, the outside screenshot helper that TakeTScrenshot and TankClient3 call:
// there is no renderer to read pixels from, so nothing is written.
public static class zzTransparencyCapture
{
	public static void captureScreenshot(string filename)
	{
	}
}
