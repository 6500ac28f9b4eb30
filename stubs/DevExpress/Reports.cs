// Stand-in for DevExpress XtraReports, XtraCharts and XtraPrinting: a report keeps what its code sets, and
// ExportToHtml writes it to a page a person can open: each band with its labels in place, the Detail band once
// per row of the DataSource (a DataTable) with its bound cells filled, and each chart's points.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using static System.FormattableString;

namespace DevExpress.Utils
{
    public struct PointFloat
    {
        public PointFloat(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public enum DefaultBoolean { False }
}

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopLeft, MiddleCenter }
    public enum BorderDashStyle { Solid }
    [Flags] public enum BorderSide { None = 0, All = 15 }

    public struct PaddingInfo
    {
        public PaddingInfo(int left, int right, int top, int bottom, float dpi) { Left = left; Right = right; Top = top; Bottom = bottom; Dpi = dpi; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public float Dpi { get; set; }
        public static implicit operator PaddingInfo(int all) { return new PaddingInfo(all, all, all, all, 100F); }
    }
}

namespace DevExpress.XtraCharts
{
    public enum LayoutDirection { Vertical }
    public enum NumericFormat { General, Number }
    public enum PieSeriesLabelPosition { Inside }
    public enum ResolveOverlappingMode { Default }

    public class ChartElement : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleDiagram3D : ChartElement
    {
        public LayoutDirection LayoutDirection { get; set; }
        public string RotationMatrixSerializable { get; set; }
    }

    public class NumericOptions { public NumericFormat Format { get; set; } }
    public class PercentOptions { public bool ValueAsPercent { get; set; } }

    public class PiePointOptions
    {
        public NumericOptions ArgumentNumericOptions { get; } = new NumericOptions();
        public NumericOptions ValueNumericOptions { get; } = new NumericOptions();
        public PercentOptions PercentOptions { get; } = new PercentOptions();
    }

    public class Pie3DSeriesLabel : ChartElement
    {
        public Font Font { get; set; }
        public bool LineVisible { get; set; }
        public int MaxWidth { get; set; }
        public PiePointOptions PointOptions { get; set; }
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }
        public PieSeriesLabelPosition Position { get; set; }
        public ResolveOverlappingMode ResolveOverlappingMode { get; set; }
        public StringAlignment TextAlignment { get; set; }
    }

    public class Pie3DSeriesView : ChartElement
    {
        public int Depth { get; set; }
        public double ExplodedDistancePercentage { get; set; }
    }

    public class SeriesBase : ChartElement
    {
        public Pie3DSeriesLabel Label { get; set; }
        public DefaultBoolean LabelsVisibility { get; set; }
        public PiePointOptions LegendPointOptions { get; set; }
        public bool SynchronizePointOptions { get; set; }
        public Pie3DSeriesView View { get; set; }
    }

    public class Series : SeriesBase
    {
        public string Name { get; set; }
        public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
    }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values) { Argument = argument; Values = values; }
        public object Argument { get; private set; }
        public double[] Values { get; private set; }
        public AnnotationCollection Annotations { get; } = new AnnotationCollection();
    }

    public class TextAnnotation
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public bool AutoSize { get; set; } = true;
        public int Width { get; set; }
    }

    public class AnnotationCollection : List<TextAnnotation>
    {
        public TextAnnotation AddTextAnnotation(string name, string text)
        {
            var annotation = new TextAnnotation { Name = name, Text = text };
            Add(annotation);
            return annotation;
        }
    }

    public class ChartTitle { public string Text { get; set; } }
}

namespace DevExpress.XtraReports.UI
{
    public class StylePriority
    {
        public bool UseFont { get; set; }
        public bool UseTextAlignment { get; set; }
        public bool UseBorderDashStyle { get; set; }
        public bool UseForeColor { get; set; }
    }

    public class XRBinding
    {
        public string PropertyName { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
    }

    public class XRBindingCollection : List<XRBinding>
    {
        public void Add(string propertyName, object dataSource, string dataMember)
        {
            Add(new XRBinding { PropertyName = propertyName, DataSource = dataSource, DataMember = dataMember });
        }
    }

    public class XRControl : Component
    {
        private Font _font;
        public string Name { get; set; }
        public string Text { get; set; }
        public PointFloat LocationFloat { get; set; }
        public PointF LocationF { get { return new PointF(LocationFloat.X, LocationFloat.Y); } set { LocationFloat = new PointFloat(value.X, value.Y); } }
        public SizeF SizeF { get; set; }
        public float WidthF { get { return SizeF.Width; } set { SizeF = new SizeF(value, SizeF.Height); } }
        public virtual float HeightF { get { return SizeF.Height; } set { SizeF = new SizeF(SizeF.Width, value); } }
        public Font Font { get { return _font ?? new Font("Times New Roman", 9.75F); } set { _font = value; } }
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public BorderDashStyle BorderDashStyle { get; set; }
        public BorderSide Borders { get; set; }
        public PaddingInfo Padding { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public bool Visible { get; set; } = true;
        public StylePriority StylePriority { get; } = new StylePriority();
        public XRBindingCollection DataBindings { get; } = new XRBindingCollection();

        // The Text binding's value in the current row, else Text.
        internal string TextIn(DataRow row)
        {
            // Only the Text binding is read, its DataMember taken as a column name of the report's
            // row and its DataSource ignored; other bound properties stay as set.
            var binding = DataBindings.FirstOrDefault(b => b.PropertyName == "Text");
            return binding == null || row == null ? Text : Convert.ToString(row[binding.DataMember]);
        }

        internal string Box()
        {
            return Invariant($"position:absolute;left:{LocationFloat.X}px;top:{LocationFloat.Y}px;width:{WidthF}px;height:{HeightF}px;") + Style();
        }

        /// <summary>
        /// ForeColor, BackColor, BorderColor, BorderDashStyle, the StylePriority flags and
        /// alignments other than MiddleCenter leave no mark on the page, unlike the library, which
        /// renders them.
        /// </summary>
        internal string Style()
        {
            var style = new StringBuilder();
            if (_font != null)
                style.Append(Invariant($"font:{(_font.Bold ? "bold " : "")}{_font.SizeInPoints}pt '{_font.OriginalFontName ?? _font.Name}';"));
            if (TextAlignment == TextAlignment.MiddleCenter) style.Append("text-align:center;vertical-align:middle;");
            if (Borders == BorderSide.All) style.Append("border:1px solid black;");
            if (Padding.Left + Padding.Right + Padding.Top + Padding.Bottom != 0)
                style.Append(Invariant($"padding:{Padding.Top}px {Padding.Right}px {Padding.Bottom}px {Padding.Left}px;"));
            return style.ToString();
        }

        internal virtual void Write(StringBuilder html, DataRow row)
        {
            html.AppendLine($"<div style=\"{Box()}\">{WebUtility.HtmlEncode(TextIn(row))}</div>");
        }
    }

    public class XRLabel : XRControl { }

    public class XRLine : XRControl
    {
        public int LineWidth { get; set; }

        internal override void Write(StringBuilder html, DataRow row)
        {
            html.AppendLine($"<div style=\"{Box()}\"><hr style=\"border:0;border-top:{LineWidth}px solid {ColorTranslator.ToHtml(ForeColor)}\"></div>");
        }
    }

    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }

        internal override void Write(StringBuilder html, DataRow row)
        {
            var source = "";
            if (Image != null)
                using (var stream = new MemoryStream())
                {
                    Image.Save(stream, ImageFormat.Png);
                    source = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
                }
            html.AppendLine($"<img style=\"{Box()}\" src=\"{source}\">");
        }
    }

    public class XRTableCell : XRControl { }

    public class XRTableRow
    {
        public List<XRTableCell> Cells { get; } = new List<XRTableCell>();
    }

    public class XRTable : XRControl
    {
        private const float RowHeight = 25F;
        public List<XRTableRow> Rows { get; } = new List<XRTableRow>();
        /// <summary>
        /// Only the getter is overridden, so a set HeightF goes into SizeF but reads back as the
        /// row count times 25, e.g. 3 rows give 75 whatever was set, unlike XtraReports, where a
        /// table keeps the height it is given.
        /// </summary>
        public override float HeightF { get { return Rows.Count * RowHeight; } }
        public void BeginInit() { }
        public void EndInit() { }

        internal override void Write(StringBuilder html, DataRow row)
        {
            html.AppendLine($"<table style=\"{Box()}border-collapse:collapse\">");
            foreach (var tableRow in Rows)
            {
                html.Append(Invariant($"<tr style=\"height:{RowHeight}px\">"));
                foreach (var cell in tableRow.Cells)
                    html.Append(Invariant($"<td style=\"width:{cell.WidthF}px;{cell.Style()}\">{WebUtility.HtmlEncode(cell.TextIn(row))}</td>"));
                html.AppendLine("</tr>");
            }
            html.AppendLine("</table>");
        }
    }

    public class XRChart : XRControl, ISupportInitialize
    {
        public string AppearanceNameSerializable { get; set; }
        public string PaletteName { get; set; }
        public SimpleDiagram3D Diagram { get; set; }
        public List<Series> Series { get; } = new List<Series>();
        public Series[] SeriesSerializable { get { return Series.ToArray(); } set { Series.Clear(); Series.AddRange(value); } }
        public SeriesBase SeriesTemplate { get; } = new SeriesBase();
        public List<ChartTitle> Titles { get; } = new List<ChartTitle>();
        public void BeginInit() { }
        public void EndInit() { }

        // The chart as a table: one row per point with its argument, values and annotations.
        internal override void Write(StringBuilder html, DataRow row)
        {
            // No image is drawn: Diagram, View, Label and palette settings are kept but never
            // read, unlike XtraCharts, which renders the series as a picture.
            html.AppendLine($"<table style=\"{Box()}border-collapse:collapse\" border=\"1\">");
            foreach (var title in Titles.Where(t => !string.IsNullOrEmpty(t.Text)))
                html.AppendLine($"<caption>{WebUtility.HtmlEncode(title.Text)}</caption>");
            foreach (var series in Series)
            {
                html.AppendLine($"<tr><th colspan=\"3\">{WebUtility.HtmlEncode(series.Name)}</th></tr>");
                foreach (var point in series.Points)
                    html.AppendLine($"<tr><td>{WebUtility.HtmlEncode(Convert.ToString(point.Argument))}</td>" +
                                    $"<td>{string.Join(" ", point.Values)}</td>" +
                                    $"<td>{WebUtility.HtmlEncode(string.Join(" ", point.Annotations.Select(a => a.Text)))}</td></tr>");
            }
            html.AppendLine("</table>");
        }
    }

    public abstract class Band : XRControl
    {
        public List<XRControl> Controls { get; } = new List<XRControl>();
        // Place of the band on the page: top margin, report header, detail, bottom margin.
        internal abstract int Order { get; }

        internal void WriteBand(StringBuilder html, DataRow row)
        {
            var height = Controls.Select(c => c.LocationFloat.Y + c.HeightF).DefaultIfEmpty(0).Max();
            html.AppendLine(Invariant($"<div class=\"{Name}\" style=\"position:relative;height:{Math.Max(HeightF, height)}px\">"));
            foreach (var control in Controls.Where(c => c.Visible)) control.Write(html, row);
            html.AppendLine("</div>");
        }
    }

    public class TopMarginBand : Band { internal override int Order { get { return 0; } } }
    public class ReportHeaderBand : Band { internal override int Order { get { return 1; } } }
    public class DetailBand : Band { internal override int Order { get { return 2; } } }
    public class BottomMarginBand : Band { internal override int Order { get { return 3; } } }

    public class XtraReport : Component, ISupportInitialize
    {
        public List<Band> Bands { get; } = new List<Band>();
        public object DataSource { get; set; }
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        /// <summary>
        /// Fixed at 850 with no setter, whereas the library's PageWidth follows the paper kind and
        /// orientation.
        /// </summary>
        public int PageWidth { get; } = 850;
        public string Version { get; set; }
        public XtraReport RootReport { get { return this; } }
        public void BeginInit() { }
        public void EndInit() { }

        public void ExportToHtml(string path)
        {
            var table = DataSource as DataTable;
            // A DataSource that is not a DataTable (a DataSet, a list, null) prints the Detail
            // band once with no row, so bound labels show their own Text; XtraReports itself also
            // binds to DataSets and lists.
            var rows = table == null ? new DataRow[] { null } : table.Rows.Cast<DataRow>().ToArray();
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + GetType().Name + "</title></head>\n");
            html.AppendLine(Invariant($"<body style=\"font:9.75pt 'Times New Roman';width:{PageWidth - Margins.Left - Margins.Right}px;margin:0 {Margins.Right}px 0 {Margins.Left}px\">"));
            foreach (var band in Bands.Where(b => b.Visible).OrderBy(b => b.Order))
                foreach (var row in band is DetailBand ? rows : new DataRow[] { null })
                    band.WriteBand(html, row);
            html.AppendLine("</body></html>");
            // The page is written as handmade HTML in one step, rather than through the document
            // and page layout the library builds before exporting.
            File.WriteAllText(path, html.ToString());
        }
    }
}
