namespace GarneBex
{
	using System;

	public partial class RptFormatter
	{
		/// <summary>Built-in macros: PAGE (page number), DATE (report date) and SECTION
		/// (hierarchical section number); keys are not case-sensitive. An unknown key is shown as
		/// it is.</summary>
		/// <param name="aKey">The key of the macro to be mapped.</param>
		/// <returns>String value.</returns>
		protected virtual string MapMacro(string aKey)
		{
			switch (aKey?.ToUpperInvariant())
			{
				case "PAGE":
					return Utils.IntToStr(ffPageNumber);
				case "DATE":
					return Utils.ISODateTimeStr(ReportDate);
				case "SECTION":
					return SectionNumber();
				default:
					return aKey;
			}
		}

		/// <summary>Measures text in characters and lines: the longest line's length by the
		/// number of lines. Null or empty text measures 0 by 0.</summary>
		/// <param name="aText">The text.</param>
		/// <returns>The horizontal and vertical lengths of the text.</returns>
		protected virtual FmtLengths MeasureText(string aText)
		{
			var lLengths = new FmtLengths(0, 0);
			if (string.IsNullOrEmpty(aText))
				return lLengths;
			var lLines = Utils.BreakToLines(aText);
			foreach (var lLine in lLines)
				lLengths.Horizontal = Math.Max(lLengths.Horizontal, lLine.Length);
			lLengths.Vertical = lLines.Count;
			return lLengths;
		}

		/// <summary>Returns the text shown for a box: a macro's mapped value, an element's own
		/// text, and nothing for groups (their titles are not drawn) or boxes without an element.</summary>
		/// <param name="aBox">The subject box.</param>
		/// <returns>The text, never null.</returns>
		protected virtual string DisplayedText(FmtBox aBox)
		{
			var lElement = aBox?.Element;
			if (lElement == null || lElement is RptGroup)
				return "";
			if (lElement is RptMacro)
				return DoMapMacro(lElement.Text) ?? "";
			return lElement.Text ?? "";
		}
	}
}
