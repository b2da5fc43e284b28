/*
 * Holds the rename rules and builds them. The result is the empty built-in set followed by the
 * rules read from the ObsoleteAttributes of each assembly path given, in the order given.
 */
using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{
    public class ConfigurationProvider
    {
        public ConfigurationProvider(IEnumerable<ConfigurationEntry> entries)
        {
            // ToList runs the query once, so a lazy source such as the one in
            // ComputeConfigurationProvider is read here and not again on each enumeration of All.
            All = entries.ToList();
        }

        public IEnumerable<ConfigurationEntry> All { get; private set; }
    }

    /// <summary>
    /// The built-in rules: the program ships none.
    /// </summary>
    public static class DefaultConfiguration
    {
        public static readonly ConfigurationProvider Provider = new ConfigurationProvider(new ConfigurationEntry[0]);
    }

    public static class ConfigurationSources
    {
        public static ConfigurationProvider ComputeConfigurationProvider(this IEnumerable<string> configurationSources, ConfigurationProvider defaults, string[] references)
        {
            // Each source assembly is read with the references' folders as search paths, and its
            // rules follow the defaults.
            return new ConfigurationProvider(defaults.All.Concat(configurationSources.SelectMany(
                source => new ObsoleteAttributeBasedConfigurationFactory(source, references).Configuration.All)));
        }
    }
}
