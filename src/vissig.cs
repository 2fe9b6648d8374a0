/*
 * Builds a SpreadsheetML (.xlsx) workbook by writing the package's XML parts into a temporary
 * folder and zipping that folder on Save. ExcelWorkbook owns the folder and deduplicating tables
 * of fonts, fills, borders, cell formats and shared strings, and each Add method returns a stable
 * zero-based index into its table. A worksheet is attached with AddWorksheet, which gives it a
 * 1-based Id, and then streams its own sheet file in a fixed order: CreateWorksheet, optional
 * WriteColumnWidths, WriteSheetDataBegin, WriteRow calls, WriteSheetDataEnd, CloseWorksheet. Rows
 * register strings and styles in the workbook as they are written, so every worksheet must be
 * finished before Save writes the styles, shared strings and relationship parts. Derived worksheet
 * classes add helpers that write DataTables and a standard No/Name/Notes table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Data;
using System.Globalization;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// Owns the temporary package folder and the shared style and string tables. Dispose deletes
    /// that folder, so dispose only after Save has produced the output file.
    /// </summary>
    public class ExcelWorkbook : IDisposable
    {
        /// <summary>
        /// Shared with worksheets through XmlSettings, so every part is written with the same
        /// indentation and newline handling.
        /// </summary>
        private XmlWriterSettings xmlSettings_ = null;
        /// <summary>
        /// A new NumberFormatInfo is culture-independent, so numbers written with it use '.' as the
        /// decimal separator whatever the thread culture is; worksheets reach it through
        /// NumberFormat.
        /// </summary>
        private NumberFormatInfo numberFormat_ = null;
        /// <summary>
        /// Index of the format built in CreateDefaultCellStyle; because it is the first format
        /// added, it is 0.
        /// </summary>
        private int defaultCellFormat_ = 0;
        /// <summary>
        /// Maps each distinct text to its shared-string entry: the entry's Id is the number cells
        /// store, and Count is how many cells use the text.
        /// </summary>
        private Dictionary<string, ExcelStringFormat> stringTable_ = new Dictionary<string,ExcelStringFormat>();
        /// <summary>
        /// Each style table maps a style to the index it got when first added; that index is what
        /// cell formats and cells refer to in styles.xml.
        /// </summary>
        private Dictionary<ExcelFillStyle, int> fillStyles_ = new Dictionary<ExcelFillStyle, int>();
        private Dictionary<ExcelFontStyle, int> fontStyles_ = new Dictionary<ExcelFontStyle, int>();
        private Dictionary<ExcelBorderStyle, int> borderStyles_ = new Dictionary<ExcelBorderStyle, int>();
        /// <summary>
        /// Cell formats hold font, fill and border indices taken from the three tables above.
        /// </summary>
        private Dictionary<ExcelCellFormat, int> cellFormats_ = new Dictionary<ExcelCellFormat, int>();
        private string tempLocation_ = string.Empty;
        /// <summary>
        /// Kept in the order added; a sheet's position plus one is its Id.
        /// </summary>
        private List<ExcelWorksheet> worksheets_ = new List<ExcelWorksheet>();

        /// <summary>
        /// Creates a uniquely named folder under the system temp path, with the subfolders the
        /// parts are later written into, then registers the default styles so that index 0 of every
        /// table exists before any cell uses it.
        /// </summary>
        public ExcelWorkbook()
        {
            tempLocation_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(tempLocation_, "_rels"));
            Directory.CreateDirectory(Path.Combine(tempLocation_, "docProps"));
            Directory.CreateDirectory(Path.Combine(tempLocation_, "xl"));
            Directory.CreateDirectory(Path.Combine(tempLocation_, "xl", "_rels"));
            Directory.CreateDirectory(Path.Combine(tempLocation_, "xl", "theme"));
            Directory.CreateDirectory(Path.Combine(tempLocation_, "xl", "worksheets"));

            xmlSettings_ = new XmlWriterSettings();
            xmlSettings_.Indent = true;
            xmlSettings_.IndentChars = "  ";
            // Entitize writes line breaks inside text and attributes as character references, so
            // multi-line cell text keeps its breaks instead of being normalized by readers.
            xmlSettings_.NewLineHandling = NewLineHandling.Entitize;
            numberFormat_ = new NumberFormatInfo();

            CreateDefaultCellStyle();
        }

        /// <summary>
        /// Recursively deletes the temporary folder and every part in it. Any later Save would
        /// fail, because the part writers need the deleted folders.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(tempLocation_, true);
        }

        /// <summary>
        /// Writes the remaining workbook-level parts from the tables as they stand now, then zips
        /// the folder into fileName. Strings and styles are captured at this point, so rows written
        /// after Save do not appear in the saved file. Returns true whenever it completes; failures
        /// surface as exceptions.
        /// </summary>
        public bool Save(string fileName)
        {
            //create the styles xml
            CreateStyles();

            //create the workbook and the worksheets
            CreateWorkbook();

            //create the content types
            CreateContentType();

            //create the shared workstrings
            CreateSharedStrings();

            //create the document properties
            CreateDocumentProperties();

            //create the zip infomation
            CompressedDirectory dir = new CompressedDirectory(tempLocation_);

            // Packs the whole temporary folder, including the sheet files that worksheets wrote
            // earlier, into the target file.
            dir.Compress(fileName);

            return true;
        }

        /// <summary>
        /// Adds the defaults in a fixed order so each gets index 0 in its table: Arial 10 black
        /// font, default borders, an empty fill (written as patternType none) and a cell format
        /// combining them. White is added second, so it takes fill index 1 and any later fill
        /// starts at 2.
        /// </summary>
        private void CreateDefaultCellStyle()
        {
            int fontStyle = AddFontStyle(new ExcelFontStyle("Arial", 10, Color.Black, false, false));
            int borderStyle = AddBorderStyle(new ExcelBorderStyle(ExcelCellBorders.Default));
            int fillStyle = AddFillStyle(new ExcelFillStyle(Color.Empty));
            AddFillStyle(new ExcelFillStyle(Color.White));
            defaultCellFormat_ = AddCellFormat(new ExcelCellFormat(borderStyle, fillStyle, fontStyle));
        }

        /// <summary>
        /// Writes [Content_Types].xml: default types for .rels and .xml files, an override for each
        /// fixed part, and one override per worksheet built from the same FileName the worksheet
        /// wrote to, so the two paths must match.
        /// </summary>
        private void CreateContentType()
        {
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "[Content_Types].xml"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");

                writer.WriteStartElement("Default");
                writer.WriteAttributeString("Extension", "rels");
                writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-package.relationships+xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Default");
                writer.WriteAttributeString("Extension", "xml");
                writer.WriteAttributeString("ContentType", "application/xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Override");
                writer.WriteAttributeString("PartName", "/docProps/app.xml");
                writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.extended-properties+xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Override");
                writer.WriteAttributeString("PartName", "/xl/workbook.xml");
                writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Override");
                writer.WriteAttributeString("PartName", "/xl/styles.xml");
                writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Override");
                writer.WriteAttributeString("PartName", @"/xl/sharedStrings.xml");
                writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml");
                writer.WriteEndElement();

                foreach (ExcelWorksheet worksheet in worksheets_)
                {
                    writer.WriteStartElement("Override");
                    writer.WriteAttributeString("PartName", "/xl/worksheets/" + worksheet.FileName);
                    writer.WriteAttributeString("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Writes the three parts that tie the package together: the root relationships,
        /// workbook.xml listing the sheets, and workbook.xml.rels mapping each sheet's relationship
        /// id to its file.
        /// </summary>
        private void CreateWorkbook()
        {
            //create the file that links the parts together
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "_rels", ".rels"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

                // These rIds are scoped to the root .rels file, so they do not clash with the rIds
                // used in workbook.xml.rels.
                writer.WriteStartElement("Relationship");
                writer.WriteAttributeString("Id", "rId2");
                writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties");
                writer.WriteAttributeString("Target", "docProps/app.xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Relationship");
                writer.WriteAttributeString("Id", "rId1");
                writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
                writer.WriteAttributeString("Target", "xl/workbook.xml");
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }

            //create the workbook.xml file
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "xl", "workbook.xml"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("workbook", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
                writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

                writer.WriteStartElement("sheets");

                // Counts how often each truncated name has appeared, so duplicates get a numbered
                // suffix. Three sheets named Data become Data, Data (1) and Data (2), because the
                // stored count is read before it is raised.
                Dictionary<String, int> sheetNames = new Dictionary<String, int>();
                foreach (ExcelWorksheet worksheet in worksheets_)
                {
                    writer.WriteStartElement("sheet");
                    //Use only the first 26 chars of the sheet name, otherwise the excel file fails to load.
                    String key = worksheet.Name.Substring(0, Math.Min(26, worksheet.Name.Length));
                    int count;
                    if (sheetNames.TryGetValue(key, out count))
                    {
                        sheetNames[key]++;
                        key = key + " (" + count.ToString() + ")";
                    }
                    else
                    {
                        sheetNames.Add(key, 1);
                    }
                    writer.WriteAttributeString("name", key);
                    // Both sheetId and r:id come from the worksheet Id, and the r:id must equal
                    // the rId written for that sheet in workbook.xml.rels below.
                    writer.WriteAttributeString("sheetId", worksheet.Id.ToString());
                    writer.WriteAttributeString("r", "id", null, "rId" + worksheet.Id.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }

            //create the workbook.xml.rels file
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "xl", "_rels", "workbook.xml.rels"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

                // Tracks the highest sheet Id so that shared strings and styles take the next two
                // ids. With three sheets they become rId4 and rId5.
                int maxRelationshipID = 0;
                foreach (ExcelWorksheet worksheet in worksheets_)
                {
                    writer.WriteStartElement("Relationship");
                    writer.WriteAttributeString("Id", "rId" + worksheet.Id.ToString((IFormatProvider)numberFormat_));
                    writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet");
                    writer.WriteAttributeString("Target", "worksheets/" + worksheet.FileName);
                    writer.WriteEndElement();
                    if (maxRelationshipID < worksheet.Id)
                    {
                        maxRelationshipID = worksheet.Id;
                    }
                }

                writer.WriteStartElement("Relationship");
                writer.WriteAttributeString("Id", "rId" + (maxRelationshipID + 1).ToString((IFormatProvider)numberFormat_));
                writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings");
                writer.WriteAttributeString("Target", "sharedStrings.xml");
                writer.WriteEndElement();

                writer.WriteStartElement("Relationship");
                writer.WriteAttributeString("Id", "rId" + (maxRelationshipID + 2).ToString((IFormatProvider)numberFormat_));
                writer.WriteAttributeString("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles");
                writer.WriteAttributeString("Target", "styles.xml");
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Writes each entry of stringTable_ as an si element. count is the total number of cell
        /// references (the sum of all Count fields) and uniqueCount is the number of distinct
        /// strings. The elements follow the dictionary's enumeration order, and cells point at them
        /// by the Id assigned on insertion.
        /// </summary>
        private void CreateSharedStrings()
        {
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "xl", "sharedStrings.xml"), xmlSettings_))
            {
                writer.WriteStartDocument();

                int sharedStringsCount = 0;
                foreach (KeyValuePair<string, ExcelStringFormat> entry in stringTable_)
                {
                    sharedStringsCount += entry.Value.Count;
                }
                writer.WriteStartElement("sst", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
                writer.WriteAttributeString("count", sharedStringsCount.ToString(numberFormat_));
                writer.WriteAttributeString("uniqueCount", stringTable_.Count.ToString(numberFormat_));

                foreach (KeyValuePair<string, ExcelStringFormat> entry in stringTable_)
                {
                    writer.WriteStartElement("si");
                    writer.WriteElementString("t", entry.Key);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }


        /// <summary>
        /// Created this work around in order to write the styles in the correct order.
        /// Don't understand why the order is important but excelfiles where created in windows exel 2007
        /// is not opening any more. All other samples looked ok, so it seems this solution works.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="styles"></param>
        /// <returns>a list of key value pairs order by the value</returns>
        private List<KeyValuePair<T, int>> SortStyleList<T>(Dictionary<T, int> styles)
        {
            List<KeyValuePair<T, int>> sortedList = new List<KeyValuePair<T, int>>();

            sortedList.AddRange(styles);

            // Sorting by the stored index makes each style's position in the written list equal to
            // the index its Add method returned. The fontId, fillId and borderId attributes and a
            // cell's s value locate styles by that position.
            sortedList.Sort(delegate(KeyValuePair<T, int> lhs, KeyValuePair<T, int> rhs)
                            {
                                return lhs.Value.CompareTo(rhs.Value);
                            }
                        );
            return sortedList;
        }


        /// <summary>
        /// Writes styles.xml: fonts, fills and borders in index order, one base xf, the registered
        /// cell formats as cellXfs, and empty dxfs and table style lists. A format's position in
        /// cellXfs is the s value cells carry, so its order must match the indices from
        /// AddCellFormat.
        /// </summary>
        private void CreateStyles()
        {
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "xl", "styles.xml"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("styleSheet", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");

                //write font styles
                writer.WriteStartElement("fonts");
                // The count comes from the same dictionary that is iterated, so it equals the
                // number of elements written.
                writer.WriteAttributeString("count", fontStyles_.Count.ToString((IFormatProvider)numberFormat_));

                foreach (KeyValuePair<ExcelFontStyle, int> currentFontStyle in SortStyleList(fontStyles_))
                {
                    writer.WriteStartElement("font");

                    writer.WriteStartElement("sz");
                    writer.WriteAttributeString("val", currentFontStyle.Key.Size.ToString((IFormatProvider)numberFormat_));
                    writer.WriteEndElement();

                    writer.WriteStartElement("name");
                    writer.WriteAttributeString("val", currentFontStyle.Key.Font);
                    writer.WriteEndElement();

                    // Bold and italic are written as empty b and i elements only when set; a
                    // missing element means off.
                    if (currentFontStyle.Key.Bold)
                    {
                        writer.WriteElementString("b", null);
                    }

                    if (currentFontStyle.Key.Italic)
                    {
                        writer.WriteElementString("i", null);
                    }

                    writer.WriteStartElement("color");
                    writer.WriteAttributeString("rgb", ToExcelColor(currentFontStyle.Key.Color));
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                //write the fill styles
                writer.WriteStartElement("fills");
                writer.WriteAttributeString("count", fillStyles_.Count.ToString((IFormatProvider)numberFormat_));

                foreach (KeyValuePair<ExcelFillStyle, int> fillStyle in SortStyleList(fillStyles_))
                {
                    writer.WriteStartElement("fill");
                    writer.WriteStartElement("patternFill");

                    // Color.Empty marks the no-fill case and gets pattern none with no colour. Any
                    // other colour becomes a solid fill with that foreground colour.
                    if (fillStyle.Key.Color == Color.Empty)
                    {
                        writer.WriteAttributeString("patternType", "none");
                    }
                    else
                    {
                        writer.WriteAttributeString("patternType", "solid");

                        writer.WriteStartElement("fgColor");
                        writer.WriteAttributeString("rgb", ToExcelColor(fillStyle.Key.Color));
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                //write the borders
                writer.WriteStartElement("borders");
                writer.WriteAttributeString("count", borderStyles_.Count.ToString((IFormatProvider)numberFormat_));

                foreach (KeyValuePair<ExcelBorderStyle, int> border in SortStyleList(borderStyles_))
                {
                    writer.WriteStartElement("border");

                    // Each side element is always written, as an empty element when its flag is
                    // clear; a set flag adds a thin line with a colour. Flags are tested bit by
                    // bit, so one style can combine several sides.
                    writer.WriteStartElement("left");
                    if ((border.Key.Borders & ExcelCellBorders.Left) == ExcelCellBorders.Left)
                    {
                        writer.WriteAttributeString("style", "thin");
                        writer.WriteStartElement("color");
                        writer.WriteAttributeString("indexed", "64");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("right");
                    if ((border.Key.Borders & ExcelCellBorders.Right) == ExcelCellBorders.Right)
                    {
                        writer.WriteAttributeString("style", "thin");
                        writer.WriteStartElement("color");
                        writer.WriteAttributeString("rgb", "FF000000");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("top");
                    if ((border.Key.Borders & ExcelCellBorders.Top) == ExcelCellBorders.Top)
                    {
                        writer.WriteAttributeString("style", "thin");
                        writer.WriteStartElement("color");
                        writer.WriteAttributeString("rgb", "FF000000");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("bottom");
                    if ((border.Key.Borders & ExcelCellBorders.Bottom) == ExcelCellBorders.Bottom)
                    {
                        writer.WriteAttributeString("style", "thin");
                        writer.WriteStartElement("color");
                        writer.WriteAttributeString("rgb", "FF000000");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    //no dignonal borders at this time
                    writer.WriteElementString("diagonal", null);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                //Write the base style
                writer.WriteStartElement("cellStyleXfs");
                writer.WriteAttributeString("count", "1");
                writer.WriteStartElement("xf");
                writer.WriteAttributeString("numFmtId", "0");
                writer.WriteAttributeString("fontId", "0");
                writer.WriteAttributeString("fillId", "0");
                writer.WriteAttributeString("borderId", "0");
                writer.WriteEndElement();
                writer.WriteEndElement();

                //write the cell styles
                writer.WriteStartElement("cellXfs");
                writer.WriteAttributeString("count", cellFormats_.Count.ToString((IFormatProvider)numberFormat_));

                foreach (KeyValuePair<ExcelCellFormat, int> cellFormat in SortStyleList(cellFormats_))
                {
                    writer.WriteStartElement("xf");
                    // numFmtId 0 is the built-in General number format, so no format here carries
                    // a number format of its own.
                    writer.WriteAttributeString("numFmtId", "0");
                    writer.WriteAttributeString("fontId", cellFormat.Key.FontStyle.ToString((IFormatProvider)numberFormat_));
                    writer.WriteAttributeString("fillId", cellFormat.Key.FillStyle.ToString((IFormatProvider)numberFormat_));
                    writer.WriteAttributeString("borderId", cellFormat.Key.BorderStyle.ToString((IFormatProvider)numberFormat_));
                    writer.WriteAttributeString("xfId", "0");

                    // The alignment child is written only when the alignment differs from General.
                    // The default branch is reached only for enum values not listed above.
                    if (cellFormat.Key.Alignment != ExcelHorizontalAlignment.General)
                    {
                        writer.WriteStartElement("alignment");

                        switch (cellFormat.Key.Alignment)
                        {
                            case ExcelHorizontalAlignment.Center:
                                writer.WriteAttributeString("horizontal", "center");
                                break;
                            case ExcelHorizontalAlignment.Distributed:
                                writer.WriteAttributeString("horizontal", "distributed");
                                break;
                            case ExcelHorizontalAlignment.Fill:
                                writer.WriteAttributeString("horizontal", "fill");
                                break;
                            case ExcelHorizontalAlignment.Left:
                                writer.WriteAttributeString("horizontal", "left");
                                break;
                            case ExcelHorizontalAlignment.Justify:
                                writer.WriteAttributeString("horizontal", "justify");
                                break;
                            case ExcelHorizontalAlignment.Right:
                                writer.WriteAttributeString("horizontal", "right");
                                break;
                            default:
                                writer.WriteAttributeString("horizontal", "general");
                                break;
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                //write the base cell settings
                writer.WriteStartElement("cellStyles");
                writer.WriteAttributeString("count", "1");
                writer.WriteStartElement("cellStyle");
                writer.WriteAttributeString("name", "Standard");
                writer.WriteAttributeString("xfId", "0");
                writer.WriteAttributeString("builtinId", "0");
                writer.WriteEndElement();
                writer.WriteEndElement();

                //write an empty dfx style
                writer.WriteStartElement("dxfs");
                writer.WriteAttributeString("count", "0");
                writer.WriteEndElement();

                writer.WriteStartElement("tableStyles");
                writer.WriteAttributeString("count", "0");
                writer.WriteAttributeString("defaultTableStyle", "TableStyleMedium9");
                writer.WriteAttributeString("defaultPivotStyle", "PivotStyleLight16");
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Takes the string from ColorUtils.ToColorString and drops its first character, giving the
        /// rgb value written into font and fill colour attributes.
        /// </summary>
        private string ToExcelColor(Color color)
        {
            return ColorUtils.ToColorString(color, false).Substring(1);
        }

        /// <summary>
        /// Writes docProps/app.xml with the application name and the sheet list. HeadingPairs pairs
        /// the label Worksheets with the sheet count, and TitlesOfParts lists every sheet Name as
        /// stored, without the truncation or suffixes used in workbook.xml.
        /// </summary>
        private void CreateDocumentProperties()
        {
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(tempLocation_, "docProps", "app.xml"), xmlSettings_))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Properties", "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties");
                writer.WriteAttributeString("xmlns", "vt", null, "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");

                writer.WriteElementString("TotalTime", "0");
                writer.WriteElementString("Application", "DRAVOLIA Vision Vissig");
                writer.WriteElementString("DocSecurity", "0");
                writer.WriteElementString("ScaleCrop", "false");

                // The heading count and the TitlesOfParts vector size both use this string, so
                // they equal the number of names the loop writes.
                string worksheetCountString = worksheets_.Count.ToString((IFormatProvider)numberFormat_);
                writer.WriteStartElement("HeadingPairs");

                writer.WriteStartElement("vt", "vector", null);
                writer.WriteAttributeString("size", "2");
                writer.WriteAttributeString("baseType", "variant");

                writer.WriteStartElement("vt", "variant", null);
                writer.WriteElementString("vt", "lpstr", null, "Worksheets");
                writer.WriteEndElement();

                writer.WriteStartElement("vt", "variant", null);
                writer.WriteElementString("vt", "i4", null, worksheetCountString);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("TitlesOfParts");

                writer.WriteStartElement("vt", "vector", null);
                writer.WriteAttributeString("size", worksheetCountString);
                writer.WriteAttributeString("baseType", "lpstr");

                foreach (ExcelWorksheet worksheet in worksheets_)
                {
                    writer.WriteElementString("vt", "lpstr", null, worksheet.Name);
                }

                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteElementString("Company", "");
                writer.WriteElementString("LinksUpToDate", "false");
                writer.WriteElementString("SharedDoc", "false");
                writer.WriteElementString("HyperlinksChanged", "false");
                writer.WriteElementString("AppVersion", "1.5000");

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Joins a date part and a time part with T and appends Z. The value is not converted here,
        /// so the caller must pass a UTC time for the Z to be accurate.
        /// </summary>
        private string ToW3CDTF(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd") + 'T' + dateTime.ToString("HH:mm:ss") + 'Z';
        }

        /// <summary>
        /// Gets the ExcelStringFormat object assoiated with the text
        /// </summary>
        ///
        /// <param name="text">
        /// A <see cref="System.String"/>
        /// </param>
        ///
        /// <returns>
        /// A <see cref="ExcelStringFormat"/>
        /// </returns>
        public ExcelStringFormat AddSharedString(string text)
        {
            // On a miss, creates an entry whose Id is the current table size, so ids run 0, 1, 2
            // in insertion order. Every call, for a new or a repeated text, adds one to Count,
            // which CreateSharedStrings sums. A null text is rejected by the dictionary with an
            // ArgumentNullException.
            ExcelStringFormat shared;
            if (!stringTable_.TryGetValue(text, out shared))
            {
                shared = new ExcelStringFormat(stringTable_.Count);
                stringTable_.Add(text, shared);
            }
            shared.Count++;
            return shared;
        }

        /// <summary>
        /// Gets the index of the font.
        /// </summary>
        /// <param name="style">The font style to get the index for.</param>
        /// <returns>The index of the font.</returns>
        public int AddFontStyle(ExcelFontStyle style)
        {
            // A style already in the table returns its existing index; otherwise it gets the
            // current count as its index, so indices are dense and start at 0. Whether two styles
            // count as the same depends on the style type's equality.
            int result;
            if (!fontStyles_.TryGetValue(style, out result))
            {
                result = fontStyles_.Count;
                fontStyles_.Add(style, result);
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the border.
        /// </summary>
        /// <param name="style">The border style to get the index for.</param>
        /// <returns>The index of the border.</returns>
        public int AddBorderStyle(ExcelBorderStyle style)
        {
            // Same lookup-or-append scheme as AddFontStyle, applied to borders.
            int result;
            if (!borderStyles_.TryGetValue(style, out result))
            {
                result = borderStyles_.Count;
                borderStyles_.Add(style, result);
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the fill.
        /// </summary>
        /// <param name="style">The fill style to get the index for.</param>
        /// <returns>The index of the fill.</returns>
        public int AddFillStyle(ExcelFillStyle style)
        {
            // Same lookup-or-append scheme as AddFontStyle; CreateDefaultCellStyle has already
            // used indices 0 and 1.
            int result;
            if (!fillStyles_.TryGetValue(style, out result))
            {
                result = fillStyles_.Count;
                fillStyles_.Add(style, result);
            }

            return result;
        }

        /// <summary>
        /// Gets the index of the cell format.
        /// </summary>
        /// <param name="format">The cell format to get the index for.</param>
        /// <returns>The index of the cell format.</returns>
        public int AddCellFormat(ExcelCellFormat format)
        {
            // Same lookup-or-append scheme. The returned index is the s value a cell writes, and
            // index 0 is the default format.
            int result;
            if (!cellFormats_.TryGetValue(format, out result))
            {
                result = cellFormats_.Count;
                cellFormats_.Add(format, result);
            }

            return result;
        }

        /// <summary>
        /// Lets worksheets format numbers with the same culture-independent settings as the
        /// workbook parts.
        /// </summary>
        public NumberFormatInfo NumberFormat
        {
            get
            {
                return numberFormat_;
            }
        }

        public XmlWriterSettings XmlSettings
        {
            get
            {
                return xmlSettings_;
            }
        }

        /// <summary>
        /// Worksheets write their sheet files below this folder, so they end up in the zip.
        /// </summary>
        public string TempLocation
        {
            get
            {
                return tempLocation_;
            }
        }

        public int WorksheetCount
        {
            get
            {
                return worksheets_.Count;
            }
        }

        /// <summary>
        /// Appends the sheet and gives it an Id equal to the new count, so the first sheet is 1 and
        /// writes sheet1.xml. This must run before the worksheet's CreateWorksheet, which needs the
        /// workbook's folder and settings.
        /// </summary>
        public void AddWorksheet(ExcelWorksheet worksheet)
        {
            worksheets_.Add(worksheet);
            worksheet.SetWorkbook(this, worksheets_.Count);
        }

    }

    /// <summary>
    /// Streams one worksheet file. state_ enforces the order of parts: 1 after CreateWorksheet,
    /// when cols are allowed; 2 inside sheetData, when rows are allowed; 3 after sheetData is
    /// closed. Dispose closes a writer that is still open.
    /// </summary>
    public class ExcelWorksheet : IDisposable
    {
        private ExcelWorkbook workbook_ = null;
        /// <summary>
        /// Non-null while the sheet file is open; CreateWorksheet refuses to open a second one.
        /// </summary>
        private XmlWriter writer_ = null;
        private int id_ = 0;
        private string name_ = null;
        private int state_ = 0;
        /// <summary>
        /// Turns each cell value into text and a style index; it can be replaced through
        /// CellFormatter.
        /// </summary>
        private ExcelCellFormatter cellFormatter_ = new ExcelCellFormatter();

        public ExcelWorksheet(string name)
        {
            name_ = name;
        }

        /// <summary>
        /// Called by ExcelWorkbook.AddWorksheet; the id decides the file name and the relationship
        /// ids.
        /// </summary>
        public void SetWorkbook(ExcelWorkbook workbook, int id)
        {
            workbook_ = workbook;
            id_ = id;
        }

        /// <summary>
        /// Derived from Id, so it reads sheet0.xml until the sheet is added to a workbook.
        /// </summary>
        public string FileName
        {
            get
            {
                return "sheet" + id_.ToString() + ".xml";
            }
        }

        public int Id
        {
            get
            {
                return id_;
            }
        }

        public string Name
        {
            get
            {
                return name_;
            }
            set
            {
                name_ = value;
            }
        }

        /// <summary>
        /// Opens sheetN.xml in the workbook's worksheets folder and writes the root element with
        /// the relationships namespace. If a writer is already open it returns false and changes
        /// nothing; otherwise XmlWriter.Create either returns a writer or throws, so the result is
        /// true.
        /// </summary>
        public bool CreateWorksheet()
        {
            if (writer_ != null)
            {
                return false;
            }

            writer_ = XmlWriter.Create(Path.Combine(workbook_.TempLocation, "xl", "worksheets", FileName), workbook_.XmlSettings);

            writer_.WriteStartDocument();
            writer_.WriteStartElement("worksheet", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
            writer_.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

            state_ = 1;

            return writer_ != null;
        }

        /// <summary>
        /// Needs an open writer from CreateWorksheet. Any cols must be written before this call,
        /// because WriteColumnWidths rejects state 2.
        /// </summary>
        public void WriteSheetDataBegin()
        {
            writer_.WriteStartElement("sheetData");
            state_ = 2;
        }

        /// <summary>
        /// Writes a cols block. A zero width writes no col element, a negative width asks for best
        /// fit, and a positive width is written as a custom width with the workbook's number
        /// format, so 12.5 is written as width 12.5 with customWidth 1. It must come after
        /// CreateWorksheet and before WriteSheetDataBegin, because SpreadsheetML places cols ahead
        /// of sheetData.
        /// </summary>
        public void WriteColumnWidths(float[] colWidths)
        {

            if (state_ != 1)
            {
                throw new Exception(Translator.Translate("The cols section is not allowed at this position in the document."));
            }

            int i = 1;
            writer_.WriteStartElement("cols");
            foreach (float width in colWidths)
            {
                if (width != 0)
                {
                    string compareString = i.ToString(workbook_.NumberFormat);
                    writer_.WriteStartElement("col");
                    writer_.WriteAttributeString("min", compareString);
                    writer_.WriteAttributeString("max", compareString);
                    if (width < 0)
                    {
                        writer_.WriteAttributeString("bestFit", "1");
                    }
                    else
                    {
                        writer_.WriteAttributeString("width", width.ToString((IFormatProvider)workbook_.NumberFormat));
                        writer_.WriteAttributeString("customWidth", "1");
                    }
                    writer_.WriteEndElement();
                    i++;
                }
            }
            writer_.WriteEndElement();
        }

        /// <summary>
        /// Closes sheetData; CloseWorksheet then closes the root element.
        /// </summary>
        public void WriteSheetDataEnd()
        {
            writer_.WriteEndElement();
            state_ = 3;
        }

        /// <summary>
        /// Writes one row at rowNumber and advances rowNumber by one, even for an empty row, which
        /// leaves a gap. rowData is enumerated twice, first to count cells for spans, so it must
        /// yield the same items both times. A three-item row 5 gets cells A5, B5 and C5 and spans
        /// 1:3.
        /// </summary>
        public void WriteRow(ref int rowNumber, IEnumerable<object> rowData)
        {
            if (state_ != 2)
            {
                throw new Exception(Translator.Translate("You are not in the sheetData section of the worksheet."));
            }

            //count the columns
            int columns = 0;
            foreach (object o in rowData)
            {
                columns++;
            }
            if (columns == 0)
            {
                rowNumber++;
                return;
            }

            string rowNumberString = rowNumber.ToString((IFormatProvider)workbook_.NumberFormat);
            string colLetter = "A";
            writer_.WriteStartElement("row");
            writer_.WriteAttributeString("r", rowNumberString);
            writer_.WriteAttributeString("spans", "1:" + columns.ToString((IFormatProvider)workbook_.NumberFormat));

            // columns is reused as the 1-based column index passed to the formatter.
            columns = 1;
            foreach (object obj in rowData)
            {
                writer_.WriteStartElement("c");
                writer_.WriteAttributeString("r", colLetter + rowNumberString);

                // formatting objects can either return a formatted string value (if the formatter can handle
                // the type of the object), or an unformated string value. In case there's an unformatted
                // value, the exporter adds the unformatted value to the shared string table, otherwise it just
                // writes out the string.
                string s;
                int styleIndex;
                // The formatter may register styles in the workbook and returns their style index;
                // index 0 is the default format and is left implicit.
                bool outputFormattedValue = cellFormatter_.FormatCell(workbook_, rowNumber, columns, obj, out styleIndex, out s);
                if (styleIndex != 0)
                {
                    // write the style in case there's any (styleIndex must not be 0)
                    writer_.WriteAttributeString("s", styleIndex.ToString((IFormatProvider)workbook_.NumberFormat));
                }

                // A null or empty string leaves the cell without a v element, giving an empty cell
                // that can still carry a style.
                if (!string.IsNullOrEmpty(s))
                {
                    if (outputFormattedValue)
                    {
                        writer_.WriteElementString("v", s);
                    }
                    else
                    {
                        // The cell stores the shared string's Id with type s, and each call raises
                        // that entry's usage count.
                        ExcelStringFormat formattedString = workbook_.AddSharedString(s);
                        writer_.WriteAttributeString("t", "s");
                        writer_.WriteElementString("v", formattedString.Id.ToString((IFormatProvider)workbook_.NumberFormat));
                    }
                }

                writer_.WriteEndElement();

                colLetter = IncrementColumn(colLetter);
                columns++;
            }
            writer_.WriteEndElement();

            rowNumber++;
        }

        /// <summary>
        /// Nulls are replaced with empty strings, so both cells are always present and the row
        /// spans 1:2.
        /// </summary>
        public void WriteRowWithTwoColumns(ref int rowNumber, object col1, object col2)
        {
            List<object> rowData = new List<object>();
            rowData.Add(col1 == null ? "" : col1);
            rowData.Add(col2 == null ? "" : col2);
            WriteRow(ref rowNumber, rowData);
        }

        /// <summary>
        /// Generic way to output name and id of a BaseObject
        /// </summary>
        public void WriteNameAndId(ref int row, BaseObject obj)
        {
            // Writes two rows: a translated Name label with the object's name, then a No label
            // with its Id, each advancing row.
            WriteRowWithTwoColumns(ref row, Translator.Translate("Name") + ":", obj.Name);
            WriteRowWithTwoColumns(ref row, Translator.Translate("No") + ":", obj.Id);
        }


        /// <summary>
        /// Generic way to output a list of objects with a heading
        /// </summary>
        public void WriteList(ICollection<BaseObject> objects, string name, ref int row)
        {
            // An empty collection writes nothing. Otherwise it writes the heading in column A,
            // each name in column B on its own row, then skips one row. For two objects starting
            // at row 3: heading at 3, names at 4 and 5, and row ends at 7.
            if (objects.Count > 0)
            {
                WriteRowWithTwoColumns(ref row, name, null);
                foreach (BaseObject obj in objects)
                {
                    WriteRowWithTwoColumns(ref row, null, obj.Name);
                }
                row++;
            }
        }


        protected string IncrementColumn(string column)
        {
            // Compute the new column identifier by incrementing the last "digit".
            // A single "Z" is extended to "AA"; otherwise an overflow of the last
            // "digit" increments the first one.

            char[] chars = column.ToCharArray();
            // B becomes C and Z becomes AA. AZ becomes BA, because the last letter is reset to A
            // and the first letter is incremented.
            chars[chars.Length - 1]++;
            if (chars[chars.Length - 1] > 'Z')
            {
                if (chars.Length == 1)
                {
                    return "AA";
                }
                chars[chars.Length - 1] = 'A';
                chars[0]++;
            }
            return new string(chars);
        }

        /// <summary>
        /// Ends the innermost open element, which is the worksheet root once WriteSheetDataEnd has
        /// run, then flushes and releases the writer. Clearing writer_ makes Dispose skip it and
        /// lets CreateWorksheet open the file again.
        /// </summary>
        public void CloseWorksheet()
        {
            writer_.WriteEndElement();
            writer_.Flush();
            writer_.Close();
            writer_ = null;
        }

        protected ExcelWorkbook Workbook
        {
            get
            {
                return workbook_;
            }
            set
            {
                workbook_ = value;
            }
        }

        /// <summary>
        /// This defines how a cell is formatted. Assing a new ExcelCellFormatter to this property
        /// if you wish to change how the cells are exported.
        /// </summary>
        public ExcelCellFormatter CellFormatter
        {
            get
            {
                return cellFormatter_;
            }
            set
            {
                cellFormatter_ = value;
            }
        }

        #region IDisposable Members

        // make sure, the ExcelWorksheet is properly disposed of when the using() ends
        public void Dispose()
        {
            // Only an open writer is closed, so disposing after CloseWorksheet does nothing.
            if (writer_ != null)
            {
                CloseWorksheet();
            }
        }

        #endregion
    }
    /// <summary>
    /// Adds helpers that write a DataTable row by row through WriteRow.
    /// </summary>
    public class DataTableExcelWorkSheet : ExcelWorksheet
    {
        public DataTableExcelWorkSheet(string name) : base(name)
        {
        }

        /// <summary>
        /// Writes an optional title row with TableName, always skips one row, then writes a header
        /// row of column names and one row per DataRow with its ItemArray in column order. Starting
        /// at row 1 with a named table: title at 1, blank at 2, header at 3, data from 4. Without a
        /// name, the blank is row 1 and the header row 2. It must be called inside sheetData.
        /// </summary>
        public void WriteTable(DataTable table, ref int row)
        {
            List<object> rowData = new List<object>();
            if (table.TableName != "")
            {
                WriteRowWithTwoColumns(ref row, table.TableName, null);
            }
            row++;
            foreach (DataColumn column in table.Columns)
            {
                rowData.Add(column.ColumnName);
            }
            this.WriteRow(ref row, rowData);

            foreach (DataRow dataRow in table.Rows)
            {
                // A fresh list for each row keeps earlier rows' values out of the current one.
                rowData = new List<object>();
                rowData.AddRange(dataRow.ItemArray);
                this.WriteRow(ref row, rowData);
            }
        }

        /// <summary>
        /// Maps the flag to the text that Translator.DoBalanceTranslation returns for yes or no.
        /// </summary>
        public string GetEpicsBoolString(bool boolValue)
        {
            if (boolValue)
            {
                return Translator.DoBalanceTranslation("yes");
            }
            else
            {
                return Translator.DoBalanceTranslation("no");
            }
        }
    }
    /// <summary>
    /// Builds and writes the common three-column table of No, Name and Notes.
    /// </summary>
    public class StandardTableExcelWorkSheet : DataTableExcelWorkSheet
    {
        public StandardTableExcelWorkSheet(string name) : base(name)
        {
        }

        public void WriteStandardTable(DataTable table)
        {
            // Always starts at row 1, so the table is meant to be the sheet's only content.
            int row = 1;
            WriteTable(table, ref row);
        }

        public DataTable GetStandardTable(string name)
        {
            // The table is empty and has translated headers; No is typed int and Name and Notes
            // are strings, matching the order used by FillStandardRowEntries.
            DataTable outputTable = new DataTable(name);
            outputTable.Columns.Add(new DataColumn(Translator.Translate("No"), typeof(int)));
            outputTable.Columns.Add(new DataColumn(Translator.Translate("Name"), typeof(string)));
            outputTable.Columns.Add(new DataColumn(Translator.Translate("Notes"), typeof(string)));
            return outputTable;
        }

        public void FillStandardRowEntries(object[] rowEntries, BaseObject baseObject)
        {
            // rowEntries needs at least three slots; any slots beyond the third are left
            // untouched.
            rowEntries[0] = baseObject.Id;
            rowEntries[1] = baseObject.Name;
            rowEntries[2] = baseObject.Notes;
        }

        public void FillStandardColumnWidths(float[] columnWidths)
        {
            // Widths for No, Name and Notes, in that order. Later entries keep whatever the caller
            // set, and a remaining 0 writes no col element in WriteColumnWidths.
            columnWidths[0] = 20;
            columnWidths[1] = 25;
            columnWidths[2] = 100;
        }
    }
}
