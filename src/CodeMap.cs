/// <summary>
/// Maps four specific integers to indices 0–3; anything else gives -1.
/// </summary>
internal sealed class CodeMap
{
	internal static int Map(int value)
	{
		return value switch
		{
			32 => 0,
			36 => 2,
			37 => 1,
			39 => 3,
			_ => -1,
		};
	}
}
