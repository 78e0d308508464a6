using System.Collections.Generic;
using System.IO;
using System.Linq;
using DexiLibrary;
using GarneBex;

namespace DexiLibraryTests
{
    /// <summary>
    /// Helpers the test classes share.
    /// </summary>
    internal static class TestModel
    {
        /// <summary>The attribute of aModel named aName.</summary>
        public static DexiAttribute Att(DexiModel aModel, string aName)
        {
            return aModel.Root.CollectInputs().Find(a => a.Name == aName);
        }

        /// <summary>
        /// Lays out the formatter's report, saves it as text and reads the file back.
        /// </summary>
        public static List<string> SavedLines(RptTextFormatter aFmt)
        {
            aFmt.MakeBoxes();
            aFmt.FormatBoxes();
            aFmt.PaginateBoxes();
            aFmt.Render();
            var lFile = Path.GetTempFileName();
            aFmt.WriteToFile(lFile);
            var lLines = File.ReadAllLines(lFile).ToList();
            File.Delete(lFile);
            return lLines;
        }
    }
}
