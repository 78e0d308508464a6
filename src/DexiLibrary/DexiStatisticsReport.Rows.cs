using GarneBex;

namespace DexiLibrary
{
    public partial class DexiStatisticsReport
    {
        /// <summary>
        /// Starts a table row whose first cell is aText, indented aLevel times.
        /// </summary>
        private static RptRow tabMisc(ref StatisticsContext aContext, string aText, int aLevel)
        {
            RptRow lRow = aContext.Table.NewRow();
            lRow.NewCell().Wr(Utils.ChString(aLevel, aContext.Indent) + aText);
            return lRow;
        }
    } // DexiStatisticsReport
}
