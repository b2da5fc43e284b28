namespace APIUpdater.Framework.Configuration
{
    public class ConfigurationEntry
    {
        public ConfigurationEntry(string fullName, string replacement)
        {
            FullName = fullName;
            Replacement = replacement;
        }

        /// <summary>
        /// The obsolete API: Namespace.Type for a type, Namespace.Type.Member for a member.
        /// </summary>
        public string FullName { get; private set; }

        public string Replacement { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} -> {1}", FullName, Replacement);
        }
    }
}
