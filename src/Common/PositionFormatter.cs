namespace Common
{
    public static class PositionFormatter
    {
        /// <summary>
        /// A place in a rating as an ordinal: 1st, 2nd, 3rd, 4th, 11th, 21st; no place (0 or less)
        /// as "-".
        /// </summary>
        public static string FormatPosition(int position)
        {
            if (position <= 0)
                return "-";
            var suffix = "th";
            if (position % 100 < 11 || position % 100 > 13)
            {
                switch (position % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }
            return position + suffix;
        }
    }
}
