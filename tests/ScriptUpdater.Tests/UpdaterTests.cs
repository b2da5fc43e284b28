using System.IO;
using System.Reflection;
using APIUpdater.Framework.Core;
using Xunit;

namespace ScriptUpdater.Tests
{
    public class UpdaterTests
    {
        const string Player = @"using Engine;

class Player : Behaviour
{
    void Jump()
    {
        // body moves
        body.AddForce(1);
#if WITH_SOUND
        var sound = new Sound();
#endif
#if WITHOUT_ENGINE
        body.AddForce(2);
#endif
    }

    void Count() { var body = 1; body++; }
}
";

        [Fact]
        public void CsJobUpdatesBoundNamesAndWritesChangedFilesAtTheirMappedPaths()
        {
            string printed;
            var args = Cli.Job("cs", "{0}/Player.cs => Scripts/Player.cs",
                               new SourceFile("Player.cs", Player), new SourceFile("Other.cs", "class Other { }"));

            Assert.Equal(0, Cli.Run(out printed, args));

            var expected = Player.Replace("        body.AddForce(1);", "        GetComponent<Body>().AddForce(1);").Replace("new Sound()", "new SoundSource()");
            Assert.Equal(expected, File.ReadAllText(Path.Combine(args[2], "Scripts/Player.cs")));
            Assert.Single(Directory.GetFiles(args[2], "*", SearchOption.AllDirectories));
            Assert.Contains("(1/2 files).", printed);
        }

        [Fact]
        public void JobErrorsEndTheRunWithTheirOwnOutcome()
        {
            string printed;
            var sound = new SourceFile("Player.cs", "class Player { Engine.Sound sound; }");

            var unknownLanguage = Assert.Throws<TargetInvocationException>(() => Cli.Run(out printed, Cli.Job("vb", "", sound)));
            Assert.Contains("Unsupported language", unknownLanguage.InnerException.Message);

            Assert.Equal(130, Cli.Run(out printed, Cli.Job("cs", "{0}/Player.cs Player.cs", sound)));

            var args = Cli.Job("cs", "{0}/Player.cs => Player.cs", sound);
            File.WriteAllText(args[2], "");
            Assert.Equal(131, Cli.Run(out printed, args));
        }

        [Theory]
        [InlineData("js", "/* body */")]
        [InlineData("boo", "# body")]
        public void TokenJobsReplaceNamesOutsideCommentsAndStrings(string language, string comment)
        {
            string printed;
            var source = comment + "\nbody.AddForce(1) // body\nsound = Sound()\nprint(\"body\", 'body')\n";
            var args = Cli.Job(language, "{0}/Player => Player", new SourceFile("Player", source));

            Assert.Equal(0, Cli.Run(out printed, args));

            Assert.Equal(comment + "\nGetComponent<Body>().AddForce(1) // body\nsound = SoundSource()\nprint(\"body\", 'body')\n",
                         File.ReadAllText(Path.Combine(args[2], "Player")));
        }
    }
}
