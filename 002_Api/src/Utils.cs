using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace EvneLin
{
	public static class Utils
	{
		/// <summary>
		/// Every object of type T in the loaded scenes, inactive ones included; assets and prefabs are left out.
		/// </summary>
		public static T[] FindSceneObjectsOfTypeAll<T>() where T : Component
		{
			List<T> res = new List<T>();
			foreach (T obj in Resources.FindObjectsOfTypeAll<T>())
			{
				if (obj.gameObject.scene.IsValid())
				{
					res.Add(obj);
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// Picks an index with probability proportional to its weight.
		/// </summary>
		public static int RollChance(float[] weights)
		{
			float total = 0f;
			for (int i = 0; i < weights.Length; i++)
			{
				total += weights[i];
			}
			float roll = UnityEngine.Random.value * total;
			int last = 0;
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] <= 0f)
				{
					continue;
				}
				last = i;
				if (roll < weights[i])
				{
					return i;
				}
				roll -= weights[i];
			}
			// Random.value can be 1, which lands on the end of the last weight.
			return last;
		}

		public static int RollEqualChance(int count)
		{
			return UnityEngine.Random.Range(0, count);
		}

		/// <summary>
		/// amount distinct indexes in [0, count), in random order.
		/// </summary>
		public static int[] GetRandomIndexes(int count, int amount)
		{
			List<int> pool = new List<int>();
			for (int i = 0; i < count; i++)
			{
				pool.Add(i);
			}
			int[] res = new int[Mathf.Min(amount, count)];
			for (int i = 0; i < res.Length; i++)
			{
				int k = UnityEngine.Random.Range(0, pool.Count);
				res[i] = pool[k];
				pool.RemoveAt(k);
			}
			return res;
		}

		/// <summary>
		/// A random int in the range [min, max] given as a JSON array.
		/// </summary>
		public static int Random2_JsonIntArray(JsonData range)
		{
			return UnityEngine.Random.Range(range[0].ToInt(), range[range.Count - 1].ToInt() + 1);
		}

		/// <summary>
		/// Gold for upgrade level: basePrice, then rate times more per level.
		/// </summary>
		public static int GetUpgradeGold(int level, float basePrice, float rate)
		{
			return Mathf.RoundToInt(basePrice * Mathf.Pow(rate, level));
		}

		public static void PlayTweens(UITweener[] tweens, bool forward, bool fromStart = false, bool activate = false)
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				if (activate)
				{
					tweens[i].gameObject.SetActive(true);
				}
				if (fromStart)
				{
					tweens[i].ResetToBeginning();
				}
				if (forward)
				{
					tweens[i].PlayForward();
				}
				else
				{
					tweens[i].PlayReverse();
				}
			}
		}

		/// <summary>
		/// Puts replacement where current is (parent, sibling order, local placement), hides current,
		/// and makes current point at replacement.
		/// </summary>
		public static void ReplaceTransformRef(ref Transform current, Transform replacement)
		{
			if (current == replacement)
			{
				return;
			}
			if (current != null)
			{
				replacement.SetParent(current.parent, false);
				replacement.SetSiblingIndex(current.GetSiblingIndex());
				replacement.localPosition = current.localPosition;
				replacement.localRotation = current.localRotation;
				replacement.localScale = current.localScale;
				current.gameObject.SetActive(false);
			}
			replacement.gameObject.SetActive(true);
			current = replacement;
		}

		/// <summary>
		/// The two points at distance dist from a, on the line through a perpendicular to a-b.
		/// </summary>
		public static Vector2[] CalcPerpendicularPoints2D(Vector3 a, Vector3 b, float dist)
		{
			Vector2 dir = ((Vector2)(b - a)).normalized;
			Vector2 perp = new Vector2(-dir.y, dir.x) * dist;
			return new Vector2[] { (Vector2)a + perp, (Vector2)a - perp };
		}

		/// <summary>
		/// Adds a stat bonus. Armor and Resist are damage reductions below 1, so they stack
		/// multiplicatively (0.5 and 0.5 give 0.75); other stats add up.
		/// </summary>
		public static float AddStat(HeroStatId id, float current, float added)
		{
			if (id == HeroStatId.Armor || id == HeroStatId.Resist)
			{
				return 1f - (1f - current) * (1f - added);
			}
			return current + added;
		}

		public static Vector2 PointOnArc(float radius, float angleDeg)
		{
			float rad = angleDeg * Mathf.Deg2Rad;
			return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * radius;
		}

		/// <summary>
		/// Z angle in degrees that turns the x axis at from toward target.
		/// </summary>
		public static float Get2DRotationToward(Vector3 target, Vector3 from)
		{
			Vector3 d = target - from;
			return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
		}

		public static T GetEnumValueByIndex<T>(int index)
		{
			return (T)Enum.GetValues(typeof(T)).GetValue(index);
		}
	}
}
