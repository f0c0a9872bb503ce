using OfflineHost;
using Xunit;

namespace Tests.OfflineHost
{
	public class HelperTests
	{
		static HelperTests()
		{
			// Init reads the language file beside the exe.
			Assert.NotNull(MainWindow.ExeFolder);
			Assert.True(Helper.Init());
		}

		[Fact]
		public void CompareVersionsOrdersDottedPartsAndPutsUnknownVersionsLowest()
		{
			string unavailable = Helper.GetString(Define.STRINGID_UNAVAILABLE);
			// Parts compare as numbers, not as text, so 10 is above 9; a missing part counts as
			// zero, so 1.6 equals 1.6.0.
			Assert.True(Helper.CompareVersions("1.10", "1.9") > 0);
			Assert.True(Helper.CompareVersions("1.6.3", "1.7") < 0);
			Assert.Equal(0, Helper.CompareVersions("1.6", "1.6.0"));
			// Negative, unavailable and empty versions all rank below any real version.
			Assert.True(Helper.CompareVersions("-1", "0.1") < 0);
			Assert.True(Helper.CompareVersions(unavailable, "1.5") < 0);
			Assert.True(Helper.CompareVersions("1.5", "") > 0);
			Assert.True(Helper.CompareVersions(1, 6, 3, 1, 6, 0) > 0);
			Assert.True(Helper.CompareVersions(1, 5, 9, 1, 6, 0) < 0);
		}
	}
}
