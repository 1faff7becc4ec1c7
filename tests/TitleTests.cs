/*
 * Covers boot and the title screen: the logo relay, texts chosen by device language, the Korean
 * terms screen, the blinking prompt, the option toggles and how they persist, the reset
 * confirmation, where Play leads, and the back-key quit box. On uses First over all objects,
 * inactive ones included, so it reports hidden objects and throws if no object has that name.
 */
using System;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	static bool On(string name) => Engine.AllObjects.First(g => g.name == name).activeInHierarchy;

	/// <summary>
	/// The menu is reached only after m_txtAlice is fully faded in, because taps before that do
	/// nothing.
	/// </summary>
	void ToMenu()
	{
		BootTo("GameTitle");
		Engine.Step();
		RunUntil(() => Find<UISprite>("m_txtAlice").alpha >= 1, 6);
		Run("click m_BtnPressAnyKey");
	}

	[Fact]
	public void BootRelaysThroughLogoToTitle()
	{
		// The logo is still showing after three seconds and hands over to the title within three
		// more. By then _appstarted is set and LoginGameCenter is stored as 2.
		BootTo("GameLogo", 1);
		Engine.Run(3);
		Assert.Equal("GameLogo", Engine.SceneName);
		RunUntil(() => Engine.SceneName == "GameTitle", 3);
		Assert.True(define._appstarted);
		Assert.Equal(2, PlayerPrefs.GetInt("LoginGameCenter"));
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("English", "Alice lived", "Could not load your data from the cloud.")]
	[InlineData("Korean", "앨리스는", "클라우드에서 데이터를 불러오지 못했어요.")]
	[InlineData("Japanese", "アリスは", "クラウドからデータを読み込めませんでした。")]
	[InlineData("Chinese", "爱丽丝", "无法从云端读取数据。")]
	[InlineData("French", "Alice vivait", "Impossible de charger tes données depuis le cloud.")]
	[InlineData("German", "Alice lebte", "Deine Daten konnten nicht aus der Cloud geladen werden.")]
	[InlineData("Italian", "Alice viveva", "Impossibile caricare i dati dal cloud.")]
	[InlineData("Spanish", "Alice vivía", "No se pudieron cargar los datos desde la nube.")]
	public void DeviceLanguageLoadsItsTexts(string language, string story, string cloudFail)
	{
		// The language comes from UNITY_SYSTEM_LANGUAGE at boot. It selects both define's story
		// strings and the Localization table.
		Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", language);
		BootTo("GameLogo", 1);
		Engine.Step();
		Assert.StartsWith(story, define.Instance.get_string(0));
		Assert.Equal(cloudFail, Localization.Get("CloudLoadFail"));
	}

	[Fact]
	public void KoreanTermsShowOnceAndAcceptanceIsKept()
	{
		Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Korean");
		BootTo("GameLogo", 1);
		Engine.Run(6);
		// Accepting stores isProvision 1. The second boot comes after Engine.Reset, so hiding the
		// terms there depends on that stored value.
		Run("click PanelProsivion/m_btnOK");
		Assert.Equal(1, PlayerPrefs.GetInt("isProvision"));
		BootTo("GameTitle", 6);
		Run("key escape");
		Run("click m_btnYes");
		Engine.Reset();
		Stage.Install();
		GameToLobby.m_to_name = "GameLogo";
		BootTo("GameLogo", 1);
		Engine.Step();
		Assert.False(Shown("PanelProsivion/m_btnOK"));
	}

	[Fact]
	public void PromptBlinksAfterTitleFadesInAndTapOpensMenu()
	{
		BootTo("GameTitle");
		Engine.Step();
		Run("click m_BtnPressAnyKey");
		// Tapping before the fade-in opens nothing.
		Assert.False(On("m_panel[0]") || On("m_pressanykey"));
		RunUntil(() => Find<UISprite>("m_txtAlice").alpha >= 1, 6);
		int shown = 0;
		// The prompt must be visible on between 22 and 26 of 40 stepped frames, so it blinks
		// rather than staying on or off.
		for (int i = 0; i < 40; i++) { Engine.Step(); if (On("m_pressanykey")) shown++; }
		Assert.InRange(shown, 22, 26);
		Run("click m_BtnPressAnyKey");
		Assert.True(On("m_BtnPlay") && On("m_BtnOption") && On("m_BtnCloudLoad"));
		Assert.False(On("m_BtnPressAnyKey") || On("m_pressanykey") || On("m_hardmode") || On("m_BtnMoreGame") || On("m_BtnReset"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OptionsToggleSoundAndMusicSavedAndBackRefreshesHardBadge()
	{
		ToMenu();
		Run("click m_BtnOption");
		Assert.True(On("m_sound_on") && On("m_music_on") && On("m_BtnReset"));
		Assert.False(On("m_BtnPlay"));
		Run("click m_BtnSound");
		Run("click m_BtnMusic");
		Assert.False(On("m_sound_on") || On("m_music_on"));
		// Setting _hard while in options shows that returning to the menu reads it again and shows
		// the hard-mode badge.
		define._hard = 1;
		Run("click m_BtnBackToMain");
		Assert.True(On("m_BtnPlay") && On("m_hardmode"));
		Assert.False(On("m_BtnSound"));
		Engine.Reset();
		// After Engine.Reset, read_option must still find both toggles off, so they were stored.
		define.Instance.read_option();
		Assert.False(define._enablesound || define._enablemusic);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ResetAsksAndOnlyYesClearsTheProfile(bool yes)
	{
		ToMenu();
		define._coin = 500;
		define._stageno = 5;
		define._hard = 1;
		define.Instance.save_information();
		Run("click m_BtnOption");
		Run("click m_BtnReset");
		Assert.True(On("m_BtnResetYes") && On("m_BtnResetNo"));
		Run(yes ? "click m_BtnResetYes" : "click m_BtnResetNo");
		Assert.False(On("m_panel[2]"));
		// The -1 values mean the asserts can pass only with values read back from storage. Only
		// Yes zeroes coins, stage and difficulty.
		define._coin = define._stageno = define._hard = -1;
		Engine.Reset();
		define.Instance.read_information();
		Assert.Equal(yes ? new[] { 0, 0, 0 } : new[] { 500, 5, 1 }, new[] { define._coin, define._stageno, define._hard });
	}

	[Theory]
	[InlineData(0, 0, "GamePrologue")]
	[InlineData(5, 0, "GameRoom")]
	[InlineData(0, 1, "GameRoom")]
	public void PlayTakesOnlyAFreshProfileThroughThePrologue(int stage, int hard, string scene)
	{
		// Only stage 0 on normal difficulty goes to the prologue, and that path resets coins from
		// 70 to 0. Other profiles go to the room and keep their coins.
		ToMenu();
		define._stageno = stage;
		define._hard = hard;
		define._coin = 70;
		Run("click m_BtnPlay");
		RunUntil(() => Engine.SceneName == scene, 4);
		Assert.Equal(scene == "GamePrologue" ? 0 : 70, define._coin);
		Engine.Run(2);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BackKeyAsksToQuitNoClosesYesQuits()
	{
		BootTo("GameTitle");
		Run("key escape");
		// The quit box shows Yes and No but not OK. No closes it without quitting.
		Assert.Equal("Are you sure quit?", Find<UILabel>("PanelMessageBox/m_label").text);
		Assert.True(On("m_btnYes") && On("m_btnNo"));
		Assert.False(On("m_btnOK"));
		Run("click m_btnNo");
		Assert.False(On("m_btnYes") || Engine.QuitRequested);
		Run("key escape");
		Run("click m_btnYes");
		Assert.True(Engine.QuitRequested);
	}
}
