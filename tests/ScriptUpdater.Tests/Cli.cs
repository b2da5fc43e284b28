/*
 * Test helpers that run the updater program in-process and build job folders for it. Run invokes
 * the program's entry point with console output captured. Job writes the sources, a response file
 * and a mappings file into a new temp folder and returns the six arguments of a job.
 */
using System;
using System.IO;
using System.Text;
using APIUpdater.Framework.Core;
using Xunit;

// The program writes to the process's console, which the tests capture one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScriptUpdater.Tests
{
    static class Cli
    {
        /// <summary>
        /// Location of the stub engine assembly, used as a compile reference and as the assembly
        /// whose rules are read.
        /// </summary>
        public static readonly string EnginePath = typeof(Engine.Component).Assembly.Location;

        public static int Run(out string printed, params string[] args)
        {
            var savedOut = Console.Out;
            var savedError = Console.Error;
            var writer = new StringWriter();
            // Output and error share one writer, so printed text keeps the order in which it was
            // written.
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                // An exception thrown by the entry point arrives wrapped in
                // TargetInvocationException, which is what the tests check for.
                return (int)typeof(SourceFile).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally so that a throwing run does not leave later tests writing
                // into this run's writer.
                Console.SetOut(savedOut);
                Console.SetError(savedError);
                printed = writer.ToString();
            }
        }

        /// <summary>
        /// Arguments of a job on the sources, written to a new folder ({0} in mappings) with a response file.
        /// </summary>
        public static string[] Job(string language, string mappings, params SourceFile[] sources)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The engine path is quoted in case it holds spaces. WITH_SOUND is defined so code
            // guarded by it is active.
            var responseFile = new StringBuilder(string.Format("-r:\"{0}\" -define:WITH_SOUND", EnginePath));
            foreach (var source in sources)
            {
                // Write creates the job folder with the first source.
                source.Write(folder);
                responseFile.AppendFormat(" \"{0}\"", Path.Combine(folder, source.FileName));
            }
            File.WriteAllText(Path.Combine(folder, "scripts.rsp"), responseFile.ToString());
            // The mappings text is a format string: {0} becomes the job folder, and a literal
            // brace would need doubling.
            File.WriteAllText(Path.Combine(folder, "mappings.txt"), string.Format(mappings, folder));
            // In order: language, source folder, output folder, the name Engine, the mappings
            // file, and the response file.
            return new[] { language, folder, Path.Combine(folder, "Updated"), "Engine", Path.Combine(folder, "mappings.txt"), Path.Combine(folder, "scripts.rsp") };
        }
    }
}
