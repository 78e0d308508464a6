/*
 * Holds the settings that reports are formatted with: a software label, the model's file name, six
 * text styles (heading, section, table heading and three attribute kinds) and an optional font
 * name and size. One constructor fills in defaults from an optional model. The other starts from
 * those defaults and then takes every value from an existing format.
 */
using System;
using RemObjects.Elements.RTL; using String = System.String;

namespace DexiLibrary
{

   //TDexiReportFormat ---------------------------------------------------

   public class DexiReportFormat
   {
     private String fSoftware;
     private String fFileName;
     private GarneBex.RptFormatSettings fFormatHead;
     private GarneBex.RptFormatSettings fFormatSection;
     private GarneBex.RptFormatSettings fFormatTableHead;
     private GarneBex.RptFormatSettings fFormatAttLink;
     private GarneBex.RptFormatSettings fFormatAttBasic;
     private GarneBex.RptFormatSettings fFormatAttAggregate;

     private System.String fFontName;
     private Double fFontSize;

     /// <summary>
     /// File name is empty when aModel or its FileName is null; font name and size are left as null
     /// and 0.
     /// </summary>
     public DexiReportFormat(DexiModel aModel = null)
     {
       fSoftware = DexiString.DexSoftware;
       fFileName = aModel?.FileName ?? "";
       fFormatHead = new GarneBex.RptFormatSettings(null, 1.0) { Bold = true, SizeFactor = 1.2 };
       fFormatSection = new GarneBex.RptFormatSettings(null, 1) { Bold = true, SizeFactor = 1.1 };
       fFormatTableHead = new GarneBex.RptFormatSettings(null, 1.0) { Bold = true };
       fFormatAttLink = new GarneBex.RptFormatSettings(null, 1.0) { Bold = true, Italic = true };
       fFormatAttBasic = new GarneBex.RptFormatSettings(null, 1.0);
       fFormatAttAggregate = new GarneBex.RptFormatSettings(null, 1) { Bold = true };
       fFontName = null;
       fFontSize = 0;

     }  //constructor


     /// <summary>
     /// The defaults are built first, so a null aFormat still yields a usable format with aModel's
     /// file name. Otherwise every field, FileName included, is taken from aFormat, and aModel has
     /// no effect.
     /// </summary>
     public DexiReportFormat(DexiReportFormat aFormat, DexiModel aModel = null) : this(aModel)
     {
       if (aFormat == null)
         return;
       // Assigns each settings value from aFormat's properties rather than rebuilding it from the
       // defaults above.
       fSoftware = aFormat.Software;
       fFileName = aFormat.FileName;
       fFormatHead = aFormat.FormatHead;
       fFormatSection = aFormat.FormatSection;
       fFormatTableHead = aFormat.FormatTableHead;
       fFormatAttLink = aFormat.FormatAttLink;
       fFormatAttBasic = aFormat.FormatAttBasic;
       fFormatAttAggregate = aFormat.FormatAttAggregate;
       fFontName = aFormat.FontName;
       fFontSize = aFormat.FontSize;

     }  //constructor-copy


     public String Software {
       get => fSoftware;
       set => fSoftware = value;
     }


     public String FileName {
       get => fFileName;
       set => fFileName = value;
     }


     public GarneBex.RptFormatSettings FormatHead {
       get => fFormatHead;
       set => fFormatHead = value;
     }


     public GarneBex.RptFormatSettings FormatSection {
       get => fFormatSection;
       set => fFormatSection = value;
     }


     public GarneBex.RptFormatSettings FormatTableHead {
       get => fFormatTableHead;
       set => fFormatTableHead = value;
     }


     public GarneBex.RptFormatSettings FormatAttLink {
       get => fFormatAttLink;
       set => fFormatAttLink = value;
     }


     public GarneBex.RptFormatSettings FormatAttBasic {
       get => fFormatAttBasic;
       set => fFormatAttBasic = value;
     }


     public GarneBex.RptFormatSettings
       FormatAttAggregate {
       get => fFormatAttAggregate;
       set => fFormatAttAggregate = value;
     }


     public String FontName {
       get => fFontName;
       set => fFontName = value;
     }


     public Double FontSize {
       get => fFontSize;
       set => fFontSize = value;
     }


   }  //Class DexiReportFormat
}
