// The project's shared helpers: JSON data from Resources, the Facebook score packing, car stars, time text,
// transform and physics helpers, and the enum/texture extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Helpers
{
	// Score digits, most significant first: taskId (3), car (2), damage, armor, speed, fuel (1 each).
	static readonly int[] ScoreDigits = { 1000, 100, 10, 10, 10, 10 };
	/// <summary>
	/// Filled lazily by StringValue, one entry per distinct enum value asked for, and never
	/// cleared.
	/// </summary>
	static readonly Dictionary<Enum, string> EnumNames = new Dictionary<Enum, string>();

	public static string GetJSON(string fileName)
	{
		TextAsset asset = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(fileName));
		return asset != null ? asset.text : null;
	}

	/// <summary>
	/// Packs the values as mixed-radix digits, each clamped into its digit's range, so values needs
	/// at least six entries; for example {12, 3, 4, 5, 6, 7} gives 12034567, and the largest
	/// result, 999999999, still fits in an int.
	/// </summary>
	public static int EncodeScore(int[] values)
	{
		int score = 0;
		for (int i = 0; i < ScoreDigits.Length; i++)
			score = score * ScoreDigits[i] + Mathf.Clamp(values[i], 0, ScoreDigits[i] - 1);
		return score;
	}

	/// <summary>
	/// Undoes EncodeScore from the least significant digit up, so 12034567 gives back {12, 3, 4, 5,
	/// 6, 7}; anything above the first digit's range is dropped by the last modulo.
	/// </summary>
	public static int[] Decode(int score)
	{
		int[] values = new int[ScoreDigits.Length];
		for (int i = ScoreDigits.Length - 1; i >= 0; i--)
		{
			values[i] = score % ScoreDigits[i];
			score /= ScoreDigits[i];
		}
		return values;
	}

	public static int GetPlayerStar(int car)
	{
		int upgrades = ProgressCokies.shop.cars[car].CountUpgrades;
		int[] positions = ConfigLoader.CarUpgrade.Cars[car].StarsPosition;
		int stars = 0;
		// Counts star thresholds from the first until one is not reached, so thresholds {2, 5, 9}
		// with 6 upgrades give 2 stars.
		while (stars < positions.Length && upgrades >= positions[stars])
			stars++;
		return stars;
	}

	public static void SetOnGround(Transform target, Vector3 position)
	{
		RaycastHit hit;
		// The ray starts 100 units above the point and reaches 1000 down, hitting only the Ground
		// layer; with no hit the given height is kept.
		if (Physics.Raycast(position + Vector3.up * 100f, Vector3.down, out hit, 1000f, LayerMask.GetMask("Ground")))
			position.y = hit.point.y;
		target.position = position;
	}

	public static string TimeToString(double seconds)
	{
		// Negative input shows as zero; 3725 seconds gives "01:02:05", and 125 seconds, under an
		// hour, gives "02:05".
		TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
		if (time.TotalHours >= 1)
			return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
		return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
	}

	public static bool HasParentTag(string tag, Transform target)
	{
		for (; target != null; target = target.parent)
		{
			if (target.CompareTag(tag))
				return true;
		}
		return false;
	}

	public static bool HasLayerMask(int mask, int layers)
	{
		return (mask & layers) != 0;
	}

	// Eases target towards position for time seconds, then puts it there.
	public static IEnumerator SetPosition(Transform target, Vector3 position, float speed, float time)
	{
		// The loop also stops if the target is destroyed, and the final snap is skipped then.
		for (float t = 0; t < time && target != null; t += Time.deltaTime)
		{
			target.position = Vector3.Lerp(target.position, position, speed * Time.deltaTime);
			yield return null;
		}
		if (target != null)
			target.position = position;
	}

	public static int ValueToInt(Enum value)
	{
		return Convert.ToInt32(value);
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		// Wraps into [-180, 180) before clamping, so 350 is clamped as -10.
		angle = Mathf.Repeat(angle + 180f, 360f) - 180f;
		return Mathf.Clamp(angle, min, max);
	}

	public static bool LineLineIntersection(out Vector3 intersection, Vector3 point1, Vector3 direction1, Vector3 point2, Vector3 direction2)
	{
		Vector3 between = point2 - point1;
		Vector3 cross12 = Vector3.Cross(direction1, direction2);
		Vector3 cross32 = Vector3.Cross(between, direction2);
		intersection = Vector3.zero;
		// Fails when the lines are not coplanar or are nearly parallel; otherwise the first line's
		// parameter is taken from the cross products of the offset and the directions.
		if (Mathf.Abs(Vector3.Dot(between, cross12)) >= 0.0001f || cross12.sqrMagnitude <= 0.0001f)
			return false;
		intersection = point1 + direction1 * (Vector3.Dot(cross32, cross12) / cross12.sqrMagnitude);
		return true;
	}

	// Enum names are cached, so StringValue costs less than ToString.
	public static string StringValue(this Enum value)
	{
		string name;
		if (!EnumNames.TryGetValue(value, out name))
			EnumNames[value] = name = value.ToString();
		return name;
	}

	public static Sprite ToSprite(this Texture2D texture)
	{
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}
}
