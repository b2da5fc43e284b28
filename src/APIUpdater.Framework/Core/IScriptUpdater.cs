/*
 * Sets the contract each language updater meets. It receives all sources together with the build's
 * defines and references, and returns new SourceFile objects for the files whose text changed.
 */
using System.Collections.Generic;

namespace APIUpdater.Framework.Core
{
    public interface IScriptUpdater
    {
        /// <returns>the changed files only, as a list</returns>
        IEnumerable<SourceFile> Update(SourceFile[] sources, UpdaterParameters parameters);
    }

    public class UpdaterParameters
    {
        public UpdaterParameters(IEnumerable<string> defines, IEnumerable<string> references)
        {
            Defines = defines;
            References = references;
        }

        public IEnumerable<string> Defines { get; private set; }

        public IEnumerable<string> References { get; private set; }
    }
}
