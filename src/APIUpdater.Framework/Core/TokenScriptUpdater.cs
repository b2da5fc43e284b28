/*
 * Base for updaters of languages that have no parser here. One regex walks the text, copies
 * comments and strings unchanged, and replaces each identifier with the replacement of the first
 * rule whose last name part equals it. Subclasses supply only the comment and string pattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Core
{
    /// <summary>
    /// Updates a language by its tokens: no parser for it is at hand.
    /// </summary>
    public abstract class TokenScriptUpdater : IScriptUpdater
    {
        readonly ConfigurationProvider configuration;
        readonly Regex tokens;

        protected TokenScriptUpdater(ConfigurationProvider configuration, string commentsAndStringsPattern)
        {
            this.configuration = configuration;
            // At a comment or string start the skip group consumes the whole span, so names inside
            // it never reach the name group.
            tokens = new Regex(string.Format(@"(?<skip>{0})|(?<name>[A-Za-z_]\w*)", commentsAndStringsPattern));
        }

        public IEnumerable<SourceFile> Update(SourceFile[] sources, UpdaterParameters parameters)
        {
            var updated = new List<SourceFile>();
            foreach (var source in sources)
            {
                var text = tokens.Replace(source.Text, Replace);
                // A file whose text comes back identical is left out of the result.
                if (text != source.Text)
                    updated.Add(new SourceFile(source.FileName, text));
            }
            return updated;
        }

        string Replace(Match token)
        {
            var name = token.Groups["name"].Value;
            // Only the part after the last dot is compared, so body matches Engine.Component.body
            // whatever its receiver or scope. For a skip match the name is empty.
            var entry = configuration.All.FirstOrDefault(e => e.FullName.Substring(e.FullName.LastIndexOf('.') + 1) == name);
            return entry == null ? token.Value : entry.Replacement;
        }
    }
}
