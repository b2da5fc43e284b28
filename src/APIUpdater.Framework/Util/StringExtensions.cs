namespace APIUpdater.Framework.Util
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes one pair of matching double or single quotes around the whole string.
        /// </summary>
        public static string Unquote(this string value)
        {
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                return value.Substring(1, value.Length - 2);
            return value;
        }
    }
}
