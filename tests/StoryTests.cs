/*
 * Follows the story scenes: paging through the prologue, the guards on its Next button, the order
 * of tutorial hints in the first battle, and the ending after the last wave on each difficulty.
 * Each test polls labels and scene names frame by frame with RunUntil and compares texts with
 * define's localized strings.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
	static string Text() => Text("GamePrologue/m_text");

	[Fact]
	public void PrologueStepsThroughTheTextsThenTheTutorialBattle()
	{
		BootTo("GameTitle");
		Engine.Run(6);
		Run("click m_BtnPressAnyKey");
		Run("click m_BtnPlay");
		// The test waits for the fade to end because a Next click during a fade is ignored.
		RunUntil(() => Engine.SceneName == "GamePrologue" && !AutoFade.Fading, 10);
		List<string> texts = new List<string> { Text() };
		// Each click must either leave the scene or show a new text. Seven pages, strings 0 to 6,
		// are expected before the scene becomes the tutorial battle.
		while (Engine.SceneName == "GamePrologue")
		{
			Run("click m_btnNext");
			RunUntil(() => Engine.SceneName != "GamePrologue" || Shown("m_btnNext") && Text() != texts.Last(), 10);
			if (Engine.SceneName == "GamePrologue") texts.Add(Text());
		}
		Assert.Equal(Enumerable.Range(0, 7).Select(define.Instance.get_string), texts);
		RunUntil(() => Shown("PanelTutorial"), 10);
		Assert.Equal("GameRuns", Engine.SceneName);
		Assert.Equal(1, define._prologue);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NextIsIgnoredWhileFadingAndAfterThePrologue()
	{
		BootTo("GameTitle");
		Application.LoadLevel("GamePrologue");
		Engine.Run(1);
		Run("click m_btnNext");
		Engine.Step();
		// After the first click the black fade is still visible. The second click falls inside it
		// and is dropped, so only page 1 is reached.
		Assert.True(Find<UISprite>("m_blackfade").alpha > 0);
		Run("click m_btnNext");
		Engine.Run(8);
		Assert.Equal(define.Instance.get_string(1), Text());

		// Once _prologue is 1, Next no longer advances the page.
		define._prologue = 1;
		define.Instance.save_information();
		Application.LoadLevel("GamePrologue");
		Engine.Run(1);
		Run("click m_btnNext");
		Engine.Run(8);
		Assert.Equal(define.Instance.get_string(0), Text());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TutorialShowsEachHintInTurnWithTheBattlePaused()
	{
		define.Instance.initialize();
		GameTitle.reset_gameinfo();
		GameRuns._isTutorial = true;
		Application.LoadLevel("GameRuns");
		Engine.Run(0.1f);
		List<int> order = new List<int>();
		List<string> texts = new List<string>();
		int shown = -1, frames = 0;
		RunUntil(() =>
		{
			// At most one hint anchor may be visible. Its number is the character after
			// "m_anchor[", at index 9 of the name. While a hint shows, either the tutorial timer
			// runs or enemies and touch are off. Any hint above 0 must clear within 125 frames,
			// and no mobs exist while the timer runs. Skill button 0 stays hidden until hint 4 and
			// dropped items until hint 6. Polling stops once eight hints have been seen and none
			// shows.
			GameObject[] anchors = Engine.AllObjects.Where(g => g.activeInHierarchy && g.name.StartsWith("m_anchor[")).ToArray();
			Assert.True(anchors.Length <= 1);
			int now = anchors.Length == 0 ? -1 : anchors[0].name[9] - '0';
			if (now >= 0 && now != shown) { order.Add(now); texts.Add(Find<UILabel>("m_comments[" + now + "]").text); frames = 0; }
			// Hint 5 must appear at exactly five kills.
			if (now == 5 && shown != 5) Assert.Equal(5, Get<int>(GameRuns.GetRuns(), "m_mobkillcount"));
			if (now >= 0) Assert.True(UIPanelTutorial._TutorialTime > 0 || !GEnemy.m_enabled && !GPlayer.m_touchenabled);
			if (now > 0 && ++frames > 125) Assert.Fail("hint " + now + " stays");
			if (UIPanelTutorial._TutorialTime > 0) Assert.Empty(GameObject.FindGameObjectsWithTag("Mob"));
			if (!order.Contains(4)) Assert.False(Shown("m_butSkills[0]"));
			if (!order.Contains(6)) Assert.Empty(Engine.AllObjects.Where(g => g.activeInHierarchy && g.GetComponent<GDrapItem>() != null));
			shown = now;
			return order.Count == 8 && now < 0;
		}, 150);
		// The order is checked without hint 3. Each hint's text is string 7 plus the hint number.
		Assert.Equal(new[] { 0, 1, 2, 4, 5, 6, 7 }, order.Where(i => i != 3));
		Assert.Equal(order.Select(i => define.Instance.get_string(7 + i)), texts);
		Assert.Empty(Engine.Errors);
	}

	void Ending(int hard, bool hardText)
	{
		BootTo("GameTitle");
		RunUntil(() => !AutoFade.Fading, 5);
		define._hard = hard;
		// Starting one wave short, set_gameclear moves _stageno to LAST_WAVE. After the ending the
		// save has _hard 1 in both cases. The stage goes back to 0 with no regens on normal, or to
		// 49 on hard. The hard-mode notice appears only when finishing on normal.
		define._stageno = GameRuns.LAST_WAVE - 1;
		define.Instance.save_information();
		Application.LoadLevel("GameRuns");
		Engine.Run(2);
		GameObject.Find("GameRuns").SendMessage("set_gameclear");
		RunUntil(() => Shown("m_btnSuccessNext"), 10);
		Assert.Equal(GameRuns.LAST_WAVE, define._stageno);
		Run("click m_btnSuccessNext");
		RunUntil(() => Engine.SceneName == "GameEnding", 10);
		bool shown = false;
		RunUntil(() => { shown |= Shown("m_txtHardmode"); return Engine.SceneName == "GameTitle"; }, 60);
		Assert.Equal(hardText, shown);
		define._hard = define._stageno = -1;
		define.Instance.read_information();
		Assert.Equal((1, hard == 0 ? 0 : 49), (define._hard, define._stageno));
		Assert.Equal(hard == 0, GameRuns.m_regens.Count == 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LastStageClearEndsAndUnlocksHardModeThenTheTitle() => Ending(0, true);

	[Fact]
	public void EndingOnHardModeGoesBackToStage50() => Ending(1, false);
}
