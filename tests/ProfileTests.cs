using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	[Fact]
	public void SavedProfileReadsBackAfterRestart()
	{
		define.Instance.initialize();
		define._coin = 12345;
		define._stageno = 7;
		define.set_armyLv(2, 3);
		define._selected_skill[1] = 4;
		define.Instance.save_information();

		define._coin = 0;
		define._stageno = 0;
		define.set_armyLv(2, 0);
		define._selected_skill[1] = 0;
		Engine.Reset();
		define.Instance.read_information();

		Assert.Equal(12345, define._coin);
		Assert.Equal(7, define._stageno);
		Assert.Equal(3, define.get_armyLv(2));
		Assert.Equal(4, define._selected_skill[1]);
		Assert.NotEqual("12345" + define.KEY_CHAIN, PlayerPrefs.GetString(define.KEY_COIN));
	}
}
