/*
 * Turns a DataTable into a printable DevExpress table report. Columns are held in a sorted
 * dictionary whose keys fix their left-to-right order; the caller fills it directly or calls
 * CreateColumnsFromDataSource after setting DataSource. Create then sizes the columns, builds the
 * header labels, a caption row and a bound data row, and stores the finished report in the
 * XtraReport property. Print, ViewPdf and SaveAsPdf all work on that stored report. So DataSource,
 * ReportName, ReportDataCaption and Columns must be set, and Create called, before any of them.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace TORRITIX.GenericReport
{
    public class GenericReport
    {
        /// <summary>
        /// Used only in Create, to fetch the CorporateData settings whose name heads each report.
        /// </summary>
        protected AppManager appManager;

        private string reportName;
        private string reportDataCaption;

        private System.Data.DataTable dataSource;

        /// <summary>
        /// Keys are column positions. SortedDictionary enumerates them in ascending key order, and
        /// Create follows that order when placing cells from left to right.
        /// </summary>
        private SortedDictionary<int, GenericReportColumn> columns = new SortedDictionary<int, GenericReportColumn>();

        public GenericReport(AppManager appMgr)
        {
            appManager = appMgr;
        }

        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                reportName = value;
            }
        }

        public SortedDictionary<int, GenericReportColumn> Columns
        {
            get
            {
                return columns;
            }
        }

        public System.Data.DataTable DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }
        private XtraReport xtraReport;
        public XtraReport XtraReport
        {
            get
            {
                return xtraReport;
            }
            set
            {
                xtraReport = value;
            }
        }

        public string ReportDataCaption
        {
            get
            {
                return reportDataCaption;
            }
            set
            {
                reportDataCaption = value;
            }
        }

        /// <summary>
        /// Rebuilds Columns from DataSource, with one entry per DataTable column keyed by its
        /// index. The Clear drops existing entries, which also keeps Add from throwing on a
        /// repeated key. Every column gets width 100, which gives each one an equal share in
        /// Create.
        /// </summary>
        public void CreateColumnsFromDataSource()
        {
            Columns.Clear();
            for (int i = 0; i < DataSource.Columns.Count; i++)
            {
                GenericReportColumn col = new GenericReportColumn();
                col.Name = DataSource.Columns[i].ColumnName;
                col.MemberName = DataSource.Columns[i].ColumnName;
                col.Caption = DataSource.Columns[i].Caption;
                col.Width = 100;
                if (string.IsNullOrEmpty(col.Caption))
                {
                    col.Caption = DataSource.Columns[i].ColumnName;
                }
                Columns.Add(i, col);
            }
        }

        public void Create()
        {
            // The report width that all columns share. Column Width values act as relative weights
            // here, not as sizes.
            float docWidth = 650;
            // The sum of all weights; each column's share is its Width divided by this total.
            int totalWidth = 0;
            foreach (KeyValuePair<int, GenericReportColumn> column in Columns)
            {
                totalWidth += column.Value.Width;
            }

            //_companyLabel
            XRLabel _companyLabel = new XRLabel();
            // The top-margin labels stack at y 10, 35 and 60 on the left, with the date and page
            // info on the right from x 510.
            _companyLabel.Font = new DXFont("Arial", 12, DXFontStyle.Bold);

            _companyLabel.AutoWidth = true;
            _companyLabel.LocationFloat = new DevExpress.Utils.PointFloat(10.00001f, 10.00001f);
            _companyLabel.Multiline = false;
            _companyLabel.Name = "companyLabel";
            _companyLabel.Padding = new PaddingInfo(2, 2, 0, 0, 96F);
            _companyLabel.Size = new System.Drawing.Size(500, 23);
            // Reads the corporate name from the application settings each time a report is
            // created.
            _companyLabel.Text = ((CorporateData)appManager.GetSettingsObject(typeof(CorporateData))).CorporateName;

            //_reportNameLabel
            XRLabel _reportNameLabel = new XRLabel();
            _reportNameLabel.Font = new DXFont("Arial", 10, DXFontStyle.Bold);

            _reportNameLabel.AutoWidth = true;
            _reportNameLabel.LocationFloat = new DevExpress.Utils.PointFloat(10.00001f, 35.00001f);
            _reportNameLabel.Multiline = false;
            _reportNameLabel.Name = "reportNameLabel";
            _reportNameLabel.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            _reportNameLabel.Size = new System.Drawing.Size(500, 23);
            _reportNameLabel.Text = ReportName;

            XRLabel _reportDataLabel = new XRLabel();

            _reportDataLabel.AutoWidth = true;
            _reportDataLabel.LocationFloat = new DevExpress.Utils.PointFloat(10.00001f, 60.00001f);
            _reportDataLabel.Multiline = true;
            _reportDataLabel.Name = "reportFilterLabel";
            _reportDataLabel.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            _reportDataLabel.Size = new System.Drawing.Size(500, 50);
            // Multiline and 50 high, so a longer description of the reported data can span several
            // lines.
            _reportDataLabel.Text = ReportDataCaption;

            //_dateTextBox
            XRLabel _dateTextBox = new XRLabel();
            _dateTextBox.LocationFloat = new DevExpress.Utils.PointFloat(510f, 10.00001f);
            _dateTextBox.Multiline = false;
            _dateTextBox.Name = "reportDateLabel";
            _dateTextBox.Padding = new PaddingInfo(2, 2, 0, 0, 96F);
            _dateTextBox.Size = new System.Drawing.Size(130, 23);
            // Stamped once when Create runs, not when the report is printed.
            _dateTextBox.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            _dateTextBox.StylePriority.UseTextAlignment = false;
            _dateTextBox.TextAlignment = TextAlignment.TopRight;

            //_pageInfo
            XRPageInfo _pageInfo = new XRPageInfo();
            _pageInfo.LocationFloat = new DevExpress.Utils.PointFloat(510.9999f, 45.00001f);
            _pageInfo.Name = "pageInfo";
            _pageInfo.Padding = new PaddingInfo(2, 2, 0, 0, 96F);
            _pageInfo.Size = new System.Drawing.Size(130, 23);
            _pageInfo.StylePriority.UseTextAlignment = false;
            _pageInfo.TextAlignment = TextAlignment.TopRight;
            _pageInfo.TextFormatString = "Strona: {0}/{1}";

            XtraReport xtraReport = new XtraReport();
            TopMarginBand topMarginBand = new TopMarginBand();
            PageHeaderBand pageHeaderBand = new PageHeaderBand();
            pageHeaderBand.HeightF = 25;
            DetailBand detailBand = new DevExpress.XtraReports.UI.DetailBand();
            detailBand.Padding = new PaddingInfo(0, 0, 0, 0, 100); ;
            detailBand.HeightF = 25;

            // table carries the caption row and goes into the page header band, so the captions
            // print on each page. headerTable carries the single data-bound row and goes into the
            // detail band, which repeats it for each data row.
            XRTable table = new XRTable();
            table.CanGrow = true;
            table.WidthF = docWidth;
            XRTable headerTable = new XRTable();
            headerTable.CanGrow = true;
            headerTable.CanShrink = true;
            headerTable.WidthF = docWidth;
            headerTable.HeightF = 40;
            headerTable.AnchorVertical = VerticalAnchorStyles.Top;
            headerTable.Padding = new PaddingInfo(0, 0, 0, 0, 100);

            XRTableRow headerRow = new XRTableRow();
            headerRow.CanGrow = true;
            headerRow.Font = new DXFont(headerRow.Font, DXFontStyle.Bold);
            headerRow.BackColor = System.Drawing.Color.LightGray;

            XRTableRow tableRow = new XRTableRow();
            tableRow.CanGrow = true;
            tableRow.CanShrink = true;
            tableRow.HeightF = 25;
            tableRow.WidthF = docWidth;
            float aposition = 0;
            foreach (KeyValuePair<int, GenericReportColumn> column in Columns)
            {
                XRTableCell headerCell = new XRTableCell();
                // For example, weights 100, 100 and 200 total 400, so each unit is 650/400 = 1.625
                // wide. The cells then get widths 162.5, 162.5 and 325, and aposition places them
                // at 0, 162.5 and 325.
                float _width = table.WidthF / totalWidth * column.Value.Width;

                headerCell.CanGrow = true;

                headerCell.Multiline = true;
                headerCell.Name = string.Format("ph_{0}", column.Value.Name);
                // Header and data cells share one alignment, so captions line up with their
                // values.
                headerCell.TextAlignment = getAlignment(column.Value.Alignment);
                headerCell.Padding = new PaddingInfo(2, 2, 2, 2, 100F);
                headerCell.LeftF = aposition;
                headerCell.SizeF = new System.Drawing.SizeF(_width, 23F);
                headerCell.Text = column.Value.Caption;
                headerCell.WordWrap = true;
                headerRow.Cells.Add(headerCell);

                XRTableCell dataCell = new XRTableCell();
                dataCell.Borders = DevExpress.XtraPrinting.BorderSide.Bottom;
                dataCell.BorderColor = System.Drawing.Color.Black;
                dataCell.BorderWidth = 1f;
                dataCell.LeftF = aposition;
                dataCell.CanGrow = true;
                dataCell.CanShrink = true;
                dataCell.Multiline = true;
                dataCell.TextAlignment = getAlignment(column.Value.Alignment);
                dataCell.Name = string.Format("d_{0}", column.Value.Name);
                dataCell.Padding = new PaddingInfo(2, 2, 2, 2, 100F);
                // A format is set only when one is given; otherwise the cell shows the value's
                // default text.
                if (!string.IsNullOrEmpty(column.Value.Format))
                {
                    dataCell.TextFormatString = column.Value.Format;
                }
                dataCell.SizeF = new System.Drawing.SizeF(_width, 23F);
                dataCell.WordWrap = true;
                // Binds the cell's Text to an expression that is just the column's MemberName,
                // evaluated before print for each data row.
                dataCell.ExpressionBindings.Add(new DevExpress.XtraReports.UI.ExpressionBinding("BeforePrint", "Text", column.Value.MemberName));
                tableRow.Cells.Add(dataCell);

                aposition = aposition + _width;
            }
            // Insert row and cells into the table.
            table.Rows.Add(headerRow);
            headerTable.Rows.Add(tableRow);

            pageHeaderBand.Controls.Add(table);
            headerTable.AdjustSize();
            detailBand.Controls.Add(headerTable);
            // Insert bands to the report.
            xtraReport.Bands.Add(pageHeaderBand);
            xtraReport.Bands.Add(detailBand);

            topMarginBand.Controls.AddRange(new XRControl[] { _companyLabel, _reportNameLabel, _reportDataLabel, _dateTextBox, _pageInfo });

            xtraReport.Bands.Add(topMarginBand);
            // The DataTable becomes the report's data source, so the detail band prints once per
            // row.
            xtraReport.DataSource = DataSource;

            // Replaces any earlier report, so calling Create again after changing Columns rebuilds
            // it from scratch.
            XtraReport = xtraReport;
        }
        /// <summary>
        /// Maps a column's alignment word to a vertically centred alignment. Matching is
        /// case-sensitive, so null or any other text, such as "Right", falls to MiddleLeft.
        /// </summary>
        private TextAlignment getAlignment(string atext)
        {
            switch (atext)
            {
                case "left":
                    return TextAlignment.MiddleLeft;
                case "right":
                    return TextAlignment.MiddleRight;
                case "center":
                    return TextAlignment.MiddleCenter;

                default:
                    return TextAlignment.MiddleLeft;
            }
        }

        public virtual void Print()
        {
            // Opens the print preview of the report built by Create.
            XtraReport.ShowPreview();
        }

        public virtual void ViewPdf()
        {
            // The whole PDF is exported into memory and the stream is handed to the viewer form,
            // so nothing is written to disk.
            MemoryStream stream = new MemoryStream();
            XtraReport.ExportToPdf(stream);
            PdfViewerForm form = new PdfViewerForm();
            form.InputStream = stream;
            form.Show();
        }

        public virtual void SaveAsPdf()
        {
            using SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.Title = "Zapisz jako";
            dlgSave.Filter = "pliki danych (*.pdf)|*.pdf";
            dlgSave.ValidateNames = true;
            dlgSave.CheckPathExists = true;
            dlgSave.DefaultExt = ".pdf";
            // Suggests the report name as the file name and starts in the user's documents folder.
            dlgSave.FileName = string.Format("{0}.pdf", reportName);
            dlgSave.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DialogResult result = dlgSave.ShowDialog();
            string fileName = dlgSave.FileName;
            // Export happens only when the user confirms with OK.
            if (result == DialogResult.OK)
            {
                XtraReport.ExportToPdf(fileName);
            }
        }

    }

    /// <summary>
    /// Describes one report column: the DataTable member its cells bind to, its caption, relative
    /// width, alignment and an optional format string.
    /// </summary>
    public class GenericReportColumn
    {
        private string name;
        private string memberName;
        private string caption;
        private int width;
        /// <summary>
        /// Defaults to "left". Create recognises only "left", "right" and "center" and maps
        /// anything else to left.
        /// </summary>
        private string alignment = "left";
        private string format;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// The field name used as the data cell's binding expression; Name only builds the cell
        /// names, prefixed ph_ and d_.
        /// </summary>
        public string MemberName
        {
            get
            {
                return memberName;
            }
            set
            {
                memberName = value;
            }
        }
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
            }
        }
        /// <summary>
        /// A relative weight: Create scales all widths so that their total fills the 650-unit
        /// report width.
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        public string Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
            }
        }
        /// <summary>
        /// Passed as the data cell's TextFormatString when not empty, for example "{0:n2}" to show
        /// two decimals.
        /// </summary>
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }
    }
}
