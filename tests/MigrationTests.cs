/*
 * Boots the game against an old profile and checks that its values reach the live statics, then
 * tests the level fade and the real-time timer. The profile is an encrypted catalog written into
 * the per-test data folder before boot, and the hard flag in PlayerPrefs decides whether the
 * update reward is paid.
 */
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

public class MigrationTests : GameTest
{
	string File27 => Path.Combine(DataPath, "lang_alice.dat");

	void BootWithOldProfile(int hard)
	{
		string note = "<note><mhp>300</mhp><recoveryhp>35000</recoveryhp><coin>5000</coin><stageno>12</stageno><alice_weapon_buy0>1</alice_weapon_buy0><selected_skill1>2</selected_skill1>"
			+ "<alice_skillLv00>3</alice_skillLv00><armyLv02>4</armyLv02><headLv01>2</headLv01><selected_army00>1</selected_army00><selected_army02>3</selected_army02></note>";
		// The filled note follows ten empty ones, so the profile read is the eleventh entry.
		File.WriteAllText(File27, PnixCommon.PushEncryptor.Encrypt("<catalog>" + string.Concat(Enumerable.Repeat("<note/>", 10)) + note + "</catalog>"));
		PlayerPrefs.SetInt("prologue", 1);
		PlayerPrefs.SetInt("hard", hard);
		BootTo("GameTitle");
		// Booting to the title has already read the old file and deleted it.
		Assert.False(File.Exists(File27));
		Engine.Run(6);
		Run("click m_BtnPressAnyKey");
		Engine.Run(1);
		Run("click m_BtnPlay");
		RunUntil(() => Engine.SceneName == "GameRoom", 5);
		Engine.Run(0.5f);
		Assert.Equal(300, define._mhp);
		// The stored 35000 is expected back as 3.5.
		Assert.Equal(3.5f, define._recoveryhp);
		Assert.Equal(12, define._stageno);
		Assert.Equal(1, define.get_alice_weapon_buy(0));
		Assert.Equal(2, define._selected_skill[1]);
		Assert.Equal(new[] { 3, 4, 2, 3 }, new[] { define.get_alice_skillLv(0), define.get_armyLv(2), define.get_headLv(1), define._selected_army[2] });
		Assert.Equal(hard, define._hard);
		// The coin is also written to PlayerPrefs under KEY_COIN, encrypted with KEY_CHAIN
		// appended.
		Assert.Equal(define._coin + define.KEY_CHAIN, define.AES_Decrypt(PlayerPrefs.GetString(define.KEY_COIN)));
	}

	[Fact]
	public void HardModeProfileMigratesWithUpdateReward()
	{
		BootWithOldProfile(1);
		// 5000 migrated coins plus a 1000000 reward gives 1005000, and the reward key is gone
		// afterwards.
		Assert.Equal(1005000, define._coin);
		Assert.Equal("1005000", Find<UILabel>("m_labelTotalGold").text);
		Assert.Equal(define.Instance.get_string(65), Find<UILabel>("PanelMessageBox/m_label").text);
		Assert.False(PlayerPrefs.HasKey(define.KEY_UPDATE_REWARD));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NormalModeProfileMigratesWithoutReward()
	{
		BootWithOldProfile(0);
		Assert.Equal("5000", Find<UILabel>("m_labelTotalGold").text);
		Assert.Null(Program.Find("PanelMessageBox/m_label", g => true));
	}

	[Fact]
	public void FadeLoadsLevelAndDestroysOnlyItsOwnTexture()
	{
		Application.LoadLevel(4);
		Engine.Step();
		// The fade goes from scene 4 to scene 2, which the checks below show are GameRoom and
		// GameTitle, taking one second each way.
		LevelLoadFade.Instance.FadeAndLoadLevel(2, Color.black, 1f);
		GUITexture fade = GameObject.Find("Fade").GetComponent<GUITexture>();
		Texture made = fade.texture;
		Engine.Run(0.5f);
		Assert.InRange(fade.color.a, 0.4f, 0.6f);
		RunUntil(() => fade.color.a == 1f, 1);
		Assert.Equal("GameRoom", Engine.SceneName);
		RunUntil(() => Engine.SceneName == "GameTitle", 0.1f);
		RunUntil(() => fade.color.a == 0f, 1.1f);
		// After the fade-in, both the fade object and the texture it made for the colour are
		// destroyed.
		RunUntil(() => fade == null && made == null, 0.1f);
		Texture2D own = new Texture2D(1, 1);
		LevelLoadFade.Instance.FadeAndLoadLevel(4, own, 0.5f);
		RunUntil(() => GameObject.Find("Fade") == null, 1.5f);
		Assert.Equal("GameRoom", Engine.SceneName);
		// A texture passed in by the caller outlives the fade.
		Assert.True(own != null);
	}

	[Fact]
	public void IgnoreTimeScaleTimerRunsOnRealTime()
	{
		Engine.Step();
		Time.timeScale = 0f;
		IgnoreTimeScaleTimer timer = new GameObject("timer").AddComponent<IgnoreTimeScaleTimer>();
		timer.Play();
		Engine.Run(1);
		// With timeScale at 0 the timer still counts one second of real time.
		Assert.Equal(1f, timer.time, 3);
		timer.Pause();
		Engine.Run(2);
		timer.Resume();
		Engine.Run(0.5f);
		// This is 1 s before the pause plus 0.5 s after resuming; the 2 s spent paused are not
		// counted.
		Assert.Equal(1.5f, timer.time, 3);
		timer.Stop();
		Assert.False(timer.IsPlaying);
		Assert.Equal(0f, timer.time);
	}
}
