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
	public static class Stage
	{
		static readonly Assembly Game = typeof(define).Assembly;

		// Array lengths of wired fields ("Class.field"); other arrays get one element, sound lists 64.
		static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>
		{
			{ "GameTitle.m_panel", 3 }, { "GameTitle.m_mist", 2 }, { "GamePrologue.m_sprite", 4 }, { "GameEnding.m_ending", 6 },
		};

		// Components that a wired field's object must carry beyond the field's own type.
		static readonly Dictionary<string, Type[]> Carries = new Dictionary<string, Type[]>
		{
			{ "UIPanelAlice.m_content", new[] { typeof(UIPanelAliceContent) } },
			{ "UIPanelArmy.m_content", new[] { typeof(UIPanelArmyContent) } },
			{ "UIPanelHead.m_content", new[] { typeof(UIPanelHeadContent) } },
			{ "GameRoom.m_googleIABListener", new[] { typeof(GoogleIABEventListener) } },
		};

		// Wired objects ("Class.field" or one element, "Class.field[i]") that start inactive: the code only ever shows them.
		static readonly HashSet<string> Inactive = new HashSet<string>
		{
			"GameRuns.m_objSuccess", "GameRuns.m_objFailed", "GPlayer.m_successtext", "GPlayer.m_failtext",
			"GamePrologue.m_sprite[1]", "GamePrologue.m_sprite[2]", "GamePrologue.m_sprite[3]", "GamePrologue.m_blackscreen",
			"GameEnding.m_ending[1]", "GameEnding.m_ending[2]", "GameEnding.m_ending[3]", "GameEnding.m_ending[4]", "GameEnding.m_ending[5]",
			"GameEnding.m_endtext", "GameEnding.m_txtHardmode",
		};

		// Fields that the class fills itself, which the player leaves alone.
		static readonly HashSet<string> Skip = new HashSet<string>
		{
			"GObject.m_runs", "GObject.m_anim", "GObject.m_spriterender", "GProgressBar.progressBarAnimation",
		};

		public static void Install()
		{
			Engine.SceneBuilder = BuildScene;
			Engine.PrefabBuilder = BuildPrefab;
			Clips.Install();
		}

		// Starts the game as the player does: an engine reset, then scene 0 and its first frame.
		public static void Boot()
		{
			Engine.Reset();
			Install();
			Application.LoadLevel(0);
			Engine.Step();
		}

		static void BuildScene(string name)
		{
			GameObject root = new GameObject(name) { tag = "GameState" };
			root.AddComponent<AudioSource>();
			root.AddComponent(Game.GetType(name));
			if (name == "GameLogo")
			{
				new GameObject("UnityAdsManager").AddComponent<UnityAdsManager>();
				GameObject admob = new GameObject("m_objAdmob");
				admob.transform.parent = root.transform;
				admob.AddComponent<AdMobManager>();
				admob.SetActive(false);
				root.GetComponent<GameLogo>().m_objAdmob = admob;
			}
			if (name == "GameRuns")
			{
				GameObject player = new GameObject("Player");
				player.AddComponent<SpriteAnimation>();
				player.AddComponent<SpriteRenderer>();
				player.AddComponent<GPlayer>();
				player.transform.localScale = new Vector3(-1, 1, 1);
				Wire(player);
				foreach (string camera in new[] { "Camera2DLayer01", "Camera2DLayer02" }) new GameObject(camera).AddComponent<Camera>();
			}
			Wire(root);
		}

		static GameObject BuildPrefab(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			GameObject go = new GameObject(name);
			if (path.StartsWith("panel/"))
			{
				Type type = Game.GetType("UI" + name);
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
				for (Type t = c.GetType(); t.Assembly == Game; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						string key = t.Name + "." + f.Name;
						Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
						if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || Skip.Contains(key) || f.GetValue(c) != null) continue;
						if (element == typeof(AudioClip))
						{
							f.SetValue(c, f.FieldType.IsArray ? Enumerable.Range(0, 64).Select(i => new AudioClip { name = f.Name + "[" + i + "]" }).ToArray() : new AudioClip { name = f.Name });
							continue;
						}
						if (element != typeof(GameObject) && !typeof(Component).IsAssignableFrom(element)) continue;
						if (!f.FieldType.IsArray) { f.SetValue(c, Child(go, f.Name, element, key, key)); continue; }
						Array array = Array.CreateInstance(element, Lengths.TryGetValue(key, out int n) ? n : 1);
						for (int i = 0; i < array.Length; i++) array.SetValue(Child(go, f.Name + "[" + i + "]", element, key, key + "[" + i + "]"), i);
						f.SetValue(c, array);
					}
			}
		}

		static Object Child(GameObject parent, string name, Type type, string key, string item)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			if (type == typeof(GameObject)) { go.AddComponent<BoxCollider>(); go.AddComponent<UISprite>(); }
			else go.AddComponent(type == typeof(Collider) ? typeof(BoxCollider) : type);
			if (Carries.TryGetValue(key, out Type[] extra)) foreach (Type t in extra) go.AddComponent(t);
			Wire(go);
			if (Inactive.Contains(key) || Inactive.Contains(item)) go.SetActive(false);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
	}
}
