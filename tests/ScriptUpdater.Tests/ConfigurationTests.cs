/*
 * Tests the program's configuration commands. They run against the stub engine and against this
 * test assembly, which declares one rule that points at no API.
 */
using System;
using Xunit;

namespace ScriptUpdater.Tests
{
    /// <summary>
    /// Text before the marker is allowed. The replacement Nowhere names nothing in this assembly,
    /// so verification lists this rule as invalid.
    /// </summary>
    [Obsolete("Gone (UnityUpgradable) -> Nowhere")]
    public class Outdated
    {
    }

    public class ConfigurationTests
    {
        [Fact]
        public void DumpConfigPrintsTheRulesOfTheAttributes()
        {
            string printed;

            Assert.Equal(0, Cli.Run(out printed, "--dump-config", Cli.EnginePath));
            // One line per upgradable attribute; obsolete members without the marker produce
            // nothing.
            Assert.Equal(new[] { "Engine.Component.body -> GetComponent<Body>()", "Engine.Sound -> SoundSource" },
                         printed.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void VerifyConfigReportsRulesThatPointAtNoApi()
        {
            string printed;

            Assert.Equal(0, Cli.Run(out printed, "--verify-config", Cli.EnginePath));
            Assert.Contains("configuration is OK!", printed);

            Assert.Equal(-1, Cli.Run(out printed, "--verify-config", typeof(ConfigurationTests).Assembly.Location));
            Assert.Contains("1 invalid configuration found:" + Environment.NewLine + "ScriptUpdater.Tests.Outdated -> Nowhere", printed);

            // With no assembly path the command is rejected with exit code 129.
            Assert.Equal(129, Cli.Run(out printed, "--verify-config"));
        }
    }
}
