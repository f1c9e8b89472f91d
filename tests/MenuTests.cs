using UnityEngine;
using Xunit;

// The scripts keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
	[Fact]
	public void DevButtonGivesAllOnTheTenthPressOnly()
	{
		PlayerPrefs.DeleteAll();
		Main main = null;
		Engine.Build(() => main = new GameObject("Main").AddComponent<Main>());

		for (int i = 0; i < 9; i++) main.DevButton();
		Assert.Equal(0, Career.GetCoins());
		main.DevButton();
		Assert.Equal(10000, Career.GetCoins());
		Assert.Equal(36, Career.GetTotalStars());
		main.DevButton();
		Assert.Equal(10000, Career.GetCoins());
	}
}
