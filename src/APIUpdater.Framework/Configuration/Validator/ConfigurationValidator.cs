/*
 * Checks that each rule's replacement names an API found in the given assemblies and collects the
 * rules that fail. The check runs once, in the constructor; IsValid and InvalidEntries only read
 * its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace APIUpdater.Framework.Configuration.Validator
{
    public class ConfigurationValidator
    {
        readonly List<ConfigurationEntry> invalidEntries;

        public ConfigurationValidator(ConfigurationProvider configuration, string[] assemblyPaths)
        {
            // Each assembly is read with all given paths as references; names repeated across
            // overloads or assemblies collapse in the set.
            var names = new HashSet<string>(assemblyPaths.SelectMany(
                path => ObsoleteAttributeBasedConfigurationFactory.Declarations(path, assemblyPaths)).Select(declaration => declaration.FullName));
            invalidEntries = configuration.All.Where(entry => !PointsAtExistingApi(entry, names)).ToList();
        }

        public IEnumerable<ConfigurationEntry> InvalidEntries
        {
            get { return invalidEntries; }
        }

        public bool IsValid()
        {
            return invalidEntries.Count == 0;
        }

        /// <summary>
        /// The replacement's leading name must be a type or member beside the obsolete API, or a full name.
        /// </summary>
        static bool PointsAtExistingApi(ConfigurationEntry entry, HashSet<string> names)
        {
            // Takes the first run of word characters and dots: "GetComponent<Body>()" gives
            // "GetComponent".
            var name = Regex.Match(entry.Replacement, @"[\w.]+").Value;
            // The scope is the full name without its last part: "Engine.Component.body" gives
            // "Engine.Component", so "Engine.Component.GetComponent" is looked up. With no dot,
            // LastIndexOf is -1, Max makes it 0, and the scope is empty.
            var scope = entry.FullName.Substring(0, Math.Max(0, entry.FullName.LastIndexOf('.')));
            return names.Contains(scope + "." + name) || names.Contains(name);
        }
    }
}
