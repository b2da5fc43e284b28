/*
 * Token updater for Boo. It skips # and // line comments, block comments, triple-quoted strings,
 * and single- or double-quoted strings with backslash escapes.
 */
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;

namespace BooUpdater
{
    public class BooUpdater : TokenScriptUpdater
    {
        const string CommentsAndStrings = @"#.*|//.*|/\*[\s\S]*?\*/|""""""[\s\S]*?""""""|""(?:\\.|[^""\\])*""|'(?:\\.|[^'\\])*'";

        public BooUpdater(ConfigurationProvider configuration)
            : base(configuration, CommentsAndStrings)
        {
        }
    }
}
