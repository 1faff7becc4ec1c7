// The engine player's part: builds the game's scenes and prefabs in code from small tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EasyMotion2D;
using UnityEngine;
using Object = UnityEngine.Object;
using SpriteRenderer = EasyMotion2D.SpriteRenderer;

namespace Play
{
	/// <summary>
	/// Builds every scene and prefab in code. BuildScene makes a root object named and tagged for
	/// the scene, carrying the scene's class. BuildPrefab makes a panel or a Clips prefab. Both end
	/// in Wire, which fills each empty public or serialized reference field of the game's
	/// components with a new child object, recursing through Child. Wire reads the tables above for
	/// array lengths, extra components, tags, input targets, which objects start inactive, and
	/// which children move under a sibling.
	/// </summary>
	public static class Stage
	{
		/// <summary>
		/// This assembly is what tells the game's classes apart from the engine's and the
		/// libraries'; scene classes are also looked up in it by name.
		/// </summary>
		static readonly Assembly Game = typeof(define).Assembly;

		// Array lengths of wired fields ("Class.field"); other arrays get one element, sound lists 64.
		static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
		{
			{ "GameTitle.m_panel", 3 }, { "GameTitle.m_mist", 2 }, { "GamePrologue.m_sprite", 4 }, { "GameEnding.m_ending", 6 },
			{ "UIPanelAliceContent.m_obType", 3 }, { "UIPanelAliceContent.m_strPointType0", 3 }, { "UIPanelArmyContent.m_strPoint", 2 },
			{ "UIPanelArmyContent.m_sprPoint", 2 }, { "UIPanelUpgrade.m_strLv", 2 }, { "UIPanelUpgrade.m_strPoint1", 2 },
			{ "UIPanelUpgrade.m_strPoint2", 2 }, { "UIPanelUpgrade.m_strPoint3", 2 }, { "UIPanelUpgrade.m_icon", 3 },
			{ "UIPanelUpgrade.m_confirmMark", 3 }, { "UIPanelBattleReady.m_btnWillselect_army", 10 }, { "UIPanelBattleReady.m_btnDidselect_army", 5 },
			{ "UIPanelBattleReady.m_willselect_army_disable", 10 }, { "UIPanelBattleReady.m_btnWillselect_skill", 6 },
			{ "UIPanelBattleReady.m_btnDidselect_skill", 2 }, { "UIPanelBattleReady.m_willselect_skill_disable", 6 },
			{ "UIPanelCash.m_btnCash", 5 }, { "UIPanelCash.m_sprBack", 5 },
			{ "UIPanelAdsReward.m_strRewardNum", 2 },
			{ "UIPanelTutorial.m_anchor", 8 }, { "UIPanelTutorial.m_comments", 8 },
			{ "GameRuns.m_butCreateArmys", 5 }, { "GameRuns.m_sliderArmys", 5 }, { "GameRuns.m_butSkills", 2 }, { "GameRuns.m_sliderSkills", 2 },
			{ "GameRuns.m_gageBack", 4 }, { "GameRuns.m_gageSlider", 4 }, { "GameRuns.m_panels", 2 }, { "GameRuns.m_headquarter", 3 }, { "GameRuns.m_labelSuccess", 3 },
		};

		// Components that a wired field's object must carry beyond the field's own type.
		static readonly Dictionary<string, Type[]> Carries = new Dictionary<string, Type[]>
		{
			{ "UIPanelAlice.m_content", new[] { typeof(UIPanelAliceContent) } },
			{ "UIPanelArmy.m_content", new[] { typeof(UIPanelArmyContent) } },
			{ "UIPanelHead.m_content", new[] { typeof(UIPanelHeadContent) } },
			{ "GameRoom.m_googleIABListener", new[] { typeof(GoogleIABEventListener) } },
			{ "GameRuns.m_cameras", new[] { typeof(UICamera) } },
		};

		// Wired objects ("Class.field" or one element, "Class.field[i]") that start inactive: the code only ever shows them.
		static readonly HashSet<string> Inactive = new HashSet<string>
		{
			"GameRuns.m_objSuccess", "GameRuns.m_objFailed", "GPlayer.m_successtext", "GPlayer.m_failtext",
			"GamePrologue.m_sprite[1]", "GamePrologue.m_sprite[2]", "GamePrologue.m_sprite[3]", "GamePrologue.m_blackscreen",
			"GameEnding.m_ending[1]", "GameEnding.m_ending[2]", "GameEnding.m_ending[3]", "GameEnding.m_ending[4]", "GameEnding.m_ending[5]",
			"GameEnding.m_endtext", "GameEnding.m_txtHardmode",
			"GameRoom.m_loading",
			"GameTitle.m_Loading", "UIPanelMoreGame.m_contents", "UIPanelQueryInvetory.m_objLoading",
			"UIPanelTutorial.m_anchor",
			"GameRuns.m_panels[1]", "GameRuns.m_headquarter[1]", "GameRuns.m_headquarter[2]", "GameRuns.m_heroarrive", "GPlayer.m_bloodscreen",
		};

		// Wired objects that sit under another wired object of the same class ("Class.field" or "Class.field[i]" -> that object's name), as in a panel.
		static readonly Dictionary<string, string> Under = new Dictionary<string, string>
		{
			{ "UIPanelAliceContent.m_strPointType0", "m_obType[0]" }, { "UIPanelAliceContent.m_strPointType1", "m_obType[1]" },
			{ "UIPanelAliceContent.m_strPointTyp2", "m_obType[2]" }, { "UIPanelAliceContent.m_strCost", "m_obCost" }, { "UIPanelArmyContent.m_strCost", "m_obCost" },
			{ "UIPanelTutorial.m_comments[0]", "m_anchor[0]" }, { "UIPanelTutorial.m_comments[1]", "m_anchor[1]" }, { "UIPanelTutorial.m_comments[2]", "m_anchor[2]" },
			{ "UIPanelTutorial.m_comments[3]", "m_anchor[3]" }, { "UIPanelTutorial.m_comments[4]", "m_anchor[4]" }, { "UIPanelTutorial.m_comments[5]", "m_anchor[5]" },
			{ "UIPanelTutorial.m_comments[6]", "m_anchor[6]" }, { "UIPanelTutorial.m_comments[7]", "m_anchor[7]" },
			{ "GameRuns.m_btnPauseSound", "m_panels[1]" }, { "GameRuns.m_btnPauseMusic", "m_panels[1]" }, { "GameRuns.m_btnPauseResume", "m_panels[1]" },
			{ "GameRuns.m_btnPauseGoTitle", "m_panels[1]" }, { "GameRuns.m_btnPauseClear1", "m_panels[1]" }, { "GameRuns.m_btnPauseClear5", "m_panels[1]" },
			{ "GameRuns.m_sound_on", "m_panels[1]" }, { "GameRuns.m_music_on", "m_panels[1]" }, { "GameRuns.m_labelFailedCollected", "m_objFailed" },
			{ "GameRuns.m_btnFailNext", "m_objFailed" }, { "GameRuns.m_labelSuccess", "m_objSuccess" }, { "GameRuns.m_btnSuccessNext", "m_objSuccess" },
			{ "GameRuns.m_butUpgradeBread", "m_upgradebread" },
			{ "GameTitle.m_BtnPlay", "m_panel[0]" }, { "GameTitle.m_BtnOption", "m_panel[0]" }, { "GameTitle.m_BtnMoreGame", "m_panel[0]" },
			{ "GameTitle.m_BtnCloudLoad", "m_panel[0]" }, { "GameTitle.m_hardmode", "m_panel[0]" }, { "GameTitle.m_BtnSound", "m_panel[1]" },
			{ "GameTitle.m_BtnMusic", "m_panel[1]" }, { "GameTitle.m_BtnBackToMain", "m_panel[1]" }, { "GameTitle.m_BtnReset", "m_panel[1]" },
			{ "GameTitle.m_sound_on", "m_panel[1]" }, { "GameTitle.m_music_on", "m_panel[1]" }, { "GameTitle.m_BtnResetYes", "m_panel[2]" },
			{ "GameTitle.m_BtnResetNo", "m_panel[2]" }, { "GameTitle.m_pressanykey", "m_BtnPressAnyKey" },
		};

		// Tags of wired objects ("Class.field"): UI that a touch on does not walk Alice.
		static readonly Dictionary<string, string> Tags = new Dictionary<string, string> { { "GameRuns.m_btnPause", "touchException" } };

		// Input fields ("Class.field") and the method that their submit sends to the class's object.
		static readonly Dictionary<string, string> Submits = new Dictionary<string, string> { { "UIPanelCheat.m_input", "getMessage" } };

		// Fields that the class fills itself, which the player leaves alone.
		static readonly HashSet<string> Skip = new HashSet<string>
		{
			"GObject.m_runs", "GObject.m_anim", "GObject.m_spriterender", "GProgressBar.progressBarAnimation",
		};

		/// <summary>
		/// Hands the engine both builders and hooks the clip table; Boot calls this right after the
		/// engine reset.
		/// </summary>
		public static void Install()
		{
			Engine.SceneBuilder = BuildScene;
			Engine.PrefabBuilder = BuildPrefab;
			Clips.Install();
		}

		// Starts the game as the player does: an engine reset, then scene 0 and its first frame.
		public static void Boot()
		{
			// The reset comes first and the builders are installed after it, so the level load
			// that follows uses them.
			Engine.Reset();
			Install();
			Application.LoadLevel(0);
			// One frame runs before the first screen is printed.
			Engine.Step();
		}

		static void BuildScene(string name)
		{
			// GameRuns' cameras and Player (an Army to the enemies) come first: the scene's class and the Player find them when they wake.
			if (name == "GameRuns")
			{
				// Two cameras named for the layers are handed to GPlayer's two camera fields
				// before Wire, which then leaves those fields alone because they are already set.
				Camera[] layers = new[] { "Camera2DLayer01", "Camera2DLayer02" }.Select(c => new GameObject(c).AddComponent<Camera>()).ToArray();
				GameObject player = new GameObject("Player") { tag = "Army" };
				SpriteAnimation anim = player.AddComponent<SpriteAnimation>();
				anim.defaultClip = "Heroidle@2x";
				// clipNames lists the hero clips, so anything that asks for the player's clips
				// gets each one with its weapon bones from Clips.Resolve.
				anim.clipNames = Clips.Hero;
				player.AddComponent<SpriteRenderer>();
				GPlayer gp = player.AddComponent<GPlayer>();
				gp.m_camera01 = layers[0];
				gp.m_camera02 = layers[1];
				// The negative x scale mirrors the player sideways at half size.
				player.transform.localScale = new Vector3(-0.5f, 0.5f, 1);
				player.transform.position = new Vector3(150, 977, 0);
				Wire(player);
			}
			// The root carries the GameState tag that message boxes answer to when they have no
			// sender.
			GameObject root = new GameObject(name) { tag = "GameState" };
			root.AddComponent<AudioSource>();
			// The scene's class is the game type with the scene's exact name, such as GameRuns.
			root.AddComponent(Game.GetType(name));
			if (name == "GameLogo")
			{
				// GameLogo also gets an ad manager and an inactive admob child. The child is set
				// on m_objAdmob before Wire, so Wire keeps it.
				new GameObject("UnityAdsManager").AddComponent<UnityAdsManager>();
				GameObject admob = new GameObject("m_objAdmob");
				admob.transform.parent = root.transform;
				admob.AddComponent<AdMobManager>();
				admob.SetActive(false);
				root.GetComponent<GameLogo>().m_objAdmob = admob;
			}
			Wire(root);
		}

		static GameObject BuildPrefab(string path)
		{
			// The name is the last path segment: "panel/PanelCash" gives "PanelCash", whose class
			// is looked up as UIPanelCash.
			string name = path.Substring(path.LastIndexOf('/') + 1);
			GameObject go = new GameObject(name);
			if (path.StartsWith("panel/"))
			{
				Type type = Game.GetType("UI" + name);
				// A panel with no game class gives no prefab, as does any other name that
				// Clips.Prefab does not know.
				if (type == null) return null;
				go.AddComponent(type);
			}
			else if (!Clips.Prefab(go, path)) return null;
			Wire(go);
			return go;
		}

		// Gives every empty reference field of the game's classes on this object new child objects named after the field.
		public static void Wire(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c.GetType().Assembly != Game) continue;
				// Walks the class and its game base classes. DeclaredOnly visits each field once,
				// keyed by the class that declares it, so a field inherited from GObject is looked
				// up in the tables as "GObject.m_kind".
				for (Type t = c.GetType(); t.Assembly == Game; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						string key = t.Name + "." + f.Name;
						Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
						// Only fields that are public or [SerializeField], not listed in Skip, and
						// still null get filled. Value-type fields box to a non-null value and
						// never pass, and a field set beforehand, like the player's cameras, is
						// kept.
						if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || Skip.Contains(key) || f.GetValue(c) != null) continue;
						if (element == typeof(AudioClip))
						{
							// Sound fields get bare clips rather than objects: one named after the
							// field, or 64 named "field[0]" to "field[63]".
							f.SetValue(c, f.FieldType.IsArray ? Enumerable.Range(0, 64).Select(i => new AudioClip { name = f.Name + "[" + i + "]" }).ToArray() : new AudioClip { name = f.Name });
							continue;
						}
						// Strings and other non-object types stay null.
						if (element != typeof(GameObject) && !typeof(Component).IsAssignableFrom(element)) continue;
						if (!f.FieldType.IsArray) { f.SetValue(c, Child(go, f.Name, element, key, key)); continue; }

						// Arrays take their length from Lengths, or one by default, and element i
						// is a child named "field[i]"; "GameRuns.m_butCreateArmys" yields
						// m_butCreateArmys[0] to m_butCreateArmys[4].
						Array array = Array.CreateInstance(element, Lengths.TryGetValue(key, out int n) ? n : 1);
						for (int i = 0; i < array.Length; i++) array.SetValue(Child(go, f.Name + "[" + i + "]", element, key, key + "[" + i + "]"), i);
						f.SetValue(c, array);
					}
				// The children are copied out first because the loop below reparents them, which
				// would shift the indices that GetChild reads.
				Transform[] children = Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToArray();
				foreach (Transform child in children)
					if (Under.TryGetValue(c.GetType().Name + "." + child.name, out string parent) || Under.TryGetValue(c.GetType().Name + "." + child.name.Split('[')[0], out parent))
						child.parent = children.First(t => t.name == parent);
			}
		}

		/// <summary>
		/// Makes one child of the parent for a field or array element, gives it its components,
		/// wires its own fields recursively, and returns what the field's type can hold. key is the
		/// field's table key and item the element's key; for a single field the two are equal.
		/// </summary>
		static Object Child(GameObject parent, string name, Type type, string key, string item)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			// A plain GameObject field gets a BoxCollider and a UISprite, and the UISprite gives
			// it a "sprite" line on the screen.
			if (type == typeof(GameObject)) { go.AddComponent<BoxCollider>(); go.AddComponent<UISprite>(); }
			else go.AddComponent(type == typeof(Collider) ? typeof(BoxCollider) : type);
			if (Carries.TryGetValue(key, out Type[] extra)) foreach (Type t in extra) go.AddComponent(t);
			if (Tags.TryGetValue(key, out string tag)) go.tag = tag;
			// The submit calls the listed method on the object that holds the field; the child
			// must carry a UIInput, as it does when the field's type is UIInput.
			if (Submits.TryGetValue(key, out string method)) { UIInput input = go.GetComponent<UIInput>(); input.eventReceiver = parent; input.functionName = method; }
			// Wiring happens before any deactivation, so an inactive object still gets its whole
			// subtree built.
			Wire(go);
			// Either the whole field or just a listed element starts inactive:
			// "GamePrologue.m_sprite[0]" stays active while elements 1 to 3 are hidden.
			if (Inactive.Contains(key) || Inactive.Contains(item)) go.SetActive(false);
			// A component field gets the component, not the object, so SetValue matches the
			// field's type.
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
	}
}
