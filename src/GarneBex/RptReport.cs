namespace GarneBex
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// The root of a report: a vertical group of sections and other elements, with a header and a
  /// footer that the formatter repeats on every page.
  /// </summary>
  public class RptReport : RptVerticalGroup
  {
    private RptGroup fHeader;
    private RptGroup fFooter;
    private RemObjects.Elements.RTL.DateTime fDateTime;
    private Int32 fSectionBreak;

    /// <summary>
    /// Header and footer start as empty vertical groups, the date is the time of creation, and
    /// sections are not moved to a new page unless SectionBreak says so. The report fills the page
    /// vertically, so the formatter paginates it by its parts even when it is shorter than a page.
    /// </summary>
    public RptReport() : base(null)
    {
      VExtAlign = RptAlign.Fill;
      fHeader = new RptVerticalGroup();
      fFooter = new RptVerticalGroup();
      fDateTime = RemObjects.Elements.RTL.DateTime.UtcNow;
      fSectionBreak = RptSection.BreakNone;
    }

    public RptGroup Header { get { return fHeader; } }
    public RptGroup Footer { get { return fFooter; } }
    public RemObjects.Elements.RTL.DateTime DateTime { get { return fDateTime; } set { fDateTime = value; } }

    /// <summary>
    /// Page break option given to new report sections (one of the RptSection.Break constants).
    /// </summary>
    public Int32 SectionBreak { get { return fSectionBreak; } set { fSectionBreak = value; } }
  }

  /// <summary>
  /// A string made of parts, such as a scale with its values; AsString joins the parts.
  /// </summary>
  public class CompositeString : List<String>
  {
    public String AsString { get { return String.Concat(this); } }
  }
}
