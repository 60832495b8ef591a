/*
 * Turns Vector2 ranges into random numbers from one static generator. The integer methods treat y
 * as exclusive, as Random.Next does.
 */
using System;
using UnityEngine;

public static class RandomExtensions {
	private static readonly System.Random random = new System.Random();

	public static float ToRandomFloat(this Vector2 range) {
		return (float)random.NextDouble() * (range.y - range.x) + range.x;
	}

	public static float ToRandomInt(this Vector2Int range) {
		return random.Next(range.x, range.y);
	}

	/// <summary>
	/// The casts truncate toward zero before the draw.
	/// </summary>
	public static int ToRandomInt(this Vector2 range) {
		return random.Next((int)range.x, (int)range.y);
	}
}
