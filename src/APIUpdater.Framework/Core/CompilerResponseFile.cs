/*
 * Splits a compiler response file into the references, preprocessor symbols and source files it
 * names; the updaters use these to bind names and to pick the active code. Parse reads the whole
 * text at once and keeps each list in order of appearance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace APIUpdater.Framework.Core
{
    public class CompilerResponseFile
    {
        public CompilerResponseFile(IEnumerable<string> references, IEnumerable<string> defines, IEnumerable<string> sourceFiles)
        {
            References = references;
            Defines = defines;
            SourceFiles = sourceFiles;
        }

        public IEnumerable<string> References { get; private set; }

        public IEnumerable<string> Defines { get; private set; }

        public IEnumerable<string> SourceFiles { get; private set; }
    }

    public static class CompilerResponseFileParser
    {
        /// <summary>
        /// Tokens are separated by white space; a part in double or single quotes may hold spaces.
        /// References and sources are kept as written, quotes included.
        /// </summary>
        public static CompilerResponseFile Parse(TextReader reader)
        {
            var references = new List<string>();
            var defines = new List<string>();
            var sourceFiles = new List<string>();
            // A token is a run of quoted parts and non-space characters, so -r:"My
            // Libs/Engine.dll" stays one token, quotes and all.
            foreach (Match token in Regex.Matches(reader.ReadToEnd(), @"(?:""[^""]*""|'[^']*'|\S)+"))
            {
                // The option needs a colon. Any other token starting with a dash, such as
                // -nowarn:618, is an unknown option and is skipped; every remaining token is a
                // source file.
                var option = Regex.Match(token.Value, "^-(r|reference|d|define):(.*)$", RegexOptions.Singleline);
                // r and reference start with r while d and define do not, so this one check tells
                // the kinds apart. -define:A;B gives A and B, and empty parts such as those from
                // A;;B are dropped.
                if (option.Success && option.Groups[1].Value.StartsWith("r"))
                    references.Add(option.Groups[2].Value);
                else if (option.Success)
                    defines.AddRange(option.Groups[2].Value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
                else if (!token.Value.StartsWith("-"))
                    sourceFiles.Add(token.Value);
            }
            return new CompilerResponseFile(references, defines, sourceFiles);
        }
    }
}
