/*
 * Rewrites script source files for one language using API-update rules, driven from the command
 * line. Main first checks for two diagnostic modes: --verify-config validates the rules taken from
 * an assembly's attributes, and --dump-config prints them. Otherwise it reads six positional
 * arguments and parses the compiler response file they name. It builds a configuration provider
 * from the references that match a regex, picks the updater for the language, and runs it over the
 * response file's sources. The results are saved to the output path, renamed where the mapping
 * file lists the original path. Exit codes come from ReturnValues, except in verify mode, which
 * may return a negative count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;
using APIUpdater.Framework.Interop;
using APIUpdater.Framework.Util;
using BooUpdater;
using CSharpUpdater;
using UnityScriptUpdater;

namespace ScriptUpdater
{
    class Program
    {
        /// <summary>
        /// Positions of the positional arguments in args.
        /// </summary>
        const byte LanguageToUpdateArgumentIndex = 0;
        const byte UnityDataPathArgumentIndex = 1;
        const byte OutputPathArgumentIndex = 2;
        const byte ConfigurationSourcesFilterArgumentIndex = 3;
        const byte PathMappingsFilePathArgumentIndex = 4;
        const byte ResponseFileArgumentIndex = 5;
        /// <summary>
        /// One past the highest index, so it equals the required argument count of 6.
        /// </summary>
        const byte LastValidArgumentIndex = ResponseFileArgumentIndex + 1;

        /// <summary>
        /// Exit codes returned by Main and by the save step.
        /// </summary>
        public struct ReturnValues
        {
            public const byte Success = 0;
            public const byte AccessDenied = 2;
            public const byte InvalidCommandLineArguments = 129;
            public const byte InternalError = 130;
            public const byte ErrorSavingScript = 131;
        }

        static int Main(string[] args)
        {
            // Checked before any count check, so this mode accepts any number of trailing
            // arguments.
            if (args.Length > 0 && args[0] == "--verify-config")
                return ValidateConfigurationFromAttributes(args);

            // Needs exactly two arguments. "--dump-config a b" falls through and fails the check
            // below, since 3 < 6.
            if (args.Length == 2 && args[0] == "--dump-config")
            {
                DumpConfiguration(args[1]);
                return ReturnValues.Success;
            }

            // Arguments beyond the sixth are accepted and ignored.
            if (args.Length < LastValidArgumentIndex)
            {
                Console.Error.WriteLine(
                    "Too few arguments provided to ScriptUpdater. Expected {0} (source extension, unity editor path, output path, configuration sources regex filter, file path mapping path and response file path ) got {1} ({2})",
                    LastValidArgumentIndex, args.Length, string.Join(",", args));
                return ReturnValues.InvalidCommandLineArguments;
            }

            // Reading the response file, building the regex and choosing the updater all happen
            // outside the try below. Exceptions from these steps leave Main instead of becoming
            // InternalError.
            CompilerResponseFile responseFile;
            using (var reader = new StreamReader(args[ResponseFileArgumentIndex].Unquote()))
                responseFile = CompilerResponseFileParser.Parse(reader);
            var configProvider = ConfigurationProviderFor(responseFile,
                                                          new Regex(
                                                              args[ConfigurationSourcesFilterArgumentIndex].Unquote(),
                                                              RegexOptions.Compiled));
            var languageUpdater = ScriptUpdaterFor(args[LanguageToUpdateArgumentIndex], configProvider);
            var outputPath = args[OutputPathArgumentIndex].Unquote();

            // Only the update and save phase is wrapped. Any exception there is printed after a
            // blank line, and Main returns 130.
            try
            {
                return UpdateLanguage(languageUpdater, responseFile, args[UnityDataPathArgumentIndex].Unquote(),
                                                      args[PathMappingsFilePathArgumentIndex].Unquote(), outputPath);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("{0}{1}", Environment.NewLine, e);
                return ReturnValues.InternalError;
            }
        }

        static void DumpConfiguration(string assemblyPath)
        {
            var configFactory = new ObsoleteAttributeBasedConfigurationFactory(assemblyPath, Array.Empty<string>());
            // The previous console color is saved so it can be restored after the yellow listing.
            var savedColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            foreach (var config in configFactory.Configuration.All)
                Console.WriteLine(config);
            Console.ForegroundColor = savedColor;
        }

        static int ValidateConfigurationFromAttributes(string[] args)
        {
            // Only the first argument after the flag is used as the assembly path. It also serves
            // as the validator's sole reference.
            var configArgs = args.Skip(1);

            if (configArgs.Count() == 0)
            {
                Console.Error.WriteLine("Invalid arguments. Usage: ScriptUpdater --verify-config {path of assembly to check}");
                return ReturnValues.InvalidCommandLineArguments;
            }

            var sourcePath = configArgs.ElementAt(0);
            var configFromAttributes = new ObsoleteAttributeBasedConfigurationFactory(sourcePath, Array.Empty<string>());
            var resultValidator = new APIUpdater.Framework.Configuration.Validator.ConfigurationValidator(configFromAttributes.Configuration, new[] { sourcePath });
            if (resultValidator.IsValid())
            {
                Console.WriteLine("configuration is OK!");
                return ReturnValues.Success;
            }
            var invalidConfigs = resultValidator.InvalidEntries;
            Console.WriteLine("{0} invalid configuration found:", invalidConfigs.Count());
            var savedColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            foreach (var invalidEntry in invalidConfigs)
            {
                Console.WriteLine(invalidEntry);
            }
            Console.ForegroundColor = savedColor;
            // Returns the negated count of invalid entries, so three invalid entries give -3.
            return - invalidConfigs.Count();
        }

        static IScriptUpdater ScriptUpdaterFor(string targetLanguage, ConfigurationProvider configProvider)
        {
            // Matches the raw argument, case-sensitively, without unquoting it as the other
            // arguments are.
            switch (targetLanguage)
            {
                case "cs":
                    return new CSharpUpdater.CSharpUpdater(configProvider);
                case "js":
                    return new UnityScriptUpdater.UnityScriptUpdater(configProvider);
                case "boo":
                    return new BooUpdater.BooUpdater(configProvider);
                default:
                    throw new Exception(string.Format("Unsupported language speficied to script updater: {0}",
                                                       targetLanguage));
            }
        }

        static ConfigurationProvider ConfigurationProviderFor(CompilerResponseFile responseFile,
                                                              Regex configSourceFilter)
        {
            // All references are unquoted. The ones matching the filter become configuration
            // sources, while the full list is passed as well.
            string[] unquotedReferences =
                responseFile.References.Select(r => r.Unquote()).ToArray();
            var compatibilityConfigurationSources = unquotedReferences.Where(assemblyPath => configSourceFilter.IsMatch(assemblyPath));
            return compatibilityConfigurationSources.ComputeConfigurationProvider(DefaultConfiguration.Provider, unquotedReferences);
        }

        static int UpdateLanguage(IScriptUpdater updater, CompilerResponseFile responseFile, string unityDataPath, string pathMappingFilePath, string outputPath = "")
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            // Checked against unquoted references, so a quoted path to, say, System.dll still
            // counts as already referenced.
            var defaultReferencedUnityAssemblies = DefaultUniqueAssemblies(unityDataPath, responseFile.References.Select(r => r.Unquote()));
            // Raw references plus the added defaults, unquoted together. The sequence is lazy and
            // is only enumerated when the updater reads it.
            var allReferencedAssemblies = responseFile.References.Concat(defaultReferencedUnityAssemblies).Select(ap => ap.Unquote());
            var output =
                updater.Update(
                    responseFile.SourceFiles.Select(
                        source => SourceFile.For(source.Unquote())).
                        ToArray(), new UpdaterParameters(responseFile.Defines, allReferencedAssemblies));
            timer.Stop();

            // The total is the number of sources in the response file, not the number the updater
            // returned.
            return SaveUpdatedSourcesAndReportTiming(output, outputPath, pathMappingFilePath, timer.ElapsedMilliseconds, responseFile.SourceFiles.Count());
        }

        /// <summary>
        /// Yields a path under the Mono 2.0 lib folder for each of the four core assemblies not
        /// already referenced. Matching is by file name, ignoring case: with "C:\libs\SYSTEM.DLL"
        /// referenced, System.dll is skipped and the other three are yielded.
        /// </summary>
        static IEnumerable<string> DefaultUniqueAssemblies(string unityDataPath, IEnumerable<string> referencedAssemblies)
        {
            string[] defaultAssembliesPath = { "mscorlib.dll", "System.dll", "System.Core.dll", "System.Xml.dll" };
            foreach (var assemblyName in defaultAssembliesPath)
            {
                if (referencedAssemblies.Any(assemblyPath => Path.GetFileName(assemblyPath).Equals(assemblyName, StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                yield return Path.Combine(unityDataPath, "Mono/lib/mono/2.0/" + assemblyName);
            }
        }

        /// <summary>
        /// Times only the save. The update time is measured by the caller and passed in.
        /// </summary>
        static int SaveUpdatedSourcesAndReportTiming(IEnumerable<SourceFile> files, string outputPath, string pathMappingFilePath, long timeToUpdate, int totalFileCount)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            int returnStatus = SaveUpdatedSources(files, outputPath, pathMappingFilePath);
            timer.Stop();

            LogTimings(timeToUpdate, timer.ElapsedMilliseconds, files, totalFileCount);

            return returnStatus;
        }

        static void LogTimings(long timeToUpdate, long timeToSave, IEnumerable<SourceFile> output, int totalFileCount)
        {
            // Counts the files the updater returned, which may differ from the response file's
            // total.
            var updatedCount = output.Count();
            // The plural follows the total, so 3 gives "files" while 1 or 0 gives "file".
            string pluralLetter = totalFileCount > 1 ? "s" : "";
            Console.WriteLine("{0}ms to update / {1} to save ({2}/{3} file{4}).", timeToUpdate, timeToSave, updatedCount, totalFileCount, pluralLetter);
        }

        static int SaveUpdatedSources(IEnumerable<SourceFile> output, string outputPath, string pathMappingFilePath)
        {
            // Each line has the form "original => new". Both sides are split on "=>", trimmed and
            // unquoted, keyed by the original path. A line without "=>", a blank line or a
            // duplicate original throws here, and Main reports that as InternalError.
            var mappings = File.ReadAllLines(pathMappingFilePath).Select(line => line.Split(new string[] { "=>" }, StringSplitOptions.RemoveEmptyEntries)).ToDictionary(a => a[0].Trim().Unquote(), a => a[1].Trim().Unquote());

            foreach (SourceFile file in output)
            {
                try
                {
                    string updatedPath;

                    // A mapped file is written to its new relative path under outputPath. Unmapped
                    // files are handed outputPath itself.
                    if (mappings.TryGetValue(file.FileName, out updatedPath))
                        file.WriteTo(Path.Combine(outputPath, updatedPath));
                    else
                        file.Write(outputPath);
                }
                catch (UnauthorizedAccessException e)
                {
                    Console.Error.WriteLine("Unable to save updated script: {0}", e.Message);
                    return ReturnValues.AccessDenied;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Error saving updated script: {0}", e.Message);
                    return ReturnValues.ErrorSavingScript;
                }
            }

            return ReturnValues.Success;
        }

        static void Unlink(string filePath)
        {
            // Chooses the native unlink call by platform: Win32 on Windows NT, the POSIX call
            // elsewhere.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Win32Interop.Unlink(filePath);
            }
            else
            {
                PosixInterop.Unlink(filePath);
            }
        }
    }
}
