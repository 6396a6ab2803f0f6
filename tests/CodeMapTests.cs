/*
 * Checks that CodeMap.Map sends 32, 37, 36 and 39 to 0 through 3, and 33 to -1.
 */
using Xunit;

public class CodeMapTests
{
	[Fact]
	public void MapsTheFourCodesAndNothingElse()
	{
		Assert.Equal(0, CodeMap.Map(32));
		Assert.Equal(1, CodeMap.Map(37));
		Assert.Equal(2, CodeMap.Map(36));
		Assert.Equal(3, CodeMap.Map(39));
		Assert.Equal(-1, CodeMap.Map(33));
	}
}
