/*
 * Serializable settings for random puzzles: per-difficulty limits, weighted board shapes, and the
 * progression GetDifficulty uses to pick a difficulty from the puzzle index and a random roll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomPuzzleSettings
{
	public int EasierDifficultyLevel = 50;
	public float EasierDifficultyRating = 0.2f;
	public int HarderDifficultyLevel = 150;
	public float HarderDifficultyRating = 0.8f;
	public DifficultySettings[] Settings;
	public List<BoardShape> BoardShapes;

	public const int MIN_TOKENS = 3;
	public const int MAX_TOKENS = 3;
	public const int MAX_COLORS = 4;

	[Serializable]
	public class DifficultySettings
	{
		public int MinSolutions = 1;
		public int MaxSolutions = 5;
		public int DragProbability = 90;
	}

	[Serializable]
	public class BoardShape
	{
		public bool[] Shape;
		public int Weight = 1;
	}

	public PuzzleDifficulty GetDifficulty(System.Random random, int puzzleIndex)
	{
		// puzzles get generally harder as you progress
		float t = Mathf.Clamp01((float)(puzzleIndex - EasierDifficultyLevel) / (HarderDifficultyLevel - EasierDifficultyLevel));

		float hardIntervalSize = Mathf.Lerp(EasierDifficultyRating, HarderDifficultyRating, t);

		// Rolls 0.00 to 0.99. With the defaults at index 100, t is 0.5 and Hard covers 0.5. Normal
		// covers the next 0.5 × 0.5 = 0.25, so 0.50 to 0.74 is Normal and 0.75 or more is Easy.
		float p = random.Next(0, 100) * 0.01f;
		if (p < hardIntervalSize)
			return PuzzleDifficulty.Hard;

		p -= hardIntervalSize;
		float mediumIntervalSize = (1f - hardIntervalSize) * hardIntervalSize;
		if (p < mediumIntervalSize)
			return PuzzleDifficulty.Normal;

		return PuzzleDifficulty.Easy;
	}
}
