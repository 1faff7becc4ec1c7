/*
 * Checks the player profile held in the static fields of define. One test writes it to PlayerPrefs
 * and reads it back. Another checks the level clamping SafeDataCode applies at a given wave and
 * difficulty. A third checks the rows and values that the StaticData tables and the GameRuns
 * readers load. Each test sets fields on define directly and checks them through its getters.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	[Fact]
	public void SavedProfileReadsBackAfterRestart()
	{
		// initialize runs first, so the saved profile is the defaults plus the four values set
		// next.
		define.Instance.initialize();
		define._coin = 12345;
		define._stageno = 7;
		define.set_armyLv(2, 3);
		define._selected_skill[1] = 4;
		define.Instance.save_information();

		// Zeroing these fields before read_information means the asserts pass only if the values
		// come back from storage, not from memory.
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
		// The stored coin entry must not be the plain number followed by KEY_CHAIN, so the save
		// does not keep coins in that readable form.
		Assert.NotEqual("12345" + define.KEY_CHAIN, PlayerPrefs.GetString(define.KEY_COIN));
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void SafeDataCodeClampsLevelsToTheTablesAndUnlocksByWave(int hard)
	{
		// Reading define.Instance is enough to create the singleton before its static fields are
		// set.
		_ = define.Instance;
		define._hard = hard;
		define._stageno = 20;
		// Skills 0 to 4 start far above any cap, and 5 and 6 start at 0. At stage 20 the expected
		// row caps skill 0 at 14 and the others at 10, lifts skill 5 to 1 and leaves skill 6 at 0.
		for (int i = 0; i < 7; i++) define.set_alice_skillLv(i, i < 5 ? 99 : 0);
		// Army unlock waves are 1, 2, 5, 8, 11, 13, 16, 22, 27, 35. At stage 20, army 6 (wave 16)
		// is lifted from 0 to 1 and army 7 (wave 22) stays 0. Armies 8 and 9 also unlock later,
		// but their 99 is only clamped, not zeroed. Army 1 keeps its in-range 3, and army 4 is
		// held at its MaxLv of 1.
		for (int i = 0; i < 10; i++) define.set_armyLv(i, i == 6 || i == 7 ? 0 : i == 1 ? 3 : 99);
		// House rows have 13, 10, 7 and 3 points. The hard-mode caps 13, 10, 7 follow those
		// lengths, and normal mode caps lower at 10, 8, 5. House 3 unlocks at wave 10, so at stage
		// 20 it goes from 0 to 1.
		for (int i = 0; i < 4; i++) define.set_headLv(i, i < 3 ? 99 : 0);
		define.Instance.SafeDataCode();
		Assert.Equal(new[] { 14, 10, 10, 10, 10, 1, 0 }, Enumerable.Range(0, 7).Select(define.get_alice_skillLv));
		// The army cap is 7 on normal difficulty, which is army 0's MaxLv, and 10 on hard.
		int top = hard == 0 ? 7 : 10;
		Assert.Equal(new[] { top, 3, top, top, 1, top, 1, 0, top, top }, Enumerable.Range(0, 10).Select(define.get_armyLv));
		Assert.Equal(hard == 0 ? new[] { 10, 8, 5, 1 } : new[] { 13, 10, 7, 1 }, Enumerable.Range(0, 4).Select(define.get_headLv));
	}

	[Fact]
	public void DataTablesLoadEveryRow()
	{
		_ = define.Instance;
		StaticData.AliceData alice = StaticData.AliceData.Instance;
		// The first point of the three stat tables must equal the base attack and hit-point values
		// that define exposes.
		Assert.Equal(new[] { define._satk, define._gatk, define._mhp }, new[] { alice.catt, alice.gatt, alice.hp }.Select(a => a.Point[0].Int));
		Assert.Equal(new[] { 10, 14, 10 }, new[] { alice.catt.MaxLv, alice.catt.Point.Length, alice.train.Cost.Length });
		Assert.Equal(new[] { 1, 4, 9, 14, 24 }, new[] { alice.slash, alice.mgun, alice.cake, alice.hammer, alice.train }.Select(a => a.UnlockWave.Int));
		// These unlock waves are the ones the clamping test relies on when it lifts or leaves a
		// zero level.
		Assert.Equal(new[] { 1, 2, 5, 8, 11, 13, 16, 22, 27, 35 }, StaticData.ArmyData.Instance.GetUnlockWave());
		var army = StaticData.ArmyData.Instance.GetData;
		Assert.Equal(new[] { 10, 7, 1, 10 }, new[] { army.Count, army[0].MaxLv, army[4].MaxLv, army[9].Cost.Length });
		var house = StaticData.HouseData.Instance.GetData;
		Assert.Equal(new[] { 1, 7, 21, 10 }, house.Select(h => h.UnlockWave.Int));
		Assert.Equal(new[] { 13, 10, 7, 3 }, house.Select(h => h.Point.Length));
		// The GameRuns readers fill lists the caller supplies rather than returning new ones.
		var mobs = new List<_Mob>();
		var arms = new List<_Mob>();
		GameRuns.read_monsterinfo(mobs);
		GameRuns.read_armysinfo(arms);
		Assert.Equal(new[] { 16, 1200, 10, 70 }, new[] { mobs.Count, mobs[15].hp, arms.Count, arms[9].atk });
		// The regen table depends on _hard. It has 96 rows on either difficulty, but row 0's total
		// count is 8 on normal and 14 on hard. Row 95 has idx 95, so idx counts from 0.
		foreach (int hard in new[] { 0, 1 })
		{
			define._hard = hard;
			var regens = new List<_Regen>();
			GameRuns.read_regeninfos(regens);
			Assert.Equal(new[] { 96, hard == 0 ? 8 : 14, 95 }, new[] { regens.Count, regens[0].totalcount, regens[95].idx });
		}
	}
}

