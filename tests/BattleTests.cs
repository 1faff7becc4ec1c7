using System;
using System.Linq;
using System.Reflection;
using EasyMotion2D;
using Play;
using Prime31;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	GPlayer hero;
	GameRuns runs;

	/// <summary>
	/// Writes everything the fight needs into define and saves it before loading GameRuns. Alice
	/// skill slot 0 takes aliceLv and the others 1, every army is level 1, and headquarter levels
	/// default to 1,0,0,0.
	/// </summary>
	void Battle(int stage, int[] armies = null, int[] skills = null, int hard = 0, int[] head = null, int aliceLv = 1)
	{
		BootTo("GameTitle");
		define._stageno = stage;
		define._hard = hard;
		define._prologue = 1;
		define._selected_army = armies ?? new[] { 1, 0, 0, 0, 0 };
		define._selected_skill = skills ?? new[] { 1, 0 };
		for (int i = 0; i < 7; i++) define.set_alice_skillLv(i, i == 0 ? aliceLv : 1);
		for (int i = 0; i < 10; i++) define.set_armyLv(i, 1);
		for (int i = 0; i < 4; i++) define.set_headLv(i, head == null ? (i == 0 ? 1 : 0) : head[i]);
		define.Instance.save_information();
		Application.LoadLevel("GameRuns");
		Started();
	}

	void Started()
	{
		// Waits for the BRun state and takes one more step before filling hero and runs, which
		// Spawn, Units callers and the assertions then use.
		RunUntil(() => GameRuns.m_state == GameRuns.GameState.BRun, 5);
		Engine.Step();
		hero = Find<GPlayer>("Player");
		runs = GameRuns.GetRuns();
	}

	/// <summary>
	/// Mobs and armies are both GEnemy, so objects with the tag but no GEnemy are dropped.
	/// </summary>
	static GEnemy[] Units(string tag) => GameObject.FindGameObjectsWithTag(tag).Select(g => g.GetComponent<GEnemy>()).Where(e => e != null).ToArray();
	static string Clip(Component c) => c.GetComponent<SpriteAnimation>().playingClipName;
	GEnemy Spawn(int kind, float x, bool army = false)
	{
		// The private creation methods are called by reflection, and an army gets an extra true
		// argument. The newest unit is taken as the one with the highest m_idnr and is then moved
		// to x.
		typeof(GameRuns).GetMethod(army ? "create_army" : "create_enemy", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(runs, army ? new object[] { kind, true } : new object[] { kind });
		GEnemy e = Units(army ? "Army" : "Mob").OrderBy(u => u.m_idnr).Last();
		e.transform.position = new Vector3(x, 977, 250);
		return e;
	}

	void Win()
	{
		// Clicks the first army button whenever it shows and otherwise waits 0.025, so 12000 turns
		// cap the waiting at 300 seconds before the success button must be shown.
		for (int i = 0; i < 12000 && !Shown("m_btnSuccessNext"); i++) Program.Command(Shown("m_butCreateArmys[0]") ? "click m_butCreateArmys[0]" : "wait 0.025");
		Assert.True(Shown("m_btnSuccessNext"));
	}

	void Walk(float screenX, float seconds)
	{
		// The stub screen is 1067 by 640, so y 320 is mid-height, x 1060 lies at the right edge,
		// and x 5 or 10 at the left.
		Input.SetTouch(screenX, 320);
		Engine.Run(seconds);
		Input.Release();
	}

	GEnemy Nearest => Units("Mob").Where(e => e.m_chp > 0).OrderBy(e => e.transform.position.x).FirstOrDefault();

	[Fact]
	public void StageFromTheRoomSpawnsOnItsTimerAndClearsToTheRoomWithCoinsAndStageSaved()
	{
		BootTo("GameTitle");
		define._stageno = 1;
		define._coin = 100;
		define.Instance.save_information();
		Engine.Step();
		RunUntil(() => GameTitle.GetTitle().m_pressanykey.gameObject.activeSelf, 8);
		Run("click m_BtnPressAnyKey");
		Run("click m_BtnPlay");
		RunUntil(() => Engine.SceneName == "GameRoom" && !AutoFade.Fading, 10);
		Run("click m_btnReadyBattle");
		Run("click m_btnBattle");
		RunUntil(() => Engine.SceneName == "GameRuns", 10);
		Started();
		// One mob at the start, still one at 3.4 s, and two by 3.6 s, so the next spawn falls in
		// that window.
		Assert.Single(Units("Mob"));
		Engine.Run(3.4f);
		Assert.Single(Units("Mob"));
		Engine.Run(0.2f);
		Assert.Equal(2, Units("Mob").Length);
		RunUntil(() => Shown("m_btnSuccessNext"), 120);
		Assert.Equal("100%", Find<UILabel>("m_txtEnemyPer").text);
		int taken = Get<int>(runs, "m_takeGold");
		Assert.Equal(new[] { "27", "" + taken, "" + (27 + taken) }, runs.m_labelSuccess.Select(l => l.text));
		Run("click m_btnSuccessNext");
		RunUntil(() => Engine.SceneName == "GameRoom", 5);
		// Both fields are zeroed so that only read_information can restore them: stage 1 becomes
		// 2, and coins become 100 + 27 + taken.
		define._stageno = define._coin = 0;
		define.Instance.read_information();
		Assert.Equal((2, 127 + taken), (define._stageno, define._coin));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HardStageComesFromTheHardTableAndFailsToTheRoomWithWhatWasPickedUp()
	{
		Battle(0, hard: 1);
		define._coin = 50;
		GEnemy mob = Units("Mob")[0];
		// In hard mode a mob's max hp is six times the table hp for its kind.
		Assert.Equal(GameRuns.m_mobs[mob.m_kind].hp * 6, mob.m_mhp);
		RunUntil(() => Shown("m_btnFailNext"), 300);
		Assert.Equal(0, hero.m_chp);
		int taken = Get<int>(runs, "m_takeGold");
		Assert.Equal("" + taken, runs.m_labelFailedCollected.text);
		// At least one pickup happened, and the gold comes in whole multiples of 142.
		Assert.True(taken > 0 && taken % 142 == 0);
		Run("click m_btnFailNext");
		RunUntil(() => Engine.SceneName == "GameRoom", 5);
		define.Instance.read_information();
		// Failing leaves the stage at 0, but the saved coins are the 50 set above plus taken.
		Assert.Equal((0, 50 + taken), (define._stageno, define._coin));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AliceShootsFarStrikesNearWithHerBoughtWeaponsAndWalksByTouchToPickUpDrops()
	{
		BootTo("GameTitle");
		define.set_alice_weapon_buy(0, 100);
		define.set_alice_weapon_buy(1, 200);
		Battle(0);
		foreach (SpriteAnimationClip clip in SpriteAnimationUtility.GetAnimationClips(hero.m_anim))
			Assert.Equal(new[] { "blade_normal_01", "blade_die_01", "gun_normal_02", "gun_die_02" }, clip.subComponents.SelectMany(c => c.keyFrames).Select(k => k.sprite.name));
		var hp = new System.Collections.Generic.Dictionary<GEnemy, int>();
		var hits = new System.Collections.Generic.HashSet<int>();
		// Stores each fall in a living mob's hp as a hit size, and ends the wait once a drop item
		// is active.
		bool Watch()
		{
			foreach (GEnemy e in Units("Mob"))
			{
				if (hp.TryGetValue(e, out int was) && e.m_chp < was && e.m_chp > 0) hits.Add(was - e.m_chp);
				hp[e] = e.m_chp;
			}
			return FindObjects<GDrapItem>().Length > 0;
		}
		RunUntil(Watch, 60);
		GDrapItem item = FindObjects<GDrapItem>()[0];
		int bread = runs.GetcPointBread(), gold = Get<int>(runs, "m_takeGold");
		Engine.Run(0.6f);
		// Walks in 0.05 s steps until the hero is within 50 of the item in x.
		while (Mathf.Abs(item.transform.position.x - hero.transform.position.x) > 50)
			Walk(item.transform.position.x > hero.transform.position.x ? 1060 : 5, 0.05f);
		RunUntil(() => !item.gameObject.activeSelf, 3);
		// Kind 0 adds exactly 11 gold, and any other kind adds at least 2 bread.
		Assert.True(item.m_kind == 0 ? Get<int>(runs, "m_takeGold") == gold + 11 : runs.GetcPointBread() >= bread + 2);

		float x = hero.transform.position.x;
		// The touch is left held until the next Walk replaces it and releases it; one second of
		// holding moves the hero 140 to 150.
		Input.SetTouch(1000, 320);
		Engine.Run(1);
		Assert.Equal("Heromove@2x", Clip(hero));
		Assert.InRange(hero.transform.position.x - x, 140, 150);
		Walk(10, 0.5f);
		// Half a second walking left has not turned the hero yet, but one more second makes its x
		// scale negative.
		Assert.True(hero.transform.localScale.x > 0);
		Engine.Run(1);
		Assert.True(hero.transform.localScale.x < 0);
		RunUntil(() => { Watch(); return hits.Count > 1; }, 60);
		Assert.Equal(new[] { 7, 11 }, hits.OrderBy(h => h));
		Assert.Empty(Engine.Errors);
	}

	static T[] FindObjects<T>() where T : Component => Engine.AllObjects.Where(g => g.activeInHierarchy && g.GetComponent<T>() != null).Select(g => g.GetComponent<T>()).ToArray();

	[Fact]
	public void AliceSurvivesOneLethalHitHealsOverTimeAndFallsToTheFailureWindow()
	{
		Battle(0);
		hero.SendMessage("set_damage", 60);
		Engine.Run(1.05f);
		Assert.Equal(42, hero.m_chp);
		// Two lethal hits in one frame leave 1 hp, and the third, a second later, drops it to 0
		// without a step.
		hero.SendMessage("set_damage", 500);
		hero.SendMessage("set_damage", 500);
		Engine.Run(1.05f);
		Assert.Equal(1, hero.m_chp);
		hero.SendMessage("set_damage", 500);
		Assert.Equal(0, hero.m_chp);
		Engine.Run(0.5f);
		Assert.Equal("Herodie@2x", Clip(hero));
		Assert.False(runs.m_objFailed.activeSelf);
		RunUntil(() => runs.m_objFailed.activeSelf, 5);
		Assert.Equal(1, hero.m_failtext.alpha);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ArmiesAreBoughtWithBreadWhenTheirGaugeIsFullAndFight()
	{
		Battle(5, new[] { 1, 4, 5, 7, 0 }, head: new[] { 1, 0, 0, 4 });
		// Slot values are army kind plus one and 0 means empty; slot 2's 5 is kind 4, and slot 4
		// shows no gauge.
		Assert.False(Shown("m_sliderArmys[4]"));
		var healed = new System.Collections.Generic.HashSet<int>();
		var hit = new System.Collections.Generic.HashSet<int>();
		var hp = new System.Collections.Generic.Dictionary<GEnemy, int>();
		// Never ends a wait, only records hp changes. For armies, old minus new hp is stored, so a
		// heal of 12 appears as -12.
		bool Watch()
		{
			foreach (GEnemy e in Units("Mob").Concat(Units("Army")))
			{
				if (hp.TryGetValue(e, out int was) && e.m_chp != was && e.m_chp > 0) (e.tag == "Mob" ? hit : healed).Add(was - e.m_chp);
				hp[e] = e.m_chp;
			}
			return false;
		}
		// Each shown button needs a full gauge and enough bread, and a click takes exactly
		// GetSpendOfBread(kind) and adds an army of that kind.
		foreach (int i in new[] { 2, 0, 1, 3 })
		{
			RunUntil(() => Watch() || Shown("m_butCreateArmys[" + i + "]"), 60);
			Assert.Equal(1f, runs.m_sliderArmys[i].value);
			int bread = runs.GetcPointBread(), kind = define._selected_army[i] - 1;
			Assert.True(bread >= runs.GetSpendOfBread(kind));
			Run("click m_butCreateArmys[" + i + "]");
			Assert.Equal(bread - runs.GetSpendOfBread(kind), runs.GetcPointBread());
			Assert.Contains(Units("Army"), u => u.m_kind == kind);
		}
		Assert.Equal("A00move_1@2x", Clip(Units("Army").First(u => u.m_kind == 0)));
		// Watch is always false, so this waits for a mob hit of 16 and an army heal of 12.
		RunUntil(() => Watch() || hit.Contains(16) && healed.Contains(-12), 120);
		Assert.False(Shown("m_butCreateArmys[2]"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EachSkillFiresFromItsGaugeButton()
	{
		int[] Hp() => Units("Mob").Select(e => e.m_chp).ToArray();
		GEnemy[] Skill(int slot, float near)
		{
			// Waits for the slot's button and a living mob less than near ahead of the hero in x;
			// a mob behind the hero also passes.
			RunUntil(() => Shown("m_butSkills[" + slot + "]") && Nearest != null && Nearest.transform.position.x - hero.transform.position.x < near, 120);
			Run("click m_butSkills[" + slot + "]");
			return Units("Mob");
		}
		// After 0.45 s, each mob alive in before must have lost damage (floored at 0) if inRange
		// accepts its x offset, and must be unchanged otherwise. The two arrays are paired by
		// index, so Hp() is read right after Skill.
		void Hits(GEnemy[] mobs, int[] before, Func<float, bool> inRange, int damage)
		{
			Engine.Run(0.45f);
			for (int i = 0; i < mobs.Length; i++)
				if (before[i] > 0) Assert.Equal(inRange(mobs[i].transform.position.x - hero.transform.position.x) ? Math.Max(0, before[i] - damage) : before[i], mobs[i].m_chp);
		}
		Battle(4, skills: new[] { 1, 2 });
		GEnemy[] mobs = Skill(0, 200);
		float first = Nearest.transform.position.x - hero.transform.position.x;
		// Skill 1 hits for 25 within 100 of the first target's offset, and skill 2 hits for 40
		// from 0 to 105 ahead.
		Hits(mobs, Hp(), d => Math.Abs(d - first) < 100, 25);
		mobs = Skill(1, 100);
		Hits(mobs, Hp(), d => d > 0 && d < 105, 40);

		Battle(4, skills: new[] { 3, 5 });
		int[] hp;
		mobs = Skill(0, 200);
		hp = Hp();
		Engine.Run(0.45f);
		// Skill 3 changes exactly one mob's hp, and skill 5 hits for 120 from 0 to 175 ahead.
		Assert.Single(Enumerable.Range(0, mobs.Length), i => mobs[i].m_chp != hp[i]);
		mobs = Skill(1, 100);
		Hits(mobs, Hp(), d => d > 0 && d < 175, 120);

		Battle(4, skills: new[] { 4, 6 });
		Skill(0, 2000);
		RunUntil(() => GPlayer.m_timer_cake > 0, 2);
		Assert.Equal(0.75f, hero.transform.localScale.y, 3);
		Assert.Equal(0, runs.m_sliderSkills[0].value);
		mobs = Skill(1, 300);
		// Every living mob left of 1700 before the train must count as killed once the train is
		// gone.
		int kills = Get<int>(runs, "m_mobkillcount") + mobs.Count(e => e.m_chp > 0 && e.transform.position.x < 1700);
		RunUntil(() => FindObjects<GTrain>().Length > 0, 2);
		RunUntil(() => FindObjects<GTrain>().Length == 0, 30);
		Assert.True(Get<int>(runs, "m_mobkillcount") >= kills);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BreadFillsOverTimeAndItsLevelIsUpgradedInBattle()
	{
		Battle(0);
		Assert.Equal(0, runs.GetcPointBread());
		Engine.Run(8.25f);
		// Bread reaches 10 after 8.25 s, and the upgrade button appears at 30.
		Assert.Equal(10, runs.GetcPointBread());
		RunUntil(() => Shown("m_butUpgradeBread"), 30);
		Assert.Equal(30, runs.GetcPointBread());
		Run("click m_butUpgradeBread");
		// The upgrade spends all 30 bread and switches to gauge 1, where 4 bread after 2.2 s reads
		// 4/75, about 0.053.
		Assert.Equal((0, "2"), (runs.GetcPointBread(), runs.m_labelBreadLv.text));
		Assert.False(Shown("m_butUpgradeBread"));
		Assert.True(Shown("m_gageSlider[1]") && !Shown("m_gageSlider[0]"));
		Engine.Run(2.2f);
		Assert.Equal(4, runs.GetcPointBread());
		Assert.Equal(4 / 75f, runs.m_gageSlider[1].value, 3);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ArcherPostsAndCannonsComeFromTheHqLevelsAndFire()
	{
		Battle(20, hard: 1, head: new[] { 1, 8, 5, 1 });
		GDefence[] posts = FindObjects<GDefence>();
		// Four posts show the archer idle clip and two the cannon idle clip.
		Assert.Equal(new[] { "Ambushidle@2x", "Ambushidle@2x", "Ambushidle@2x", "Ambushidle@2x", "Cannonidle@2x", "Cannonidle@2x" }, posts.Select(Clip));
		var hit = new System.Collections.Generic.HashSet<int>();
		var hp = new System.Collections.Generic.Dictionary<GEnemy, int>();
		RunUntil(() =>
		{
			foreach (GEnemy e in Units("Mob"))
			{
				if (hp.TryGetValue(e, out int was) && e.m_chp < was && e.m_chp > 0) hit.Add(was - e.m_chp);
				hp[e] = e.m_chp;
			}
			// Waits until hit sizes 32 and 228 have both been seen.
			return hit.Contains(32) && hit.Contains(228);
		}, 60);
		Assert.InRange(Engine.AllObjects.Count(g => g.name.StartsWith("arrow00")), 1, 4);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBaseLosesHpToEnemiesAtItAndFalls()
	{
		Battle(0, hard: 1, aliceLv: 5);
		Walk(10, 1);
		Assert.Equal(60, hero.transform.position.x);
		RunUntil(() => runs.m_headquarter[1].activeSelf, 120);
		Assert.True(hero.m_chp > 0);
		// The base sprite goes from index 0 to 1 while the hero lives, and to 2 once m_housechp is
		// 0.
		Assert.False(runs.m_headquarter[0].activeSelf);
		RunUntil(() => runs.m_headquarter[2].activeSelf, 120);
		Assert.Equal(0, Get<int>(runs, "m_housechp"));
		RunUntil(() => runs.m_objFailed.activeSelf, 5);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(14, 0, 6)]
	[InlineData(18, 0, 7)]
	[InlineData(30, 0, 9)]
	[InlineData(14, 1, -1)]
	public void HeroesArriveOnTheirStagesAfterTheRushBeginsInNormalMode(int stage, int hard, int kind)
	{
		// After m_offwith is set, the hero of kind is absent at 11.9 s and present at 12.1 s with
		// no bread spent. Kind -1 expects no hero and no banner, as on hard stage 14.
		Battle(stage, hard: hard, head: new[] { 1, 8, 5, 1 }, aliceLv: 14);
		RunUntil(() => GameRuns.m_offwith != null, 200);
		int bread = runs.GetcPointBread();
		Engine.Run(11.9f);
		Assert.DoesNotContain(Units("Army"), u => u.m_kind == kind);
		Engine.Run(0.2f);
		Assert.Equal(kind >= 0, Shown("m_heroarrive"));
		Assert.Equal(kind >= 0, Units("Army").Any(u => u.m_kind == kind));
		Assert.True(runs.GetcPointBread() >= bread);
		Engine.Run(3);
		Assert.False(Shown("m_heroarrive"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PauseTogglesSoundAndMusicResumesAndGoesBackToTheTitle()
	{
		Battle(0);
		Run("click m_btnPause");
		// With timeScale 0, two seconds of engine time leave the first mob in place.
		Assert.True(Shown("m_btnPauseResume") && Time.timeScale == 0);
		float x = Units("Mob")[0].transform.position.x;
		Engine.Run(2);
		Assert.Equal(x, Units("Mob")[0].transform.position.x);
		Run("click m_btnPauseSound");
		Run("click m_btnPauseMusic");
		Assert.Equal((false, false, 0, 0), (define._enablesound, runs.m_bgm.isPlaying, PlayerPrefs.GetInt("enablesound"), PlayerPrefs.GetInt("enablemusic")));
		Assert.False(Shown("m_sound_on") || Shown("m_music_on"));
		Run("click m_btnPauseMusic");
		Assert.True(runs.m_bgm.isPlaying && Shown("m_music_on"));
		Run("click m_btnPauseResume");
		Assert.False(Shown("m_btnPauseResume"));
		Engine.Run(1);
		Assert.True(Units("Mob")[0].transform.position.x < x);
		// The away command pauses as the button does, and going to the title restores timeScale to
		// 1.
		Run("away");
		Assert.True(Shown("m_btnPauseResume") && Time.timeScale == 0);
		Run("back");
		Run("click m_btnPauseGoTitle");
		RunUntil(() => Engine.SceneName == "GameTitle", 5);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ClearingStage10UnlocksItsAchievementSubmitsTheScoreAndShowsAnAdEveryOtherStageInTenMinutes()
	{
		// With GAME_SERVER set, the stub reports the internet as reachable.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:9");
		Battle(9, head: new[] { 1, 8, 5, 1 }, aliceLv: 14);
		float shown = define._lastTimeAdMobShow;
		Win();
		// The first win leaves the ad time unchanged and counts 1; the second moves it on by more
		// than 60 and resets the count.
		Assert.Equal((shown, 1), (define._lastTimeAdMobShow, GameRuns._admobShowCount));
		Assert.Contains("achievement ACHIEVEMENT_ID_STAGE_10 unlocked", PlayGameServices.Records);
		Run("click m_btnSuccessNext");
		Assert.Contains("score " + define._totalcoin + " on LEADERBOARD_ID_TOTAL_COIN", PlayGameServices.Records);
		RunUntil(() => Engine.SceneName == "GameRoom", 5);
		Application.LoadLevel("GameRuns");
		Started();
		Win();
		Assert.True(define._lastTimeAdMobShow > shown + 60);
		Assert.Equal(0, GameRuns._admobShowCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HealthBarShowsFullPartAndEmpty()
	{
		Battle(0);
		GEnemy mob = Units("Mob")[0];
		Engine.Step();
		GameObject bar = Get<GameObject>(mob, "m_healthBar");
		SpriteAnimation anim = bar.GetComponent<SpriteAnimation>();
		mob.SendMessage("set_damage", 5);
		Engine.Run(0.05f);
		Assert.True(bar.activeSelf);
		Assert.Equal("progress", anim.playingClipName);
		// 5 damage gives normalized time 0.25 on the progress clip, healing 5 shows full, and 50
		// damage shows empty and hides the bar.
		Assert.Equal(0.25f, anim["progress"].normalizedTime, 3);
		mob.SendMessage("add_hp", 5);
		Engine.Run(0.05f);
		Assert.Equal("full", anim.playingClipName);
		mob.SendMessage("set_damage", 50);
		Engine.Run(0.05f);
		Assert.Equal(("empty", false), (anim.playingClipName, bar.activeSelf));
	}

	[Fact]
	public void LichTakesAThirdDrummerGuardsSoldiersAndStaggeredUnitsIgnoreHits()
	{
		Battle(0);
		GEnemy lich = Spawn(12, 1500), soldier = Spawn(0, 60, true);
		Engine.Step();
		int lichHp = lich.m_chp;
		lich.SendMessage("set_damage", 10);
		Engine.Step();
		lich.SendMessage("set_damage", 2);
		Engine.Step();
		// 12 damage in two hits costs the lich only 4 hp.
		Assert.Equal(lichHp - 4, lich.m_chp);
		soldier.SendMessage("set_damage", 9);
		Engine.Step();
		Spawn(4, 50, true);
		Engine.Step();
		soldier.SendMessage("set_damage", 9);
		Engine.Step();
		// Two 9-damage hits cost 15 in all, and the second comes after a kind 4 army stands beside
		// the soldier.
		Assert.Equal(soldier.m_mhp - 15, soldier.m_chp);
		GEnemy mob = Units("Mob")[0];
		// With EF_BLOW set, a second hit two steps after the first is ignored, but after 0.4 s
		// more a hit lands again.
		mob.addFlag(GObject.EF_BLOW);
		mob.SendMessage("set_damage", 1);
		Engine.Step();
		Engine.Step();
		mob.SendMessage("set_damage", 1);
		Engine.Step();
		Assert.Equal(mob.m_mhp - 1, mob.m_chp);
		Engine.Run(0.4f);
		mob.SendMessage("set_damage", 1);
		Engine.Step();
		Assert.Equal(mob.m_mhp - 2, mob.m_chp);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BossComesAtSeventyPercentRushWaitsForTheWaveAndTheStageClearsThreeSecondsAfterTheLastMob()
	{
		Battle(4, head: new[] { 1, 8, 5, 1 }, aliceLv: 14);
		_Regen regen = Get<_Regen>(runs, "m_regen");
		// Boss kind 6 is absent while 6 regen entries remain and present once 5 do.
		Assert.Equal((9, 6, 15), (regen.totalcount, regen.boss, Get<int>(runs, "m_mobtotalcount")));
		RunUntil(() => regen.arrays.Count == 6, 20);
		Assert.DoesNotContain(Units("Mob"), u => u.m_kind == 6);
		RunUntil(() => regen.arrays.Count == 5, 20);
		Assert.Contains(Units("Mob"), u => u.m_kind == 6);
		RunUntil(() => Get<int>(runs, "m_mobkillcount") > 0, 60);
		Assert.Equal("6%", runs.m_txtEnemyPer.text);
		RunUntil(() => GameRuns.m_offwith != null, 120);
		Assert.True(Units("Mob").Length < 2);
		RunUntil(() => Get<_Regen>(runs, "m_regen").arrays.Count == 0 && Units("Mob").Length == 0, 120);
		// With no mobs and no entries left, the state stays BRun at 2.9 s and is BGameClear by 3.1
		// s.
		Engine.Run(2.9f);
		Assert.Equal(GameRuns.GameState.BRun, GameRuns.m_state);
		Engine.Run(0.2f);
		Assert.Equal(GameRuns.GameState.BGameClear, GameRuns.m_state);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HardModePaysHardKillAndAwardCoins()
	{
		Battle(0, hard: 1, head: new[] { 1, 8, 5, 1 }, aliceLv: 14);
		RunUntil(() => Shown("m_btnSuccessNext"), 300);
		int taken = Get<int>(runs, "m_takeGold"), kills = Get<int>(runs, "m_mobkillcount");
		Assert.Equal(0, taken % 142);
		// The first label is 124 per kill, the second the picked-up gold, and the third their sum.
		Assert.Equal(new[] { "" + 124 * kills, "" + taken, "" + (124 * kills + taken) }, runs.m_labelSuccess.Select(l => l.text));
	}
}
