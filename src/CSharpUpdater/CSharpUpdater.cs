/*
 * Updates C# sources by what names mean, not how they are spelled. It parses every file with the
 * build's defines, compiles them together against the references, and asks the semantic model what
 * each simple name binds to. Only an identifier whose symbol matches a rule is replaced, so
 * same-spelled locals and comment text stay. Only files with at least one change are returned.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using APIUpdater.Framework.Configuration;
using APIUpdater.Framework.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace CSharpUpdater
{
    public class CSharpUpdater : IScriptUpdater
    {
        readonly ConfigurationProvider configuration;

        public CSharpUpdater(ConfigurationProvider configuration)
        {
            this.configuration = configuration;
        }

        public IEnumerable<SourceFile> Update(SourceFile[] sources, UpdaterParameters parameters)
        {
            // Code under an #if whose symbol is not defined becomes disabled trivia, so its names
            // are never visited or changed.
            var options = new CSharpParseOptions(preprocessorSymbols: parameters.Defines);
            var trees = sources.Select(source => CSharpSyntaxTree.ParseText(source.Text, options, source.FileName)).ToArray();
            // The editor's default assemblies are absent where no editor is installed.
            var references = parameters.References.Where(File.Exists).Select(path => MetadataReference.CreateFromFile(path));
            // A single compilation over all trees lets a name in one file bind to a type declared
            // in another.
            var compilation = CSharpCompilation.Create("Scripts", trees, references);

            var updated = new List<SourceFile>();
            foreach (var tree in trees)
            {
                var model = compilation.GetSemanticModel(tree);
                var changes = new List<TextChange>();
                // SimpleNameSyntax covers plain and generic names; in body.AddForce, body and
                // AddForce are each checked.
                foreach (var name in tree.GetRoot().DescendantNodes().OfType<SimpleNameSyntax>())
                {
                    var entry = EntryFor(model.GetSymbolInfo(name), name.Identifier.ValueText);
                    if (entry != null)
                        changes.Add(new TextChange(name.Identifier.Span, entry.Replacement));
                }
                // WithChanges applies all spans against the original text, so an earlier
                // replacement of a different length does not shift later spans.
                if (changes.Count > 0)
                    updated.Add(new SourceFile(tree.FilePath, tree.GetText().WithChanges(changes).ToString()));
            }
            return updated;
        }

        /// <summary>
        /// A missing framework reference leaves a name with candidate symbols only: the first one serves.
        /// </summary>
        ConfigurationEntry EntryFor(SymbolInfo info, string text)
        {
            var symbol = info.Symbol ?? info.CandidateSymbols.FirstOrDefault();
            // The spelling check skips names that reach a symbol under another name, such as an
            // alias.
            if (symbol == null || symbol.Name != text)
                return null;
            // Types and top-level symbols use their display name, such as Engine.Sound. Members
            // use their containing type plus the name, such as Engine.Component.body, in the form
            // Declarations produces.
            var fullName = symbol is ITypeSymbol || symbol.ContainingType == null
                ? symbol.ToDisplayString()
                : symbol.ContainingType.ToDisplayString() + "." + symbol.Name;
            return configuration.All.FirstOrDefault(entry => entry.FullName == fullName);
        }
    }
}
