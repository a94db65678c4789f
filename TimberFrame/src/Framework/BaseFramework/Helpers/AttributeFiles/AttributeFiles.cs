using System.Collections.Generic;
using Tekla.Structures.Dialog.UIControls;

namespace TimberFrame.Framework.BaseFramework.Helpers.AttributeFiles
{
    /// <summary>
    /// The names of the attribute files (settings) with one extension in the standard property
    /// folders, sorted.
    /// </summary>
    public class TeklaAttributeFile
    {
        private readonly string _extension;

        public TeklaAttributeFile(string extension)
        {
            _extension = extension;
        }

        public List<string> GetFiles()
        {
            var files = EnvironmentFiles.GetMultiDirectoryFileList(EnvironmentFiles.GetStandardPropertyFileDirectories(), _extension);
            files.Sort();
            return files;
        }
    }

    /// <summary>
    /// The settings that the Framework's save/load controls store for one name, as
    /// &lt;setting&gt;.&lt;name&gt;.britemex.json.
    /// </summary>
    public class BritemexAttributeFile : TeklaAttributeFile
    {
        public BritemexAttributeFile(string name) : base(name + ".britemex.json")
        {
        }
    }
}
