/// <summary>
/// Fire point kinds, stored in FirePointSet.ftype.
/// </summary>
public static class FireType
{
	public const int NORMAL = 0;
	public const int S_1 = 1;
}
