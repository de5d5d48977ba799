using System;

namespace Helpers
{
    public static class MathHelper
    {
        /// <summary>
        /// The part of a clan's stash a won war takes: coef_1 * stash^coef_2 + coef_3, rounded,
        /// never below 0 nor above the stash itself.
        /// </summary>
        public static int captureStashValue(int stash, float coef1, float coef2, float coef3)
        {
            if (stash <= 0)
                return 0;
            var value = coef1 * Math.Pow(stash, coef2) + coef3;
            return (int)Math.Round(Math.Max(0, Math.Min(stash, value)));
        }
    }
}
