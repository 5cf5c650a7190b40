// Stand-in for the Calabonga.Xml.Exports library (not served): a small writer of Excel 2003 XML
// (SpreadsheetML) workbooks with only the members the web page's export calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Calabonga.Xml.Exports
{
    public class DocumentProperties
    {
        public string Author { get; set; }
        public DateTime Created { get; set; }
        public string LastAutor { get; set; }
        public string Version { get; set; }
    }

    public class ExcelWorkbook
    {
        public int ActiveSheet { get; set; }
        public bool DisplayInkNotes { get; set; }
        public int FirstVisibleSheet { get; set; }
        public bool ProtectStructure { get; set; }
        public int WindowHeight { get; set; }
        public int WindowTopX { get; set; }
        public int WindowTopY { get; set; }
        public int WindowWidth { get; set; }
    }

    public class Font
    {
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public string Color { get; set; }
    }

    public class Style
    {
        public Style(string uniqueName)
        {
            UniqueName = uniqueName;
            Font = new Font();
        }

        public string UniqueName { get; private set; }
        public Font Font { get; private set; }
    }

    public class Worksheet
    {
        class Cell
        {
            public int Column;
            public object Value;
            public string Formula;
            public uint MergeAcross;
            public string StyleId;
            public uint MergeDown;
            public int Index;
        }

        readonly SortedDictionary<int, SortedDictionary<int, Cell>> rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();

        public Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void AddCell(int row, int column, object value, uint mergeAcross, string styleId, uint mergeDown, int index)
        {
            AddCell(row, column, value, null, mergeAcross, styleId, mergeDown, index);
        }

        /// <summary>
        /// Puts a value (or a formula) at the zero-based row and column; index, if not 0, is the
        /// cell's own one-based column index in the sheet.
        /// </summary>
        public void AddCell(int row, int column, object value, string formula, uint mergeAcross, string styleId, uint mergeDown, int index)
        {
            SortedDictionary<int, Cell> cells;
            if (!rows.TryGetValue(row, out cells))
            {
                rows[row] = cells = new SortedDictionary<int, Cell>();
            }
            cells[column] = new Cell { Column = column, Value = value, Formula = formula, MergeAcross = mergeAcross, StyleId = styleId, MergeDown = mergeDown, Index = index };
        }

        internal void Write(XmlWriter xml)
        {
            xml.WriteStartElement("", "Worksheet", Workbook.Ss);
            xml.WriteAttributeString("ss", "Name", Workbook.Ss, Name);
            xml.WriteStartElement("", "Table", Workbook.Ss);
            foreach (KeyValuePair<int, SortedDictionary<int, Cell>> row in rows)
            {
                xml.WriteStartElement("", "Row", Workbook.Ss);
                xml.WriteAttributeString("ss", "Index", Workbook.Ss, (row.Key + 1).ToString(CultureInfo.InvariantCulture));
                foreach (Cell cell in row.Value.Values)
                {
                    xml.WriteStartElement("", "Cell", Workbook.Ss);
                    xml.WriteAttributeString("ss", "Index", Workbook.Ss, (cell.Index != 0 ? cell.Index : cell.Column + 1).ToString(CultureInfo.InvariantCulture));
                    if (!String.IsNullOrEmpty(cell.StyleId))
                    {
                        xml.WriteAttributeString("ss", "StyleID", Workbook.Ss, cell.StyleId);
                    }
                    if (!String.IsNullOrEmpty(cell.Formula))
                    {
                        xml.WriteAttributeString("ss", "Formula", Workbook.Ss, cell.Formula);
                    }
                    if (cell.MergeAcross != 0)
                    {
                        xml.WriteAttributeString("ss", "MergeAcross", Workbook.Ss, cell.MergeAcross.ToString(CultureInfo.InvariantCulture));
                    }
                    if (cell.MergeDown != 0)
                    {
                        xml.WriteAttributeString("ss", "MergeDown", Workbook.Ss, cell.MergeDown.ToString(CultureInfo.InvariantCulture));
                    }
                    if (cell.Value != null)
                    {
                        xml.WriteStartElement("", "Data", Workbook.Ss);
                        xml.WriteAttributeString("ss", "Type", Workbook.Ss, TypeOf(cell.Value));
                        xml.WriteString(cell.Value is DateTime ? ((DateTime)cell.Value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) : Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        static string TypeOf(object value)
        {
            if (value is bool)
            {
                return "Boolean";
            }
            if (value is DateTime)
            {
                return "DateTime";
            }
            return value is string || value is char || value is Enum || !(value is IConvertible) ? "String" : "Number";
        }
    }

    public class Workbook
    {
        internal const string Ss = "urn:schemas-microsoft-com:office:spreadsheet";
        const string O = "urn:schemas-microsoft-com:office:office";
        const string X = "urn:schemas-microsoft-com:office:excel";

        readonly List<Style> styles = new List<Style>();
        readonly List<Worksheet> worksheets = new List<Worksheet>();

        public Workbook()
        {
            Properties = new DocumentProperties();
            ExcelWorkbook = new ExcelWorkbook();
        }

        public DocumentProperties Properties { get; private set; }
        public ExcelWorkbook ExcelWorkbook { get; private set; }

        public void AddStyle(Style style)
        {
            styles.Add(style);
        }

        public void AddWorksheet(Worksheet worksheet)
        {
            worksheets.Add(worksheet);
        }

        /// <summary>
        /// The workbook as an Excel 2003 XML document.
        /// </summary>
        public string ExportToXML()
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter xml = XmlWriter.Create(new StringWriterUtf8(text), new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartDocument();
                xml.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                xml.WriteStartElement("", "Workbook", Ss);
                xml.WriteAttributeString("xmlns", "o", null, O);
                xml.WriteAttributeString("xmlns", "x", null, X);
                xml.WriteAttributeString("xmlns", "ss", null, Ss);

                xml.WriteStartElement("DocumentProperties", O);
                xml.WriteElementString("Author", O, Properties.Author);
                xml.WriteElementString("LastAuthor", O, Properties.LastAutor);
                xml.WriteElementString("Created", O, Properties.Created.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                xml.WriteElementString("Version", O, Properties.Version);
                xml.WriteEndElement();

                xml.WriteStartElement("ExcelWorkbook", X);
                xml.WriteElementString("WindowHeight", X, ExcelWorkbook.WindowHeight.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("WindowWidth", X, ExcelWorkbook.WindowWidth.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("WindowTopX", X, ExcelWorkbook.WindowTopX.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("WindowTopY", X, ExcelWorkbook.WindowTopY.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("ActiveSheet", X, ExcelWorkbook.ActiveSheet.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("FirstVisibleSheet", X, ExcelWorkbook.FirstVisibleSheet.ToString(CultureInfo.InvariantCulture));
                xml.WriteElementString("ProtectStructure", X, ExcelWorkbook.ProtectStructure ? "True" : "False");
                if (!ExcelWorkbook.DisplayInkNotes)
                {
                    xml.WriteElementString("HideInkAnnotation", X, "");
                }
                xml.WriteEndElement();

                xml.WriteStartElement("", "Styles", Ss);
                foreach (Style style in styles)
                {
                    xml.WriteStartElement("", "Style", Ss);
                    xml.WriteAttributeString("ss", "ID", Ss, style.UniqueName);
                    xml.WriteStartElement("", "Font", Ss);
                    if (style.Font.Bold)
                    {
                        xml.WriteAttributeString("ss", "Bold", Ss, "1");
                    }
                    if (style.Font.Italic)
                    {
                        xml.WriteAttributeString("ss", "Italic", Ss, "1");
                    }
                    if (!String.IsNullOrEmpty(style.Font.Color))
                    {
                        xml.WriteAttributeString("ss", "Color", Ss, style.Font.Color);
                    }
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();

                foreach (Worksheet worksheet in worksheets)
                {
                    worksheet.Write(xml);
                }
                xml.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>
        /// Lets the XML declaration name UTF-8, the encoding the download is sent in.
        /// </summary>
        class StringWriterUtf8 : StringWriter
        {
            public StringWriterUtf8(StringBuilder text) : base(text, CultureInfo.InvariantCulture) { }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
