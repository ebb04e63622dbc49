using Xunit;

namespace Snowball.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void SplashFadesAndLoadsTheMainMenu()
		{
			Start(false);
			Assert.True(Shown("logo"));
			game.Wait(5f);
			Assert.False(Shown("logo"));
			Assert.True(Shown("btnPlay"));
		}
	}
}
