/*
 * Reads an assembly with Mono.Cecil and turns ObsoleteAttributes whose message carries the upgrade
 * marker into rename rules. Declarations lists every declared name, with or without a rule. The
 * factory keeps only the names that have a replacement, while ConfigurationValidator uses the full
 * list as the set of APIs that exist.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration
{
    public class ObsoleteAttributeBasedConfigurationFactory
    {
        public ObsoleteAttributeBasedConfigurationFactory(string assemblyPath, string[] references)
        {
            // Declarations with a null replacement are dropped, so Configuration holds upgradable
            // APIs only.
            Configuration = new ConfigurationProvider(Declarations(assemblyPath, references).Where(entry => entry.Replacement != null));
        }

        public ConfigurationProvider Configuration { get; private set; }

        /// <summary>
        /// Every type, nested ones too, and every method, property, field and event of the assembly by
        /// full name, with the replacement that an upgradable ObsoleteAttribute names, else null.
        /// </summary>
        internal static List<ConfigurationEntry> Declarations(string assemblyPath, string[] references)
        {
            var resolver = new DefaultAssemblyResolver();
            // Each reference's folder becomes a search path so Cecil can resolve types from other
            // assemblies while reading; a folder shared by several references is added once.
            foreach (var folder in references.Select(Path.GetDirectoryName).Distinct())
                resolver.AddSearchDirectory(folder);

            var declarations = new List<ConfigurationEntry>();
            // The using disposes the assembly, so every name is read into plain entries before it
            // closes.
            using (var assembly = AssemblyDefinition.ReadAssembly(assemblyPath, new ReaderParameters { AssemblyResolver = resolver }))
            {
                foreach (var type in assembly.Modules.SelectMany(module => module.GetTypes()))
                {
                    // Cecil writes a nested type as Outer/Inner; the slash becomes a dot so rules
                    // and lookups name it Outer.Inner.
                    var typeName = type.FullName.Replace('/', '.');
                    declarations.Add(new ConfigurationEntry(typeName, ReplacementFor(type)));
                    // Methods include property accessors such as get_body, and overloads repeat a
                    // name; such duplicates are all kept.
                    var members = type.Methods.Cast<IMemberDefinition>().Concat(type.Properties).Concat(type.Fields).Concat(type.Events);
                    declarations.AddRange(members.Select(member => new ConfigurationEntry(typeName + "." + member.Name, ReplacementFor(member))));
                }
            }
            return declarations;
        }

        static string ReplacementFor(ICustomAttributeProvider member)
        {
            // Only ObsoleteAttributes with a message count, and the first whose message matches
            // wins. For "(UnityUpgradable) -> GetComponent<Body>()", group 1 is "
            // GetComponent<Body>()" and Trim gives "GetComponent<Body>()". Text may precede the
            // marker: "Gone (UnityUpgradable) -> Nowhere" gives "Nowhere". A non-string argument
            // is read as empty and yields no rule.
            var rule = member.CustomAttributes
                .Where(attribute => attribute.AttributeType.FullName == "System.ObsoleteAttribute" && attribute.ConstructorArguments.Count > 0)
                .Select(attribute => Regex.Match(attribute.ConstructorArguments[0].Value as string ?? "", @"\(UnityUpgradable\) ->(.*)", RegexOptions.Singleline))
                .FirstOrDefault(match => match.Success);
            return rule == null ? null : rule.Groups[1].Value.Trim();
        }
    }
}
