using System;

/// <summary>
/// Seeded random source with chance rolls.
/// </summary>
public class RandomWithChance
{
    private readonly Random _random;

    public RandomWithChance(int seed)
    {
        _random = new Random(seed);
    }

    public int Next(int maxValue)
    {
        return _random.Next(maxValue);
    }

    /// <summary>
    /// True with the given chance (0..1): 1 always succeeds, 0 never does.
    /// </summary>
    public bool isChanceSuccess(float chance)
    {
        return _random.NextDouble() < chance;
    }
}
