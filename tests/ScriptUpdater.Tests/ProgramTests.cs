/*
 * Tests the response file parser and the program's check on the number of job arguments.
 */
using System.IO;
using APIUpdater.Framework.Core;
using Xunit;

namespace ScriptUpdater.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ResponseFileGivesReferencesDefinesAndSourcesAsWritten()
        {
            // Covers both reference spellings, a newline as separator, an unknown option that is
            // dropped, and a single-quoted path with a space.
            var responseFile = CompilerResponseFileParser.Parse(new StringReader(
                "-r:\"My Libs/Engine.dll\" -reference:Other.dll\n-define:A;B -nowarn:618 'Assets/My Player.cs'"));

            // References and sources keep their quotes; removing them is left to the caller.
            Assert.Equal(new[] { "\"My Libs/Engine.dll\"", "Other.dll" }, responseFile.References);
            Assert.Equal(new[] { "A", "B" }, responseFile.Defines);
            Assert.Equal(new[] { "'Assets/My Player.cs'" }, responseFile.SourceFiles);
        }

        [Fact]
        public void TooFewArgumentsAreRejectedWithTheCountNeeded()
        {
            string printed;

            // Three arguments where six are needed give exit code 129 and a message stating the
            // expected count.
            Assert.Equal(129, Cli.Run(out printed, "cs", "Data", "Updated"));
            Assert.Contains("Expected 6 (", printed);
        }
    }
}
