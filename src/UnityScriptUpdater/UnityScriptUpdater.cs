/*
 * Token updater for UnityScript. It skips // and block comments and single- or double-quoted
 * strings with backslash escapes.
 */
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;

namespace UnityScriptUpdater
{
    public class UnityScriptUpdater : TokenScriptUpdater
    {
        const string CommentsAndStrings = @"//.*|/\*[\s\S]*?\*/|""(?:\\.|[^""\\])*""|'(?:\\.|[^'\\])*'";

        public UnityScriptUpdater(ConfigurationProvider configuration)
            : base(configuration, CommentsAndStrings)
        {
        }
    }
}
