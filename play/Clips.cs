// The engine player's part: which components each prefab carries, and the sprite clips' timing and events.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EasyMotion2D;
using UnityEngine;
using SpriteRenderer = EasyMotion2D.SpriteRenderer;

namespace Play
{
	/// <summary>
	/// Two name-keyed lookups. Prefab gives a new prefab object its components based on the
	/// object's name. Resolve, once Install hooks it, gives a clip its length, looping and timed
	/// events. Both test patterns in order and take the first match, so moving a branch changes
	/// which names it catches.
	/// </summary>
	public static class Clips
	{
		/// <summary>
		/// From here on, every clip a SpriteAnimation first asks for by name is built by Resolve
		/// instead of the default short clip.
		/// </summary>
		public static void Install() { SpriteAnimationClip.Resolve = Resolve; }

		// Gives a prefab built from a path under prefabs/ its components; false when no such prefab exists.
		public static bool Prefab(GameObject go, string path)
		{
			string name = go.name;
			// The number must be exactly two digits: "mob07@2x" is tagged Mob and "army12@2x"
			// Army, while "mob7@2x" or "mob107@2x" fall through to the later tests.
			Match unit = Regex.Match(name, @"^(mob|army)(\d\d)@2x$");
			if (unit.Success)
			{
				go.tag = unit.Groups[1].Value == "mob" ? "Mob" : "Army";
				Animated(go, null);
				go.AddComponent<GEnemy>();
			}
			else if (name == "defencer@2x") { Animated(go, "Ambushidle@2x"); go.AddComponent<GDefence>(); }
			else if (name == "train@2x") { Animated(go, "Heroskill04@2x"); go.AddComponent<GTrain>(); }
			else if (name.StartsWith("arrow")) { go.AddComponent<SpriteRenderer>(); go.AddComponent<GArrow>(); }
			else if (name.StartsWith("dropitem_")) { Animated(go, null); go.AddComponent<GDrapItem>().m_kind = name.Contains("bread") ? 1 : 0; }
			else if (name.StartsWith("HPGage")) { Animated(go, null); go.AddComponent<GProgressBar>(); }
			else if (name == "shadow@2x") go.AddComponent<SpriteRenderer>();
			else if (path.StartsWith("prefabs/zequipment/")) go.AddComponent<SpriteRenderer>().attachSprites = new[] { name };
			else if (Regex.IsMatch(name, @"(?i:ef)@2x$|^blood\d\d@2x$|^offwith@2x$|^healing")) { Animated(go, name); go.AddComponent<OnceAnimation>(); }
			else return false;
			return true;
		}

		/// <summary>
		/// A null clip leaves defaultClip empty, so the animation plays nothing when enabled until
		/// game code calls Play with a name.
		/// </summary>
		static void Animated(GameObject go, string clip)
		{
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<SpriteAnimation>().defaultClip = clip;
		}

		/// <summary>
		/// Event times use the same seconds as the clip's length. When playback passes an event's
		/// time, the animation sends the event's method name with the event itself as the argument.
		/// </summary>
		static SpriteAnimationClip Clip(string name, float length, bool loop, params (float time, string method, int value)[] events)
		{
			SpriteAnimationClip clip = new SpriteAnimationClip { name = name, length = length, loop = loop };
			foreach (var e in events) clip.events.Add(new SpriteAnimationEvent { time = e.time, functionName = e.method, intParameter = e.value });
			return clip;
		}

		// Alice's clips, each with the weapon bones whose sprites define.change_equipment swaps for the bought weapons.
		public static readonly string[] Hero = { "Heroidle@2x", "Heromove@2x", "Heroattack00@2x", "Heroattack01@2x", "Herodie@2x",
			"Heroskill00@2x", "Heroskill01@2x", "Heroskill02@2x", "Heroskill03@2x", "Heroskill_0@2x" };

		/// <summary>
		/// Every name gets Timed's timing. The names in Hero also get two bones, weaponL and
		/// weaponR, each with a normal and then a die sprite keyframe.
		/// </summary>
		static SpriteAnimationClip Resolve(string name)
		{
			SpriteAnimationClip clip = Timed(name);
			if (System.Array.IndexOf(Hero, name) >= 0)
				clip.subComponents = new[] { Bone("weaponL", "blade_normal_00", "blade_die_00"), Bone("weaponR", "gun_normal_00", "gun_die_00") };
			return clip;
		}

		static SpriteAnimationComponent Bone(string name, params string[] sprites)
		{
			return new SpriteAnimationComponent { name = name, keyFrames = System.Array.ConvertAll(sprites, s => new SpriteAnimationKeyFrame { sprite = new Sprite { name = s } }) };
		}

		/// <summary>
		/// Tests run in order. "Heroidle@2x" hits the first test as a 1 second loop, so the idle@2x
		/// test further down only sees names starting with Gold or Bread, which the first test
		/// excludes. "Breadidle@2x" therefore becomes a 0.5 second one-shot that fires EndIdle.
		/// </summary>
		static SpriteAnimationClip Timed(string name)
		{
			Match m;
			if (Regex.IsMatch(name, "(idle|move|victory)(_1)?(@2x)?$") && !name.StartsWith("Gold") && !name.StartsWith("Bread") || name == "progress" || name == "Heroskill04@2x")
				return Clip(name, 1f, true);
			// The two digits become the event's value: "Heroattack01@2x" sends StartAttack with 1
			// at 0.3 s and EndAttack at 0.6 s, the clip's end.
			if ((m = Regex.Match(name, @"^Heroattack(\d\d)@2x$")).Success)
				return Clip(name, 0.6f, false, (0.3f, "StartAttack", int.Parse(m.Groups[1].Value)), (0.6f, "EndAttack", 0));
			// Only skills 00 to 03 land here; "Heroskill04@2x" was already taken by the first test
			// as a loop.
			if ((m = Regex.Match(name, @"^Heroskill(0[0-3])@2x$")).Success)
				return Clip(name, 0.8f, false, (0.4f, "StartSkill", int.Parse(m.Groups[1].Value)), (0.8f, "EndSkill", 0));
			if (name == "Heroskill_0@2x") return Clip(name, 0.8f, false, (0.4f, "StartSkill", 5), (0.8f, "EndSkill", 0));
			// Any other name ending in attack, attack_1 or attack@2x, and also Cannon@2x, passes 0
			// as the attack value.
			if (Regex.IsMatch(name, "attack(_1)?(@2x)?$") || name == "Cannon@2x")
				return Clip(name, 0.8f, false, (0.4f, "StartAttack", 0), (0.8f, "EndAttack", 0));
			if (Regex.IsMatch(name, "die(_1)?(@2x)?$")) return Clip(name, 0.8f, false, (0.8f, "EndDown", 0));
			if (Regex.IsMatch(name, "damage(_1)?(@2x)?$")) return Clip(name, 0.3f, false, (0.3f, "EndDamage", 0));
			if (name.EndsWith("idle@2x")) return Clip(name, 0.5f, false, (0.5f, "EndIdle", 0));
			if (name.EndsWith("take@2x")) return Clip(name, 0.5f, false, (0.5f, "EndTake", 0));
			// Any name that no test caught becomes a 0.5 second one-shot whose only event,
			// EndAnimation, fires at its end.
			return Clip(name, 0.5f, false, (0.5f, "EndAnimation", 0));
		}
	}
}
