/*
 * Builds small reports from sections, lines, paragraphs and tables, lays each out as text and
 * compares it with the expected lines. The Format helper sets the page width and an optional page
 * height, then saves the formatted text and reads it back through the shared SavedLines helper.
 * Page breaks show up as a form feed at the start of a page's first line. Further tests write
 * directly into a text page, check that default dimensions are not shared between elements, and
 * check the string forms of borders and font styles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneBex;
using Xunit;

namespace DexiLibrary.Tests
{
  public class ReportFormattingTests
  {
    /// <summary>
    /// aHeight defaults to -1 and is handed to FmtLengths unchanged. LinerBelow is on, so the
    /// header row's liner comes out as a row of underscores after the header text.
    /// </summary>
    private static List<string> Format(RptReport aReport, int aWidth, int aHeight = -1, RptMacroMapper aMapper = null)
    {
      return DexiLibraryTests.TestModel.SavedLines(new RptTextFormatter(aReport, null, new FmtLengths(aWidth, aHeight)) { LinerBelow = true, MacroMapper = aMapper });
    }

    [Fact]
    public void SectionLinesAndTableAreLaidOutInTheSavedFile()
    {
      var lReport = new RptReport();
      var lSec = lReport.NewSection("Results");
      lSec.NewLine().Wr("Evaluation results");
      lSec.NewLine();
      var lTable = lSec.NewTable("Table");
      var lRow = lTable.NewRow();
      lRow.Liner(1);
      lRow.NewCell().Wr("Car");
      lRow.NewCell().Wr("Value");
      // The liner is as wide as the table: the widest first cell, "MotorbikeX", is 10 characters,
      // plus a gap of 1, plus "excellent" at 9, giving the 20 underscores expected below.
      lRow.EndLiner();
      lRow = lTable.NewRow();
      lRow.NewCell().Wr("Car1");
      lRow.NewCell().Wr("good");
      lRow = lTable.NewRow();
      lRow.NewCell().Wr("MotorbikeX");
      lRow.NewCell().Wr("excellent");
      lRow = lTable.NewRow();
      lRow.NewCell().Wr("C");
      var lCell = lRow.NewCell();
      lCell.Wr("42");
      // Aligning to Last pushes "42" to the right edge of the 9-wide second column, so it ends at
      // column 20 like "excellent".
      lCell.HIntAlign = RptAlign.Last;
      // The newline splits the text into two report lines, as the expected "first line" and
      // "second one" show.
      lSec.NewLines("first line\nsecond one");
      // A cell over two columns is as wide as both, so the next one stays in its column.
      lTable = lSec.NewTable("Spans");
      // With an empty gap, the cells of a row are joined with no space between them, giving
      // "1second3".
      lTable.CellGap = "";
      lRow = lTable.NewRow();
      lRow.NewCell().Wr("1");
      lRow.NewCell().Wr("second");
      lRow.NewCell().Wr("3");
      lRow = lTable.NewRow();
      lRow.NewMultiCell(2).Wr("1-2");
      lRow.NewCell().Wr("3");

      Assert.Equal(new[] {
        "Evaluation results",
        "",
        "Car        Value",
        "____________________",
        "Car1       good",
        "MotorbikeX excellent",
        "C                 42",
        "first line",
        "second one",
        "1second3",
        "1-2    3" }, Format(lReport, 40));
    }

    [Fact]
    public void ParagraphWrapsAtPageWidth()
    {
      var lReport = new RptReport();
      lReport.NewParagraph("one two three four five six seven");
      // "one two three" is 13 characters, so adding " four" would overflow the 14-column width and
      // "four" starts a new line.
      Assert.Equal(new[] { "one two three", "four five six", "seven" }, Format(lReport, 14));
    }

    [Fact]
    public void LinesFillEachPageBeforeTheNext()
    {
      var lReport = new RptReport();
      for (var i = 1; i <= 7; i++)
        lReport.Wr("line " + i);
      // With 3 lines per page, seven lines fill pages of 3, 3 and 1, and the first line of each
      // later page starts with '\f'.
      Assert.Equal(new[] { "line 1", "line 2", "line 3", "\fline 4", "line 5", "line 6", "\fline 7" }, Format(lReport, 20, 3));
      // A page left with no lines adds none.
      lReport.NewSection("S", RptSection.BreakUncond).NewLine();
      lReport.NewSection("T", RptSection.BreakUncond).Wr("last");
      Assert.Equal("\flast", Format(lReport, 20, 3).Last());
    }

    [Fact]
    public void SectionsBreakPagesUnderHeaderAndFooterWithMacros()
    {
      // A report fills the page and is paginated section by section, so the page breaks apply
      // although it is shorter than a page.
      var lReport = new RptReport();
      lReport.Header.NewLine().WrMacro("page");
      lReport.Footer.NewLine().Wr("end");
      lReport.Footer.NewLine().WrMacro("Date");
      // A fixed UTC time makes the Date macro write the same ISO 8601 text on every run.
      lReport.DateTime = new RemObjects.Elements.RTL.DateTime(new System.DateTime(2024, 5, 1, 13, 45, 0, System.DateTimeKind.Utc));
      for (var i = 0; i < 2; i++)
      {
        var lSec = lReport.NewSection("S", RptSection.BreakUncond);
        lSec.NewLine().WrMacro("SECTION");
        lSec.NewLine().WrMacro("unknown");
      }
      var lText = Format(lReport, 20, 10);
      // The header's page macro gives the page number and SECTION gives the section number. The
      // unknown macro is written as its own name. Each page then closes with the two footer lines.
      Assert.Equal(new[] { "1", "1", "unknown", "end", "2024-05-01T13:45:00Z", "\f2", "2", "unknown", "end", "2024-05-01T13:45:00Z" }, lText);

      // A mapper replaces every macro key, including the built-in page and SECTION keys, with its
      // own result.
      lText = Format(lReport, 20, 10, aKey => "<" + aKey + ">");
      Assert.Equal("<page>", lText[0]);
      Assert.Equal("<SECTION>", lText[1]);
    }

    [Fact]
    public void TextPageWritesIntoRectanglesAndLines()
    {
      var lPage = new RptTextPage();
      lPage.Write("ab");
      lPage.WriteLn("c");
      // The rectangle at column 2, row 2, is 3 wide and 1 high, so only "xyz" is kept and the rest
      // of the text is clipped.
      lPage.Write(new FmtRectangle(2, 2, 3, 1), "xyz123\nnext");
      lPage.Write(new FmtRectangle(-1, 0, 3, 1), "ignored");
      // The liner fills only the empty positions of row 2, so "xyz" survives inside "--xyz-".
      lPage.WriteLiner(new FmtRectangle(0, 2, 6, 1), '-');
      Assert.Equal(new[] { "abc", "", "--xyz-" }, lPage);
    }

    [Fact]
    public void ADefaultDimensionBelongsToItsElement()
    {
      var lReport = new RptReport();
      var lFirst = lReport.NewLine();
      var lSecond = lReport.NewLine();
      lFirst.HDimension = new RptDimension(5);
      lSecond.HDimension = new RptDimension(5);
      // Setting the distance on the first line's default vertical dimension must not change the
      // second line's, which stays 0.
      lFirst.VDimension.Distance = 3;
      Assert.Equal(0, lSecond.VDimension.Distance);
    }

    [Fact]
    public void BorderDeltaAndFontStyleStrings()
    {
      var lBorder = new ImgBorder(1, 2, 3, 4);
      Assert.Null(lBorder.RelativeString(new ImgBorder(1, 2, 3, 4)));
      // Each field that differs from the base is written at its position and equal fields stay
      // empty. Trailing equal fields are dropped, and the result is null when all fields match.
      Assert.Equal(";9;;5", new ImgBorder(1, 9, 3, 5).RelativeString(lBorder));
      Assert.Equal("5;;3", new ImgBorder(5, 2, 3, 4).RelativeString(new ImgBorder(1, 2, 0, 4)));
      // The style letters come from the third ';' field and are reported in upper case, with B
      // before U.
      var lFont = new FontInfo("Arial;10;ub");
      Assert.Equal("BU", lFont.Style);
      Assert.Equal("I", new FontInfo("x", 1, "i").Style);
    }
  }
}
