namespace GarneBex
{
	using System;
    using System.Collections.Generic;

	public partial class RptFormatter
	{

		// METHODS -- PUBLIC
		/// <summary>Constructs a new intance with the specified parameters.</summary>
		/// <param name="aReport">The report for which to construct boxes.</param>
		/// <param name="aPageOffset">Offset of pages from the origin.</param>
		/// <param name="aPageLengths">The lengths of pages.</param>
		public RptFormatter(RptReport aReport, FmtLengths aPageOffset = null, FmtLengths aPageLengths = null)
		{
            if (aReport == null)
				throw new ArgumentNullException("aReport");

            fMacroMapper = null;
            fLogFileNamePrefix = null;
			fReport = aReport;
			fPageOffset = aPageOffset ?? new FmtLengths(0, 0);
			// A length of -1 means unlimited. An unlimited width keeps lines unbroken, and an
			// unlimited height keeps everything on one page.
			fPageLengths = aPageLengths ?? new FmtLengths(-1, -1);
			fTreeIndent = 2;
			fBoxCount = 0;
			fFirstPageNumber = 1;
			fPages = new List<FmtBox>();
			fState = FmtState.Idle;
			fFillStyle = FmtFillStyle.Alternate;
			fOnNotify = null;
			ClearContext();
        }


		/// <summary>'State' changed to Makes to 'Making'. Makes boxes for the report.</summary>
        public virtual void MakeBoxes()
		{
			fState = FmtState.Making;
			fBoxes = MakeBox(fReport);
			fBoxCount = fBoxes.BoxCount;
		}


		/// <summary>'State' changed to Makes to 'Formatting'. Formats all boxes created for the report.</summary>
		public virtual void FormatBoxes()
		{
			// BeginFormat clears the context, so a previous run's stack and fill direction do not
			// carry over.
			BeginFormat();
			try
			{
				fState = FmtState.Formatting;
				FormatBox(fBoxes, GetFreeWidth());
				fBoxCount = fBoxes.BoxCount;
			}
			finally
			{
				EndFormat();
			}
		}


		/// <summary>'State' changed to Paginating. Paginates boxes into pages.</summary>
        public virtual void PaginateBoxes()
		{
			fState = FmtState.Paginating;
			// This clears the page list and context before the first page is opened. EndPage then
			// always closes the last page, even after an abort or an error.
			BeginPaginate();
			BeginPage();
			try
			{
				PaginateBox(fBoxes);
			}
			finally
			{
				EndPage();
				EndPaginate();
			}
		}


		/// <summary>Aborts the paginate process.</summary>
        public void Abort()
		{
			fAborted = true;
		}


		/// <summary>Returns list of box elements recursively, each debug-formatted as a string.</summary>
		/// <param name="aBox">The root box.</param>
		/// <param name="aLevel">Indentation level, default: 0.</param>
		/// <returns>List of strings with debug-formatted boxes</returns>
		public List<string> ListBox(FmtBox aBox, int aLevel = 0)
		{
			var lList = new List<string>();
			ListBox_Iter(aBox, aLevel);
			return lList;

			void ListBox_Iter(FmtBox aBox, int aLevel)
			{
				BeginBox(aBox);
				try
				{
					var lElement = aBox.Element;
					FmtRectangle lRectangle = aBox.Rectangle;
					// Each nesting level adds one ". " to the line's indent.
					string lIndentStr = Utils.ChString(aLevel, ". ");
					string lClassName = lElement == null ? "NIL" : lElement.GetType().Name;
					string lTxt = string.Format(

						"{0} [{1}] {2} \"{3}\"",
						lIndentStr, lRectangle.ToString(), lClassName, lElement?.Text);

					lList.Add(lTxt);

					int i;
					for (i = 0; i < aBox.Count; i++)
						ListBox_Iter(aBox[i], aLevel + 1);
				}
				finally
				{
					EndBox(aBox);
				}
			}
		}


		/// <summary>Returns list of box elements recursively, each debug-formatted as a string.</summary>
		/// <param name="aBoxes">The array of root boxes.</param>
		/// <param name="aLevel">Indentation level, default: 0.</param>
		/// <returns>A list of strings with debug-formatted boxes</returns>
		public List<string> ListBoxes(IEnumerable<FmtBox> aBoxes, int aLevel = 0)
		{
            var lList = new List<string>();

			if (aBoxes != null)
			{
				var lBoxesEnum = aBoxes.GetEnumerator();
				if (lBoxesEnum != null)
				{
					try
					{
						while (lBoxesEnum.MoveNext())
						{
							var lBox = lBoxesEnum.Current;
							var lPage = ListBox(lBox, aLevel);
							if (lPage != null)
								lList.AddRange(lPage);
						}
					}
					finally
					{
						lBoxesEnum.Dispose();
					}
				}
			}
			return lList;
		}


		/// <summary>Writes all the boxes list created for report to the specified file.</summary>
		/// <param name="aFileName">The file name pathname of the file.</param>
        public void ListBoxes(string aFileName)
		{
			// This lists the box tree made by MakeBoxes, not the pages. MakeBoxes must have run
			// first, because fBoxes is still unset before it.
			var lList = ListBox(fBoxes);

			RemObjects.Elements.RTL.File.WriteLines(aFileName, lList, null, false);
		}

		/// <summary>Writes boxes list created for specified boxes to a file.</summary>
		/// <param name="aFileName">The file name pathname of the file.</param>
		/// <param name="aBoxes">The root boxes.</param>
        public void ListBoxes(string aFileName, IEnumerable<FmtBox> aBoxes)
		{
			var lList = ListBoxes(aBoxes);

			RemObjects.Elements.RTL.File.WriteLines(aFileName, lList, null, false);
		}


        // METHODS -- PROTECTED
        /// <summary>Returns the number of formatted pages.</summary>
        protected virtual int GetPageCount()
		{
			return fPages != null ? fPages.Count : 0;
		}


		/// <summary>Returns a pixel dimension representing the distance from the given RptDimension.</summary>
		/// <param name="aDimension">The rptDimension object that should be converted.</param>
		/// <param name="aDir">The direction.</param>
		/// <returns>A int representing the pixels of the distance</returns>
		protected virtual int DimensionToLength(RptDimension aDimension, RptDirection aDir)
		{
			const int KDPI_HOR_96dpi = 10;
			const int KDPI_VER_96dpi = 6;

			int lDpi = aDir == RptDirection.Horizontal ? KDPI_HOR_96dpi : KDPI_VER_96dpi;
			// A missing dimension or the Measure unit returns -1, meaning "use the content size";
			// MeasureIntToExt treats any negative value that way.
			if (aDimension == null || aDimension.Unit == RptUnit.Measure)
				return -1;

			double lTmp = 0;
			switch (aDimension.Unit)
			{
				case RptUnit.Millimeter:
					// The result is rounded up and then clamped at 0. For example, 10 mm
					// horizontally gives 10/25.4*10 = 3.94, which becomes 4.
					lTmp = lDpi / 25.4 * aDimension.Distance;
					break;
				case RptUnit.Inch:
					lTmp = lDpi * aDimension.Distance;
					break;
				case RptUnit.Point:
					lTmp = lDpi / 72.27 * aDimension.Distance;
					break;
				case RptUnit.Native:
					lTmp = aDimension.Distance;
					break;
				default:
					lTmp = aDimension.Distance;
					break;
			}
			return Math.Max(0, Utils.RoundUp(lTmp));
		}


		/// <summary>Transforms specified dimensions to lengths.</summary>
		/// <param name="aDimensions">The original dimensions.</param>
		/// <returns>The transformed dimensions to lengths.</returns>
		protected FmtLengths DimensionsToLengths(RptDimensions aDimensions)
		{
			return
				new FmtLengths(
					DimensionToLength(aDimensions.Horizontal, RptDirection.Horizontal),
					DimensionToLength(aDimensions.Vertical, RptDirection.Vertical));
		}


		/// <summary>Maps specified macro key and returns a corresponding string value.</summary>
		/// <param name="aKey">The key of the macro to be mapped.</param>
		/// <returns>String value.</returns>
		protected string DoMapMacro(string aKey)
		{
			// A mapper that is set replaces the built-in MapMacro entirely.
			return fMacroMapper == null ? MapMacro(aKey) : fMacroMapper(aKey);
		}


		/// <summary>
		/// Fills index.
		/// </summary>
		/// <param name="aIdx">Zero-based index.</param>
		/// <param name="aCount">Number of items.</param>
		/// <returns>An int.</returns>
		protected int FillIndex(int aIdx, int aCount)
		{
			// depending on the current fill style and state, returns either the index (aIdx) or reversed index.
			return
				(FillStyle == FmtFillStyle.LeftToRight ||
					(FillStyle == FmtFillStyle.Alternate &&
					ffFillingLeftToRight)) ? aIdx : aCount - aIdx - 1;
		}


		/// <summary>Sets the page number.</summary>
		/// <param name="aNumber">Page number, relative to the first page number.</param>
		protected void SetPageNumber(int aNumber)
		{
			// aNumber is relative. For example, with FirstPageNumber 1, SetPageNumber(0) gives
			// page 1.
			ffPageNumber = aNumber + fFirstPageNumber;
		}


		/// <summary>Clear/s the formatter internal context.</summary>
		protected virtual void ClearContext()
		{
			fAborted = false;
			ffPageNumber = 0;
			ffCurrentPage = null;
			ffCurrentHeader = null;
			ffCurrentFooter = null;
			ffCurrentHeaderBox = null;
			ffCurrentFooterBox = null;
			ffCurrentSection = null;
			ffCurrentTable = null;
			ffBoxStack = new Stack<FmtBox>();
			ffPageFreeHeight = 0;
			ffProcessedBoxes = 0;
			ffFillingLeftToRight = true;
		}

		/// <summary>Updates the internal context by traversing the box stack.</summary>
		protected virtual void UpdateContext()
		{
			ffCurrentHeader = null;
			ffCurrentFooter = null;
			ffCurrentSection = null;
			ffCurrentTable = null;
			var lBoxes = ffBoxStack.ToArray();
			int I;
			// ToArray lists the stack from the top down, so it is read from the bottom up and the
			// last match is the innermost enclosing section or table.
			for (I = (lBoxes != null ? lBoxes.Length : 0) - 1; I >= 0; I--)
			{
				var lElement = lBoxes[I].Element;
				if (lElement is RptReport)
				{
					ffCurrentHeader = (lElement as RptReport).Header;
					ffCurrentFooter = (lElement as RptReport).Footer;
				}
				else if (lElement is RptSection)
					ffCurrentSection = lElement as RptSection;
				else if (lElement is RptTable)
					ffCurrentTable = lElement as RptTable;
			}
		}


		/// <summary>Called when beginning a new box.</summary>
		/// <param name="aBox">The box.</param>
		protected virtual void BeginBox(FmtBox aBox)
		{
			ffBoxStack.Push(aBox);
			UpdateContext();
			ffProcessedBoxes++;

			if (fOnNotify != null)
			{
				fOnNotify(fState, aBox, ffProcessedBoxes, fBoxCount, ffPageNumber);
			}
		}


		/// <summary>Called when the box creation is finished.</summary>
		/// <param name="aBox">The box.</param>
		protected virtual void EndBox(FmtBox aBox)
		{
			ffBoxStack.Pop();
			UpdateContext();
		}


		/// <summary>Returns an array of sections that represent the current context of a report.</summary>
		///<returns>A List of RptSections</returns>
		protected List<RptSection> SectionContext()
		{
            var result = new List<RptSection>();
			var lBoxes = ffBoxStack.ToArray();
			// This walks from the bottom of the stack, so the outermost section comes first. For
			// example, chapter 2, section 3 gives "2.3".
			for (int I = (lBoxes != null ? lBoxes.Length : 0) - 1; I >= 0; I--)
				if (lBoxes[I].Element is RptSection)
				{
					var lRptSection = lBoxes[I].Element as RptSection;
					result.Add(lRptSection);
				}
			return result;
		}


		/// <summary>Returns string with hierarchical section numbers, separated by optional delimiter.</summary>
		/// <param name="aDelimiter">The delimiter.</param>
		/// <returns>A string.</returns>
		protected virtual string SectionNumber(string aDelimiter = ".")
		{
			string result = "";
            var sections = SectionContext();
            if (sections != null)
				foreach (var lSection in sections)

					result = Utils.AppendStr(result, Utils.IntToStr(lSection.Number), aDelimiter);
			return result;
		}


		/// <summary>Measures text as it would be displayed as a box.</summary>
		/// <param name="aBox">The subject box.</param>
		/// <returns>The horizontal and vertical lengths that the text consists of.</returns>
		protected virtual FmtLengths MeasureText(FmtBox aBox)
		{
			return MeasureText(DisplayedText(aBox));
		}


		/// <summary>Measures the specified box, assumes intrinsic content only.</summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void MeasureBox(FmtBox aBox)
		{
			aBox.IntLengths = MeasureText(aBox);

			// An empty line still takes one unit of height, so blank lines keep their vertical
			// space.
			if (aBox.Element is RptLine && aBox.IntLengths.Vertical == 0)
				aBox.IntLengths.Vertical = 1;
		}


		/// <summary>Measures the specified box and its components.</summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void MeasureInt(FmtBox aBox)
		{
			System.Diagnostics.Debug.Assert(aBox != null, "(aBox <> nil)");
			if (!aBox.IsGroup)
				MeasureBox(aBox);
			else
            {
				aBox.IntLengths.Clear();
				int i;
				for (i = 0; i < aBox.Count; i++)
                {
					// A group adds up its children's outer lengths along the primary direction and
					// takes the largest inner length across.
					aBox.IntLengths[aBox.PrimaryDirection] = aBox.IntLengths[aBox.PrimaryDirection] + aBox[i].ExtLengths[aBox.PrimaryDirection];
					aBox.IntLengths[aBox.SecondaryDirection] = Math.Max(aBox.IntLengths[aBox.SecondaryDirection], aBox[i].IntLengths[aBox.SecondaryDirection]);
				}
			}
		}


		/// <summary>Measures the specified box, setting its lengths.</summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void MeasureExt(FmtBox aBox)
		{
			System.Diagnostics.Debug.Assert(aBox != null, "(aBox <> nil)");
			var lElement = aBox?.Element;
			aBox.Width = (lElement?.HDimension) != null ? DimensionToLength(lElement.HDimension, RptDirection.Horizontal) : -1;
			aBox.Height = (lElement?.VDimension) != null ? DimensionToLength(lElement.VDimension, RptDirection.Vertical) : -1;
		}


		/// <summary>Measures the specified box extrinsic lengths according to their elements internal lengths.</summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void MeasureIntToExt(FmtBox aBox)
		{
			System.Diagnostics.Debug.Assert(aBox != null, "(aBox <> nil)");
			var lElement = aBox?.Element;
			double lDistance;

			if (aBox.Width < 0)
			{
				lDistance = lElement?.HDimension != null ? lElement.HDimension.Distance : 1d;
				// Only a missing dimension or one in the Measure unit scales the content size. A
				// Distance of 1.5 in Measure makes a box 1.5 times its content, rounded and never
				// negative.
				if (lElement?.HDimension == null || lElement.HDimension.Unit == RptUnit.Measure)
					aBox.Width = (int)Math.Max(0L, RemObjects.Elements.RTL.Math.Round(lDistance * aBox.IntWidth));
			}


			if (aBox.Height < 0)
			{
				lDistance = lElement?.VDimension != null ? lElement.VDimension.Distance : 1d;
				if (lElement?.VDimension == null || lElement.VDimension.Unit == RptUnit.Measure)
					aBox.Height = (int)Math.Max(0L, RemObjects.Elements.RTL.Math.Round(lDistance * aBox.IntHeight));
			}
		}


		/// <summary>
		/// Measures the specified box as a whole with all its components placed.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		protected void MeasureIntPlaced(FmtBox aBox)
		{
			System.Diagnostics.Debug.Assert(aBox != null, "(aBox <> nil)");
			aBox.IntLengths.Clear();
			if (!aBox.IsGroup)
				MeasureInt(aBox);
			else
            {
				// For a group, this reads child 0 without checking, so a group is expected to have
				// at least one child.
				var lBox = aBox[0];
				int lLeft = lBox.Left;
				int lTop = lBox.Top;
				int lRight = lBox.Right;
				int lBottom = lBox.Bottom;
				int i;
				for (i = 1; i < aBox.Count; i++)
                {
					lBox = aBox[i];
					lLeft = Math.Min(lLeft, lBox.Left);
					lTop = Math.Min(lTop, lBox.Top);
					lRight = Math.Max(lRight, lBox.Right);
					lBottom = Math.Max(lBottom, lBox.Bottom);
				}
				// The bounds are inclusive, so one is added. For example, children spanning from 0
				// to 9 give a length of 10.
				aBox.IntLengths.Horizontal = lRight - lLeft + 1;
				aBox.IntLengths.Vertical = lBottom - lTop + 1;
			}
		}


		/// <summary>Makes box from a new line.</summary>
		/// <param name="aRpt">The paragraph line.</param>
		/// <param name="aBox">The subject box.</param>
		protected virtual void MakeLinesBox(RptLines aRpt, FmtBox aBox)
		{
			var lLines = Utils.BreakToLines(aRpt.Text);
			if (lLines == null)
				return;

			foreach (var lLine in lLines)
			{
				var lLineBox = new RptLine(1) { };
				lLineBox.Wr(lLine);
                var lBox = MakeBox(lLineBox);
                aBox.Add(lBox);
			}

			// The lines box drops its element after expanding into line boxes. It is then a bare
			// group, and its element is no longer consulted.
			aBox.Element = null;
		}


		/// <summary>Makes a box from paragraph line.</summary>
		/// <param name="aRpt">The paragraph line.</param>
		/// <param name="aBox">The subject box.</param>
		protected void MakeParagraphBox(RptParagraph aRpt, FmtBox aBox)
		{
			MakeParagraphBox_Text(aRpt.Text);
			int i;
			for (i = 0; i < aRpt.Count; i++)
            {
				if (aRpt[i] is RptFormattedText)
				{
					var lBeginFormatBox = new RptBeginFormat((aRpt[i] as RptFormattedText).Format);
					MakeParagraphBox_Common(lBeginFormatBox);
					MakeParagraphBox_Text(aRpt[i].Text);
					var lEndFormatBox = new RptEndFormat(lBeginFormatBox);
					MakeParagraphBox_Common(lEndFormatBox);
				}
				else if (aRpt[i] is RptText && aRpt[i] as RptMacro == null)
					MakeParagraphBox_Text(aRpt[i].Text);
				else
					MakeParagraphBox_Common(aRpt[i]);
			}

			return;

			void MakeParagraphBox_Common(RptElement aRpt)
			{
                var lBox = MakeBox(aRpt);
                aBox.Add(lBox);
			}


			void MakeParagraphBox_Text(string aText)
			{
				var lStrings = Utils.BreakToWords(aText);
				if (lStrings == null)
					return;

				int j;
				for (j = 0; j < lStrings.Count; j++)
                {
					// A word break is placed only between words, never before the first word.
					if (j > 0)
                    {
						var lRptWordBreak = new RptWordBreak(aRpt.IntAlign.Horizontal == RptAlign.Fill);
						MakeParagraphBox_Common(lRptWordBreak);
					}
					var lRptText = new RptText(lStrings[j]);
					MakeParagraphBox_Common(lRptText);
				}
			}
		}


		/// <summary>Makes a box from the report element. Set as a virtual method that allows overrides.</summary>
		/// <param name="aRpt">The report.</param>
		///<returns>A FmtBox</returns>
		protected virtual FmtBox MakeBox(RptElement aRpt)
		{
			FmtBox result = new FmtBox(aRpt);
			if (aRpt is RptLines)
				MakeLinesBox((aRpt as RptLines), result);
			else if (aRpt is RptParagraph)
				MakeParagraphBox((aRpt as RptParagraph), result);
			else if (aRpt is RptGroup)
			{
				RptGroup lGroup = aRpt as RptGroup;
				int i;
				for (i = 0; i < lGroup.Count; i++)
				{
					var lBox = MakeBox(lGroup[i]);
					result.Add(lBox);
				}
			}
			return result;
		}


		/// <summary>Unplaces the specified box down to its lowest level, so that no component is positioned.</summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void UnplaceBox(FmtBox aBox)
		{
			int i;
			for (i = 0; i < aBox.Count; i++)
				aBox[i].Offset.Clear();
		}


		/// <summary>
		/// Pre formats specified box.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
		protected void PreFormatBox(FmtBox aBox, int aWidth = -1)
		{
		}


		/// <summary>Un-formats, i.e. returns unformatted paragraph as list of text and break boxes.</summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
		///<returns>A List of FmtBox</returns>
		protected List<FmtBox> UnFormatParagraph(FmtBox aBox, int aWidth = -1)
		{
			var lBoxPool = new List<FmtBox>();
			int i;
			for (i = 0; i < aBox.Count; i++)
			{
				if (aBox[i]?.Element is RptParagraphLine)
				{
					var lPLinesSimple = aBox[i].Boxes;

					if (lPLinesSimple != null)
						lBoxPool.AddRange(lPLinesSimple);

					// Each former line becomes a word break in the pool, so words from separate
					// lines stay spaced when the paragraph is reflowed again. It is a fill break
					// when the paragraph is justified.
					lBoxPool.Add(MakeBox(new RptWordBreak(aBox.IntAlign.Horizontal == RptAlign.Fill)));
				}
				else
				{
					lBoxPool.Add(aBox[i]);
				}
			}

			return lBoxPool;
		}


		/// <summary>Post formats specified box.</summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
		protected void PostFormatParagraph(FmtBox aBox, int aWidth = -1)
		{
			FmtBox HBox = null;
			int HBoxWidth = 0;
			int HBoxCount = 0;

			ffFillingLeftToRight = true;
            var lBoxPool = UnFormatParagraph(aBox, aWidth);
			if (lBoxPool == null || lBoxPool.Count == 0)
				return;

			var lBoxes = aBox.Boxes;
			// The children are cleared only after they were copied into the pool. The pool keeps
			// the boxes that the new lines re-add.
			lBoxes.Clear();

			PostFormatParagraph_Init();
			int i;
			for (i = 0; i < lBoxPool.Count; i++)
			{
				
				// When the next box would exceed the width, the current line is closed and a new
				// one started. A line always takes at least one box, even if that box alone is
				// wider than the width.
				if (PostFormatParagraph_PageEnd(lBoxPool[i].Width))
				{
					PostFormatParagraph_HWordBreakFind();
                    PostFormatParagraph_Init();
                }
                
                PostFormatParagraph_LBoxAdd(lBoxPool[i]);
			}

			// The last line is aligned to the start, and its fill breaks are cleared. A justified
			// paragraph therefore does not stretch its final line.
			HBox.ExtAlign.Horizontal = RptAlign.First;
            lBoxes = HBox.Boxes;
			if(lBoxes!=null)
				foreach(FmtBox lFmtBox in lBoxes)
					if (lFmtBox.ExtAlign.Horizontal == RptAlign.Fill)
						lFmtBox.ExtAlign.Horizontal = RptAlign.First;


			// The last line still needs its leading and trailing word breaks removed, since the
			// loop trims only lines that were closed.
			PostFormatParagraph_HWordBreakFind();
			for (i = 0; i < aBox.Count; i++)
				FormatBox(aBox[i], aWidth);


			void PostFormatParagraph_Init()
			{
				var lRptParagraphLine = new RptParagraphLine(1);
				lRptParagraphLine.ExtAlign = aBox.ExtAlign;
				HBox = new FmtBox(lRptParagraphLine);
				HBox.PrimaryDirection = RptDirection.Horizontal;
				HBoxWidth = 0;
				HBoxCount = 0;
				aBox.Add(HBox);
			}


			bool PostFormatParagraph_PageEnd(int aBoxWidth)
			{
				// A negative width means no limit, and then the paragraph stays on one line.
				return (aWidth >= 0 && HBoxCount > 0 && ((HBoxWidth + aBoxWidth) > aWidth));
			}


			void PostFormatParagraph_HWordBreakFind()
			{
				List<FmtBox> lHBoxes;

				// A break at the start or end of a line would add blank space at the margin, so
				// both ends are trimmed.
				if (HBox.Count > 0)
				{
					var lBox0 = HBox[0];
					if (lBox0?.Element is RptWordBreak)
					{
						lHBoxes = HBox.Boxes;
						lHBoxes.RemoveAt(0);
					}
				}
				if (HBox.Count > 0)
				{
					var lBoxLast = HBox[HBox.Count - 1];
					if (lBoxLast?.Element is RptWordBreak)
					{
						lHBoxes = HBox.Boxes;
						lHBoxes.RemoveAt(HBox.Count - 1);
					}
				}
			}


			void PostFormatParagraph_LBoxAdd(FmtBox aSubBox)
			{
				HBox.Add(aSubBox);
				HBoxWidth += aSubBox.Width;
				HBoxCount = HBoxCount + 1;
			}
		}


		/// <summary>
		/// Post formats specified box. Assumes that table rows have already been formatted.
		/// Does not depend on the lower column index of each cell, which is expected.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
		protected void PostFormatTable(FmtBox aBox, int aWidth = -1)
		{
			var lTable = (RptTable)aBox.Element;

			int[] lColW = Utils.NewIntArray(lTable.ColCount, 0);

			bool lHasCSpans = false;
            var lBoxes = aBox.Boxes;
            if (lBoxes != null)
                foreach (FmtBox lRowBox in lBoxes)
					if (lRowBox.Element is RptRow)
					{
						var lRowBoxes = lRowBox.Boxes;
						if (lRowBoxes != null)
							foreach (var lCellBox in lRowBoxes)
								if (lCellBox.Element is RptCell)
								{
									var lRptCell = lCellBox.Element as RptCell;
									// The first pass sizes single-column cells only. Column widths
									// are the widest single cell in each column.
									if (lRptCell.FromColumn == lRptCell.ToColumn)
                                    {
										lColW[lRptCell.FromColumn] = Math.Max(lColW[lRptCell.FromColumn], lCellBox.Width);
									}
									else
										lHasCSpans = true;
								}
						
					}
				


			if (lHasCSpans)
			{
                lBoxes = aBox.Boxes;
                if (lBoxes != null)
                    foreach (FmtBox lRowBox in lBoxes)
                        if (lRowBox.Element is RptRow)
                        {
							var lRowBoxes = lRowBox.Boxes;
							if (lRowBoxes != null)
								foreach (var lCellBox in lRowBoxes)
									if (lCellBox.Element is RptCell)
									{
										var lRptCell = lCellBox.Element as RptCell;

										// A spanning cell puts any width its covered columns do
										// not supply into its last column. For example, columns 0
										// and 1 at 30 and 20 with a spanning cell 70 wide raise
										// column 1 to 40.
										if (lRptCell.FromColumn < lRptCell.ToColumn)
										{
											int lTmp1 = 0;
											int lCol;
											for (lCol = lRptCell.FromColumn; lCol < lRptCell.ToColumn; lCol++)
												lTmp1 += lColW[lCol];
											lColW[lRptCell.ToColumn] = Math.Max(lColW[lRptCell.ToColumn], lCellBox.Width - lTmp1);
										}
									}

						}
			}

			int lTableWidth = 0;
			int I;
			for (I = 0; I < lColW.Length; I++)
				lTableWidth += lColW[I];


            lBoxes = aBox.Boxes;
            if (lBoxes != null)
                foreach (FmtBox lRowBox in lBoxes)
                    if (lRowBox.Element is RptRow)
                    {
						int lTmp1 = 0;
						var lRowBoxes = lRowBox.Boxes;
						if (lRowBoxes != null)
							foreach (var lCellBox in lRowBoxes)
							{
								if (lCellBox.Element is RptCell)
								{
									var lRptCell = lCellBox.Element as RptCell;
									// A cell takes the widths of all the columns it spans; its
									// Left comes from summing the earlier cells in the same row.
									lCellBox.Width = 0;
									for (var LC = lRptCell.FromColumn; LC <= lRptCell.ToColumn; LC++)
										lCellBox.Width += lColW[LC];
								}
								lCellBox.Left = lTmp1;
								lTmp1 += lCellBox.Width;
							}
						
					}


			aBox.Width = lTableWidth;
		}


		/// <summary>Post formats box, i.e. does element-dependant actions after all elements/components have been formatted.</summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
		protected void PostFormatBox(FmtBox aBox, int aWidth = -1)
		{
			if (aBox?.Element is RptParagraph)
				PostFormatParagraph(aBox, aWidth);
			else if (aBox?.Element is RptTable)
				PostFormatTable(aBox, aWidth);
		}


		/// <summary>Performs direct filling of specified box, i.e. adjusts lengths of boxes which provides filling.</summary>
		/// <param name="aBox">The subject box.</param>
		protected void FillBox(FmtBox aBox)
		{
			var lFillBoxes = new List<FmtBox>();
			RptDirection lDir = aBox.PrimaryDirection;
			int i;
			for (i = 0; i < aBox.Count; i++)
            {
				if (aBox[i].ExtAlign[lDir] == RptAlign.Fill)
                {
					lFillBoxes.Add(aBox[i]);
				}
			}

			if (lFillBoxes.Count > 0)
			{
				// The slack between outer and content length is shared evenly, and the remainder
				// goes one unit at a time. For example, a slack of 7 over 3 fill boxes gives 3, 2,
				// 2 in fill order.
				int lExtToInt = aBox.ExtLengths[lDir] - aBox.IntLengths[lDir];
				int lCount = lExtToInt / lFillBoxes.Count;
				lExtToInt %= lFillBoxes.Count;
				if (lCount > 0 || lExtToInt > 0)
				{
					int j;
					for (j = 0; j < lFillBoxes.Count; j++)
					{
						// With Alternate style, the direction flips on every box that has fill
						// children. The odd remainder units therefore do not always land on the
						// same side.
						int lFillIdx = FillIndex(j, lFillBoxes.Count);
						var lBox = lFillBoxes[lFillIdx];
						
						lBox.ExtLengths[lDir] = lBox.ExtLengths[lDir] + lCount;
						if (lExtToInt > 0)
						{
							lBox.ExtLengths[lDir] = lBox.ExtLengths[lDir] + 1;
							lExtToInt--;
						}
						
						// A filled box is reset to First so that later Justify and Place steps do
						// not stretch it again.
						lBox.ExtAlign[lDir] = RptAlign.First;
					}
				}
				ffFillingLeftToRight = !ffFillingLeftToRight;
			}
			var lSubBoxes = aBox.Boxes;
			if (lSubBoxes != null)
				foreach (var lSubBox in lSubBoxes)
				{
					UnplaceBox(lSubBox);
					FillBox(lSubBox);
					JustifyBox(lSubBox);
					PlaceBox(lSubBox);
					MeasureIntPlaced(lSubBox);
				}

				
			MeasureInt(aBox);
		}


		/// <summary>Justifies specified box down to its lowest level, so that each box is aligned accordig to the given settings.</summary>
		/// <param name="aBox">The subject box.</param>
		protected void JustifyBox(FmtBox aBox)
		{
			RptDirection lDir = aBox.SecondaryDirection;
			int i;
			for (i = 0; i < aBox.Count; i++)
            {
				switch (aBox[i].ExtAlign[lDir])
				{
					case RptAlign.Fill:
						{
							aBox[i].Offset[lDir] = 0;
							// Fill across the secondary direction stretches the child to the
							// parent's full cross length.
							aBox[i].ExtLengths[lDir] = aBox.ExtLengths[lDir];
						}
						break;
					case RptAlign.First:
						{
							aBox[i].Offset[lDir] = 0;
						}
						break;
					case RptAlign.Middle:
						{
							// Centering divides with integer division, so an odd difference leaves
							// the extra unit after the child.
							aBox[i].Offset[lDir] = (aBox.ExtLengths[lDir] - aBox[i].ExtLengths[lDir]) / 2;
						}
						break;
					case RptAlign.Last:
						{
							aBox[i].Offset[lDir] = (aBox.ExtLengths[lDir] - aBox[i].ExtLengths[lDir]);
						}
						break;
				}
			}
			MeasureInt(aBox);
		}


		/// <summary>
		/// Places the specified box down to its lowest level, so that each box is positioned inside its owner according to the given settings.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		protected void PlaceBox(FmtBox aBox)
		{
			FmtLengths lFromPlace = aBox.IntOffset.Copy();
			RptDirection lDirPrimary = aBox.PrimaryDirection;
			RptDirection lDirSecondary = aBox.SecondaryDirection;
			int i;
			for (i = 0; i < aBox.Count; i++)
            {
				//NOTE: Component placing taken into account is relative.
				aBox[i].Offset[lDirPrimary] = lFromPlace[lDirPrimary];
				// Children are stacked one after another along the primary direction, starting
				// from the inner offset. The cross offset is added to whatever Justify has set.
				lFromPlace[lDirPrimary] = lFromPlace[lDirPrimary] + aBox[i].ExtLengths[lDirPrimary];

				aBox[i].Offset[lDirSecondary] = aBox[i].Offset[lDirSecondary] + lFromPlace[lDirSecondary];
			}
		}


		/// <summary>
		/// Begins report formatting from the root box, i.e. prepares measuring, formatting, justifying, and placing.
		/// </summary>
		protected virtual void BeginFormat()
		{
			ClearContext();
		}


		/// <summary>Checks for report or report components right after formatting was done.</summary>
		protected virtual void EndFormat()
		{
		}


        /// <summary>Formats specified box down to its lowest level, so that each component, measuring, formatting, justifying and placing is made.</summary>
        /// <param name="aBox">The subject box.</param>
        /// <param name="aWidth">Optional, allows overruling width. Usually the free horisontal space, i.e. the available width of the current page.</param>
        protected void FormatBox(FmtBox aBox, int aWidth = -1)
        {
            if (aBox == null)
                return;
            
			// BeginBox and EndBox bracket every visit, so the box stack and the current section,
			// table, header and footer context match the nesting during the recursion.
			BeginBox(aBox);
            try
			{
				UnplaceBox(aBox);

                PreFormatBox(aBox, aWidth);
                int i;
                // Children are formatted first, bottom-up. Post-formatting and measuring depend on
                // the children's final sizes.
                for (i = 0; i < aBox.Count; i++)
                    FormatBox(aBox[i], aWidth);
                // For paragraphs, this regroups the words into line boxes and formats those lines.
                // It must come before measuring, because the children change.
                PostFormatBox(aBox, aWidth);

                // Measuring runs in a fixed order: explicit sizes first, then content sizes, then
                // content sizes copied into any width or height left at -1.
                MeasureExt(aBox);
                MeasureInt(aBox);
                MeasureIntToExt(aBox);

                // A vertical stack given a width always takes that full width, whatever its
                // content measures.
                if (aWidth >= 0 && aBox.PrimaryDirection == RptDirection.Vertical)
                    aBox.Width = aWidth;

                // Fill takes up the slack in the primary direction. Justify then aligns across,
                // and Place stacks the children. Each step uses the lengths the previous step set.
                FillBox(aBox);
                JustifyBox(aBox);
                PlaceBox(aBox);
            }
            finally
            {
                EndBox(aBox);
            }
        }


        /// <summary>Returns free width, always default for the page, however can be redefined.</summary>
        ///<returns>An int representing the Horizontal lengths of the page</returns>
        protected virtual int GetFreeWidth()
		{
			return fPageLengths.Horizontal;
		}


		/// <summary>Returns free height, always default for the page.</summary>
		///<returns>An int representing the Vertical lengths of the page</returns>
		protected virtual int GetFreeHeight()
		{
			return fPageLengths.Vertical;
		}


		/// <summary>
		/// Finally places a box and its all components to the specified absolute offset.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		/// <param name="aAbsOffset">The absolute offset.</param>
		protected void PlaceTo(FmtBox aBox, FmtLengths aAbsOffset)
		{
			aBox.Offset = aAbsOffset.Copy();
			int i;
			for (i = 0; i < aBox.Count; i++)
				PlaceTo(aBox[i], FmtLengths.AddLengths(aAbsOffset, aBox[i].Offset));
		}


		/// <summary>
		/// Begins report paginate from the root box, i.e. prepares paginating, justifying, and placing.
		/// </summary>
		protected virtual void BeginPaginate()
		{
			fPages.Clear();
			ClearContext();
			ffCurrentHeader = fReport.Header;
			ffCurrentFooter = fReport.Footer;
		}


		/// <summary>Checks for report or report components right after paginating was done.</summary>
		protected virtual void EndPaginate()
		{
		}


		/// <summary>Prepares for placing the next new page.</summary>
		protected virtual void BeginPage()
		{
			// ffPageNumber starts at 0 after ClearContext, so the first page is numbered 1 here.
			// FirstPageNumber is applied only through SetPageNumber.
			ffPageNumber++;
			FmtBox lPage = new FmtBox(null)
            {PrimaryDirection = RptDirection.Vertical};
            // The page fills vertically so that FillBox can stretch Fill-aligned children to the
            // full page length.
            lPage.IntAlign.Vertical = RptAlign.Fill;
			lPage.Offset = fPageOffset.Copy();
			lPage.ExtLengths = fPageLengths.Copy();
			ffCurrentPage = lPage;


			ffPageFreeHeight = GetFreeHeight();
			ffPageBoxesCount = 0;
            FmtBox lHeader;
			var lFooterElement = ffCurrentFooter; // formatting the header resets the context
			if (ffCurrentHeader != null)
			{
				lHeader = MakeBox(ffCurrentHeader);
				FormatBox(lHeader, GetFreeWidth());
				ffCurrentPage.Add(lHeader);
				ffCurrentHeaderBox = lHeader;
				// The header and footer heights are taken from the free height up front. Body
				// boxes therefore fit only in the space between them.
				ffPageFreeHeight -= lHeader.Height;
			}

            FmtBox lFooter;
            if (lFooterElement != null)
			{
				lFooter = MakeBox(lFooterElement);
				FormatBox(lFooter, GetFreeWidth());
				ffCurrentFooterBox = lFooter;
				ffPageFreeHeight -= lFooter.Height;
			}
		}


		/// <summary>New page.</summary>
		protected virtual void NewPage()
		{
			// A page holding no boxes is reused rather than emitted, so repeated or leading breaks
			// never produce blank pages.
			if (ffPageBoxesCount > 0)
			{
				EndPage();
				BeginPage();
			}
		}


		/// <summary>Formats finally an entire page and places it to specified absolute offset.</summary>
		/// <param name="aPage">The page.</param>
		protected virtual void FormatPage(FmtBox aPage)
		{
			MeasureInt(aPage);
			MeasureIntToExt(aPage);
			FillBox(aPage);
			PlaceBox(aPage);
			// PlaceTo turns all relative offsets into absolute ones, starting from the page
			// offset. It must run last, after PlaceBox has set the relative offsets.
			PlaceTo(aPage, fPageOffset);
		}


		/// <summary>Prepares for packaging pagelength into a box to be added to the report pages list.</summary>
		protected virtual void EndPage()
		{
			// The footer is added only when the page closes, so it comes after the body boxes in
			// the page's vertical order.
			if (ffCurrentFooterBox != null)
				ffCurrentPage.Add(ffCurrentFooterBox);
			FormatPage(ffCurrentPage);
            fPages.Add(ffCurrentPage);
			ffCurrentPage = null;
			UpdateContext();
		}


		/// <summary>
		/// Returns true if the specified box placing is possible with respect to the page height.
		/// </summary>
		/// <param name="aHeight">The height.</param>
		/// <returns>true if free, false if not.</returns>
		protected virtual bool IsFree(int aHeight)
		{
			// A page length of zero or less means unpaged, so every height fits; otherwise the box
			// must fit in what is left after header, footer and boxes already placed.
			return fPageLengths.Vertical <= 0 || aHeight <= ffPageFreeHeight;
		}

		/// <summary>
		/// Returns true if and only if the box is of type group + vertical
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		/// <returns>true if the box can be broken across pages.</returns>
		protected virtual bool CanBreak(FmtBox aBox)
		{
			return aBox.IsGroup && aBox.PrimaryDirection == RptDirection.Vertical;
		}

		/// <summary>
		/// Returns whether the current page is large enough to paginate the given box.
		/// If a new page is required and created, subsequent processing will be performed on this new page
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual bool CanPaginate(FmtBox aBox)
		{
			// A report filling vertically is never placed whole. The caller then descends into its
			// children, because a vertical group can break.
			if (aBox.Element is RptReport && aBox.Element.VExtAlign == RptAlign.Fill)
				return false;

			// PageBreak -2 forces a new page before the box. -1, or a box that cannot be split,
			// keeps the box whole and opens a new page only when it does not fit. A positive value
			// N keeps the first N children together. Zero lets the box split freely.
			if (aBox.PageBreak == RptSection.BreakUncond)
				NewPage();
			else if (aBox.PageBreak == RptSection.BreakAll || !CanBreak(aBox))
			{
				if (!IsFree(aBox.Height))
					NewPage();
			}
			else if (aBox.PageBreak != RptSection.BreakNone)
			{
				// Sums the heights of the first PageBreak children. For example, with PageBreak 2
				// and children 30 and 40 high, the page needs 70 free, or the box starts on a new
				// page.
				int lHeight = 0;
				int i;
				for (i = 0; i < aBox.PageBreak; i++)
					lHeight += aBox[i].Height;
				if(!IsFree(lHeight))
					NewPage();
			}

			// This is read again after any NewPage, so it reports whether the box fits on the page
			// that is now current.
			return IsFree(aBox.Height);
		}


		/// <summary>
		/// Paginates specified box into boxes that fit exactly on each page.
		/// </summary>
		/// <param name="aBox">The subject box.</param>
		protected virtual void PaginateBox(FmtBox aBox)
		{
			// Checked at every box, so an abort stops pagination at the next box. The last partial
			// page is still closed by PaginateBoxes.
			if (Aborted)
				return;
				

			BeginBox(aBox);
			try
			{
				bool lCanPaginate = CanPaginate(aBox);
				bool lBreak = CanBreak(aBox);
				int lBoxCount;

				// A box that does not fit but is a vertical group is split: each child is
				// paginated on its own, and each child may start a new page.
				if (!lCanPaginate && lBreak)
				{
					int i;
					for (i = 0; i < aBox.Count; i++)
						PaginateBox(aBox[i]);
					// This counts the split group itself, so NewPage sees the page as non-empty
					// after its children were placed.
					ffPageBoxesCount++;
				}
				else
				{
					ffCurrentPage.Add(aBox);
					lBoxCount = aBox.BoxCount;
					// BoxCount includes the box itself, which BeginBox has already counted in
					// ffProcessedBoxes only, hence the minus one there. Page content and progress
					// then both cover the whole subtree.
					ffPageBoxesCount = ffPageBoxesCount + lBoxCount;
					ffProcessedBoxes = ffProcessedBoxes + lBoxCount - 1;
					ffPageFreeHeight -= aBox.Height;
				}
			}
			finally
			{
				EndBox(aBox);
			}
		}

        // FIELDS -- PRIVATE
        private RptReport fReport;
		private FmtBox fBoxes;
		private FmtLengths fPageOffset;
		private FmtLengths fPageLengths;
		private int fTreeIndent;
		private RptMacroMapper fMacroMapper;
		private int fBoxCount;
		private int fFirstPageNumber;
		private FmtNotify fOnNotify;
		private List<FmtBox> fPages;
		private bool fAborted;
		private FmtState fState;
		private FmtFillStyle fFillStyle;
        private int ffPageNumber;
		private FmtBox ffCurrentPage;
		private RptGroup ffCurrentHeader;
		private RptGroup ffCurrentFooter;
		private FmtBox ffCurrentHeaderBox;
		private FmtBox ffCurrentFooterBox;
		private RptSection ffCurrentSection;
		private RptSection ffCurrentTable;

		private Stack<FmtBox> ffBoxStack;
		private int ffPageFreeHeight;
		private int ffProcessedBoxes;
		private int ffPageBoxesCount;
		private bool ffFillingLeftToRight;
        private string fLogFileNamePrefix;

        public RptReport Report => fReport;


        public RemObjects.Elements.RTL.DateTime ReportDate => fReport.DateTime;


        public int TreeIndent { get { return fTreeIndent; } set { fTreeIndent = value; } }


        public RptMacroMapper MacroMapper { get { return fMacroMapper; } set { fMacroMapper = value; } }


        /// <summary>Returns the acting fill style of the formatter.</summary>
        public FmtFillStyle FillStyle { get { return fFillStyle; } set { fFillStyle = value; } }


        /// <summary>Returns idle, making, formatting or paginating.</summary>
        public FmtState State { get { return fState; } set { fState = value; } }


        /// <summary>Returns page length.</summary>
        public FmtLengths PageLengths => fPageLengths;


        /// <summary>When aborted returns true.</summary>
        public bool Aborted { get { return fAborted; } set {  fAborted = value; } }


        /// <summary>Notifies when every next box is formatted or every next page is arranged and updates status bars.</summary>
        public FmtNotify OnNotify { get { return fOnNotify; } set {  fOnNotify = value; } }


        /// <summary>Returns the unformatted boxes of the formatter.</summary>
        public FmtBox Boxes => fBoxes;


        /// <summary>Returns the formatted boxes of the formatter.</summary>
        public List<FmtBox> Pages => fPages;


        /// <summary>Returns a specified page representing box of the formatter.</summary>
        /// <param name="aIdx">Zero-based index of the single page.</param>
        ///<returns>An FmtBox representing the page with the given index.</returns>
        [System.Runtime.CompilerServices.IndexerName("Page")]
        public FmtBox this[int aIdx] => fPages[aIdx];
            

        ///<returns>An int representing the number of pages in the pages list.</returns>
        public int PageCount => GetPageCount(); 


        /// <summary>Gets/sets the first page to be printed.</summary>
        public int FirstPageNumber { get { return fFirstPageNumber; } set {  fFirstPageNumber = value; } }


        ///<returns>The name of the file.</returns>
        public String LogFileNamePrefix { get { return fLogFileNamePrefix; } set {  fLogFileNamePrefix = value; } }

    }
}
