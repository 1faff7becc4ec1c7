/*
 * Drives the GameRoom scene through text commands. Each test saves a profile, loads the room,
 * clicks named UI objects, and checks labels, define's fields, PlayerPrefs and console output.
 * Console output goes to a StringWriter for the life of each test, so tests can see what the game
 * prints when it opens a URL or shows an ad, and Dispose puts the old writer back. Profile writes
 * the save, Room loads the scene straight from it, and Play reaches the room from the title screen
 * instead.
 */
using System;
using System.IO;
using Play;
using UnityEngine;
using Xunit;

public class RoomTests : GameTest
{
	/// <summary>
	/// Collects everything the game writes to Console during one test.
	/// </summary>
	readonly StringWriter Out = new StringWriter();
	/// <summary>
	/// Captured at construction so Dispose can restore it before the base cleanup.
	/// </summary>
	readonly TextWriter Was = Console.Out;

	public RoomTests() { Console.SetOut(Out); }

	public override void Dispose() { Console.SetOut(Was); base.Dispose(); }

	/// <summary>
	/// Fields are set on a fresh profile, with _prologue at 1 so the profile counts as past the
	/// prologue. The optional action runs before saving, so levels it sets are persisted too.
	/// </summary>
	static void Profile(int stage, int coin, int hard = 0, Action more = null)
	{
		define.Instance.initialize();
		define._stageno = stage; define._coin = coin; define._hard = hard; define._prologue = 1;
		more?.Invoke();
		define.Instance.save_information();
	}

	static void Room(int stage, int coin = 20000, int hard = 0, Action more = null)
	{
		// Purchase setup and the saved profile are in place before the room loads, and a tenth of
		// a second of engine time runs before the test looks at it.
		define.Instance.init_purchase();
		Profile(stage, coin, hard, more);
		Application.LoadLevel("GameRoom");
		Engine.Run(0.1f);
	}

	/// <summary>
	/// The test waits until the title text is fully visible because earlier taps on the prompt do
	/// nothing.
	/// </summary>
	void Play(int stage)
	{
		Profile(stage, 500);
		BootTo("GameTitle");
		Engine.Step();
		RunUntil(() => GameObject.Find("m_txtAlice").GetComponent<UISprite>().alpha >= 1, 6);
		Run("click m_BtnPressAnyKey");
		Run("click m_BtnPlay");
		RunUntil(() => Engine.SceneName == "GameRoom", 5);
		Engine.Step();
	}

	/// <summary>
	/// True while any object named m_loading exists.
	/// </summary>
	static bool Loading { get { return GameObject.Find("m_loading") != null; } }

	[Fact]
	public void PlayFromTitleShowsCoinsWaveAndUnlockNotice()
	{
		// Stage 3 shows as "4  wave", one past the stage. Machine Gun unlocks at wave 4, so its
		// notice appears and skill 3 fills selected skill slot 1.
		Play(3);
		Assert.Equal("500", Text("m_labelTotalGold"));
		Assert.Equal("4  wave", Text("m_labelWave"));
		Assert.Equal("Machine Gun", Text("PanelNotifyOpen/m_notify_title"));
		Assert.Equal(new[] { 1, 3 }, define._selected_skill);
		Run("click PanelNotifyOpen/m_BtnOK");
		Assert.False(Shown("PanelNotifyOpen/m_notify_title"));
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(4, "Axeman", "Unlocked", 3, 0, 0)]
	[InlineData(6, "Archer Posts", "Available", 0, 0, 0)]
	[InlineData(8, "Giant Cake", "Unlocked", 0, 4, 0)]
	[InlineData(9, "Bread Store", "Unlocked", 0, 0, 1)]
	public void ReachedWaveShowsItsUnlockAndFillsEmptySlot(int stage, string title, string unlocked, int army, int skill, int bread)
	{
		Room(stage);
		Assert.Equal(title, Text("m_notify_title"));
		Assert.Equal(unlocked, Text("m_notify_unlocked"));
		Assert.Equal(army, define._selected_army[1]);
		Assert.Equal(skill, define._selected_skill[1]);
		Assert.Equal(bread, define.get_headLv(3));
		Assert.Equal(0, define.get_headLv(1));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void UpdateRewardOrReviewPromptOnEntering(bool review)
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:9");
		// Either flag makes the room open a message box on entry. Both flags must be cleared once
		// the box is shown.
		if (review) GameRoom.m_isreview = true; else PlayerPrefs.SetInt(define.KEY_UPDATE_REWARD, 1);
		Room(2);
		if (review) Assert.StartsWith("Please write a review", Text("PanelMessageBox/m_label")); else Assert.Equal(define.Instance.get_string(65), Text("PanelMessageBox/m_label"));
		Assert.False(PlayerPrefs.HasKey(define.KEY_UPDATE_REWARD) || GameRoom.m_isreview);
		Run(review ? "click PanelMessageBox/m_btnYes" : "click PanelMessageBox/m_btnOK");
		// Only the review answer opens a store page, and the test sees it in the captured console
		// output.
		Assert.Equal(review, Out.ToString().Contains("open URL: https://play.google.com/store/apps/details?id="));
		Assert.Equal(review ? 1 : 0, define._isreview);
	}

	[Fact]
	public void AliceUpgradePaysLevelsUpSavesAndRefreshesRow()
	{
		// With 500 coins, the Cross Shot upgrade costs 100 and leaves 400. The row then shows Lv 2
		// and the next cost, 160, and the popup closes.
		Room(3, 500);
		Run("click m_btnAlice");
		Assert.Equal("Attack", Text("PanelAlice/m_content/m_strName"));
		Assert.Equal("Cross Shot", Text("PanelAlice/Contents01/m_strName"));
		Assert.Equal("Slash", Text("PanelAlice/Contents02/m_strName"));
		Assert.Equal("Unlocked At Wave 9", Text("PanelAlice/Contents04/m_strLv"));
		Run("click PanelAlice/Contents01/m_obCost");
		Assert.Equal("100", Text("PanelUpgrade/m_strCost"));
		Run("click PanelUpgrade/m_btnUpgrade");
		Assert.Equal("400", Text("m_labelTotalGold"));
		Assert.Equal("Lv 2", Text("PanelAlice/Contents01/m_strLv"));
		Assert.Equal("160", Text("PanelAlice/Contents01/m_obCost/m_strCost"));
		Assert.False(Shown("PanelUpgrade/m_btnUpgrade"));
		// Reading back after Engine.Reset shows the coins and level were saved, not just held in
		// memory.
		Engine.Reset();
		define._coin = 0;
		define.Instance.read_information();
		Assert.Equal(400, define._coin);
		Assert.Equal(2, define.get_alice_skillLv(1));
	}

	[Theory]
	[InlineData("m_btnAlice", "PanelAlice/m_content")]
	[InlineData("m_btnArmy", "PanelArmy/m_content")]
	[InlineData("m_btnBaseHome", "PanelHead/m_content")]
	public void TooFewCoinsChargeNothingAndKeepPopupThenTheTableCostIsPaid(string list, string row)
	{
		Room(3, 0);
		// The cost is the first entry of row 0 in the table behind the chosen list. Coins are set
		// one short of it.
		int cost = (list == "m_btnAlice" ? StaticData.AliceData.Instance.catt.Cost : list == "m_btnArmy" ? StaticData.ArmyData.Instance.GetData[0].Cost : StaticData.HouseData.Instance.GetData[0].Cost)[0].Int;
		define._coin = cost - 1;
		Run("click " + list);
		Run("click " + row);
		Run("click PanelUpgrade/m_btnUpgrade");
		Assert.Equal(cost - 1, define._coin);
		Assert.True(Shown("PanelUpgrade/m_btnUpgrade"));
		// The three row-0 levels multiply to 1 while all are at level 1. A product of 2 means
		// exactly one of them rose to level 2.
		Assert.Equal(1, define.get_alice_skillLv(0) * define.get_armyLv(0) * define.get_headLv(0));
		define._coin = cost + 5;
		Run("click PanelUpgrade/m_btnUpgrade");
		// With cost + 5 coins, paying the cost leaves 5.
		Assert.Equal(5, define._coin);
		Assert.Equal(2, define.get_alice_skillLv(0) * define.get_armyLv(0) * define.get_headLv(0));
	}

	[Theory]
	[InlineData("m_btnAlice", "PanelAlice/Contents01", 0, 1, 7)]
	[InlineData("m_btnArmy", "PanelArmy/Contents04", 1, 4, 1)]
	[InlineData("m_btnBaseHome", "PanelHead/m_content", 2, 0, 10)]
	public void LevelAtCapShowsLvMaxAndNoUpgrade(string list, string row, int kind, int index, int level)
	{
		// Each row is set to its cap: Cross Shot at 7, army 4 at its MaxLv 1, and house 0 at the
		// normal-mode cap 10.
		Room(12, 99999, 0, () => { if (kind == 0) define.set_alice_skillLv(index, level); else if (kind == 1) define.set_armyLv(index, level); else define.set_headLv(index, level); });
		Run("click " + list);
		Assert.Equal("Lv MAX", Text(row + "/m_strLv"));
		Run("click " + row);
		Assert.False(Shown("PanelUpgrade/m_btnUpgrade"));
	}

	[Theory]
	[InlineData(28, 0, 5000, 100)]
	[InlineData(28, 100, 0, 100)]
	[InlineData(29, 100, 22000, 200)]
	public void SuperWeaponsOnlyFromWave30(int stage, int bought, int cost, int after)
	{
		// Below wave 30 the first tier costs 5000 and moves the purchase state from 0 to 100. At
		// 100, stage 28 shows the level label and has no upgrade button. Stage 29 sells the next
		// tier for 22000, moving the state to 200.
		Room(stage, 30000, 0, () => define.set_alice_weapon_buy(0, bought));
		Run("click m_btnAlice");
		Assert.Equal(cost == 0, Shown("PanelAlice/Contents07/m_strLv"));
		Run("click PanelAlice/Contents07");
		// Program.Command returns null when the click happens and a message when nothing clickable
		// matches.
		Assert.Equal(cost == 0 ? "nothing clickable matches PanelUpgrade/m_btnUpgrade" : null, Program.Command("click PanelUpgrade/m_btnUpgrade"));
		Assert.Equal(30000 - cost, define._coin);
		Assert.Equal(after, define.get_alice_weapon_buy(0));
	}

	[Theory]
	[InlineData(5, "Contents01", 1, 0)]
	[InlineData(6, "Contents01", 1, 300)]
	[InlineData(19, "Contents02", 2, 0)]
	[InlineData(20, "Contents02", 2, 9000)]
	[InlineData(10, "Contents03", 3, 1500)]
	public void HeadQuartersBuysAtUnlockWave(int stage, string row, int index, int cost)
	{
		// Coins start at 20000 and the house unlock waves are 7, 21 and 10. Stages 5 and 19 reach
		// waves 6 and 20, so nothing is paid. Stages 6, 20 and 10 pay 300, 9000 and 1500 and raise
		// that row one level.
		Room(stage);
		int level = define.get_headLv(index);
		Run("click m_btnBaseHome");
		Run("click PanelHead/" + row);
		// The result is ignored because a locked row may show no upgrade button, so coins and
		// level settle the outcome.
		Program.Command("click PanelUpgrade/m_btnUpgrade");
		Assert.Equal(20000 - cost, define._coin);
		Assert.Equal(level + (cost > 0 ? 1 : 0), define.get_headLv(index));
	}

	[Fact]
	public void BattleReadyPicksRefusesAndCompacts()
	{
		Room(12);
		// There are five army slots and a pick fills the first empty one. With all five full, a
		// sixth pick is refused. Removing slot 1 from [1,6,2,3,4] shifts the later entries left,
		// giving [1,2,3,4,0]. Army 6 can then be picked again into the freed last slot.
		Assert.Equal(new[] { 1, 6, 0, 0, 0 }, define._selected_army);
		Run("click m_btnReadyBattle");
		foreach (int i in new[] { 1, 2, 3 }) Run("click m_btnWillselect_army[" + i + "]");
		Assert.NotNull(Program.Command("click m_btnWillselect_army[5]"));
		Run("click m_btnWillselect_army[4]");
		Assert.Equal(new[] { 1, 6, 2, 3, 4 }, define._selected_army);
		Run("click m_btnDidselect_army[1]");
		Assert.Equal(new[] { 1, 2, 3, 4, 0 }, define._selected_army);
		Assert.False(Shown("m_btnDidselect_army[4]"));
		Run("click m_btnWillselect_army[5]");
		Assert.Equal(new[] { 1, 2, 3, 4, 6 }, define._selected_army);
		Run("click m_btnWillselect_skill[2]");
		Run("click m_btnWillselect_skill[3]");
		// With both skill slots full a further pick is refused. Removing slot 0 moves slot 1 down,
		// zeroes the freed slot, and changes the slot's sprite to match.
		Assert.NotNull(Program.Command("click m_btnWillselect_skill[2]"));
		Assert.Equal(new[] { 1, 3 }, define._selected_skill);
		Run("click m_btnDidselect_skill[0]");
		Assert.Equal(new[] { 3, 0 }, define._selected_skill);
		Assert.Equal("alice_skill03_1@2x", Find<UISprite>("m_btnDidselect_skill[0]").spriteName);
	}

	[Fact]
	public void BattleStartNeedsAnArmyThenSavesAndLoadsBattle()
	{
		// Once slot 0 is cleared no army is selected, and the battle button leaves the room in
		// place for four seconds. After army 2 is picked, the battle starts, and rereading the
		// save shows the selection was stored.
		Room(2);
		Run("click m_btnReadyBattle");
		Run("click m_btnDidselect_army[0]");
		Run("click PanelBattleReady/m_btnBattle");
		Engine.Run(4);
		Assert.Equal("GameRoom", Engine.SceneName);
		Run("click m_btnWillselect_army[1]");
		Run("click PanelBattleReady/m_btnBattle");
		Assert.Empty(Engine.Errors);
		RunUntil(() => Engine.SceneName == "GameRuns", 4);
		define._selected_army[0] = 0;
		define.Instance.read_information();
		Assert.Equal(2, define._selected_army[0]);
	}

	[Theory]
	[InlineData("m_btnAlice", "PanelAlice", 0, 2)]
	[InlineData("m_btnArmy", "PanelArmy", 1, 7)]
	[InlineData("m_btnBaseHome", "PanelHead", 0, 4)]
	public void CashPurchaseEndsUnpaidWithLoadingClosed(string list, string panel, int hard, int product)
	{
		// The cash button index is the product number mod 5, and the product id comes from
		// _arrProducts at that number. With hard = 1, button 2 maps to product 7. Nothing is
		// charged: coins stay 100, the loading overlay is gone and the cash panel is closed.
		Room(12, 100, hard);
		Run("click " + list);
		Run("click " + panel + "/m_btnBuyCoin");
		Run("click PanelCash/m_btnCash[" + product % 5 + "]");
		Assert.Equal(define._arrProducts[product], GoogleIABEventListener._ProductID);
		Engine.Run(0.5f);
		Assert.False(Loading);
		Assert.False(Shown("PanelCash/m_btnExit"));
		Assert.Equal(100, define._coin);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void OptionSoundBoardsAndBugReport(bool signedIn)
	{
		// Achievements and leaderboards are recorded only when signed in. The bug report opens a
		// mailto URL either way, and the sound toggle is read back from the "enablemusic" key.
		if (signedIn) Prime31.PlayGameServices.authenticate(); else Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER_ID", "");
		Room(2);
		Run("click m_btnOption");
		Run("click PanelOption/m_btnSound");
		Assert.Equal(0, PlayerPrefs.GetInt("enablemusic", 1));
		Run("click PanelOption/m_btnAchievement");
		Engine.Step();
		Run("click PanelOption/m_btnRanking");
		Run("click PanelOption/m_btnBugReport");
		Assert.Equal(signedIn ? new[] { "achievements shown", "leaderboards shown" } : new string[0], Prime31.PlayGameServices.Records);
		Assert.Contains("open URL: mailto:", Out.ToString());
	}

	[Theory]
	[InlineData("gold 5000", 25000, null)]
	[InlineData("gold 5000 x", 20000, null)]
	[InlineData("gold lots", 20000, null)]
	[InlineData("enemyhp1 true", 20000, "True")]
	[InlineData("enemyhp1 yes", 20000, null)]
	[InlineData("teleport home", 20000, null)]
	public void CheatConsoleParsesTypedCommand(string typed, int coin, string hp1)
	{
		// Of the typed commands, only "gold" with one whole number, or "enemyhp1 true", has an
		// effect. Gold is added (20000 + 5000 = 25000) and saved, while the enemy flag is stored
		// as the string "True" and makes the first mob in GameRuns spawn with 1 max hit point. Any
		// other input changes nothing and leaves the panel open.
		Room(12);
		Run("click m_btnCheat");
		Run("type PanelCheat/m_input " + typed);
		Run("click PanelCheat/m_btnOK");
		Assert.Equal(coin, define._coin);
		Assert.Equal(hp1, PlayerPrefs.GetString("Cheat_EnemyHp1", null));
		Assert.Equal(coin == 20000 && hp1 == null, Shown("PanelCheat/m_btnOK"));
		define.Instance.read_information();
		Assert.Equal(coin, define._coin);
		Application.LoadLevel("GameRuns");
		RunUntil(() => GameObject.FindWithTag("Mob") != null, 5);
		Assert.Equal(hp1 == "True", GameObject.FindWithTag("Mob").GetComponent<GEnemy>().m_mhp == 1);
	}

	[Fact]
	public void CheatConsoleShowsVideoAndInterstitial()
	{
		// The profile is reached from the title here, and each ad command must print its line to
		// the console and close the panel without leaving the loading overlay up.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:9");
		Play(12);
		Run("click m_btnCheat");
		Run("type PanelCheat/m_input video vungle");
		Run("click PanelCheat/m_btnOK");
		Assert.Contains("[ads] Vungle video shown", Out.ToString());
		Assert.False(Loading);
		Assert.False(Shown("PanelCheat/m_btnOK"));
		Run("click m_btnCheat");
		Run("type PanelCheat/m_input interstitial admob");
		Run("click PanelCheat/m_btnOK");
		Assert.Contains("[ads] AdMob interstitial shown", Out.ToString());
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(9, 10000000, 0, true)]
	[InlineData(9, 9999999, 0, false)]
	[InlineData(10, 10000000, 0, false)]
	[InlineData(9, 10000000, 1, false)]
	public void AntiHackZeroesSavesAndQuits(int stage, int coin, int hard, bool hack)
	{
		// Of the four rows, only stage 9 with ten million coins on normal difficulty triggers the
		// check. It requests a quit within 5.5 seconds and leaves zero coins in the save. One coin
		// fewer, stage 10 or hard mode leave the saved coins alone.
		Room(stage, coin, hard);
		Engine.Run(5.5f);
		Assert.Equal(hack, Engine.QuitRequested);
		define._coin = 1;
		define.Instance.read_information();
		Assert.Equal(hack ? 0 : coin, define._coin);
	}

	[Theory]
	[InlineData("GameRoom")]
	[InlineData("GameRuns")]
	public void BackKeyAsksBeforeQuitting(string scene)
	{
		// The back key opens the same confirm box in both scenes. No keeps the game running and
		// Yes requests a quit.
		Room(2);
		Application.LoadLevel(scene);
		Engine.Run(1);
		Run("key escape");
		Assert.Equal("Are you sure quit?", Text("PanelMessageBox/m_label"));
		Run("click PanelMessageBox/m_btnNo");
		Assert.False(Engine.QuitRequested);
		Run("key escape");
		Run("click PanelMessageBox/m_btnYes");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void BackToTitleButton()
	{
		// The back button must reach GameTitle within four seconds without logging errors.
		Room(2);
		Run("click m_btnBackTitle");
		RunUntil(() => Engine.SceneName == "GameTitle", 4);
		Assert.Empty(Engine.Errors);
	}
}
