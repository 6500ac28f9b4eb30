/*
 * Builds a printable error report: a fixed header with a version and a job name, then a bordered
 * table with one column per column of the given DataTable and one detail row per data row. The
 * constructor first creates the designer bands and labels, then InitDataField fills the header
 * labels, attaches the data and builds two tables. The header table holds fixed titles, and the
 * detail table holds cells bound to the data columns. Both tables split the printable page width
 * evenly, so their columns line up.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DalvaLin.Reports.JobReport
{
    /// <summary>
    /// 错误详细报表
    /// </summary>
    public class ErrorDetailedReport : DevExpress.XtraReports.UI.XtraReport
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.XRLabel xrlTitle;
        private DevExpress.XtraReports.UI.XRLine xrLine2;
        private DevExpress.XtraReports.UI.XRLabel xrlDalvaLinVersionData;
        private DevExpress.XtraReports.UI.XRLabel xrlDalvaLinVersion;
        private DevExpress.XtraReports.UI.XRLabel xrlJobNameData;
        private DevExpress.XtraReports.UI.XRLabel xrlJobName;
        private XRPictureBox xrTitleIcon;
        /// <summary>
        /// Titles are matched to data columns by index, so the DataTable may have at most four
        /// columns; a fifth column makes reportTitles[i] throw IndexOutOfRangeException.
        /// </summary>
        private readonly string[] reportTitles = new[] { "File Name", "Source Full Path", "Retry Count", "Failure Reason" };

        /// <summary>
        /// 初始化错误详细报表
        /// </summary>
        /// <param name="jobName">任务名称</param>
        /// <param name="data">数据表格</param>
        public ErrorDetailedReport(string jobName, DataTable data)
        {

            // This must run first, because InitDataField writes to the labels and bands it
            // creates.
            InitializeComponent();

            InitDataField(jobName, data);
        }

        private void InitDataField(string jobName, DataTable data)
        {

            //报表表头
            xrlDalvaLinVersionData.Text = "1.1";
            xrlJobNameData.Text = jobName;            
            // With the DataTable as the report's data source, the Detail band prints once per data
            // row.
            base.DataSource = data;

            var reportHeader = new XRTable();
            ReportHeader.Controls.Add(reportHeader);

            var reportTable = new XRTable();
            Detail.Controls.Add(reportTable);
            // Begin/EndInit bracket the row and cell additions so each table lays itself out once,
            // at EndInit.
            reportTable.BeginInit();
            reportHeader.BeginInit();
            //报表标题
            var header = new XRTableRow();
            reportHeader.Rows.Add(header);
            //创建详细数据
            var row = new XRTableRow();
            //创建表格详细数据行
            reportTable.Rows.Add(row);

            int count = data.Columns.Count;

            XtraReport report = this.RootReport;
            // Printable width is page width minus the left and right margins; if it is 650, four
            // columns give 162.5 each.
            int reportWidth = report.PageWidth - (report.Margins.Left + report.Margins.Right);

            // With zero columns this divides by zero, but the loop then adds no cells.
            var cellWidth = (float)reportWidth / (float)count;

            for (int i = 0; i < count; i++)
            {
                //表格标题
                XRTableCell reportCell = new XRTableCell();
                reportCell.TextAlignment = TextAlignment.MiddleCenter;
                reportCell.WidthF = cellWidth;
                reportCell.Text = reportTitles[i];
                reportCell.Borders = BorderSide.All;

                // Each detail cell binds its Text to the column named by Caption, which ADO.NET
                // sets to ColumnName when no caption was given.
                header.Cells.Add(reportCell);

                //表格数据
                var itemCell = new XRTableCell
                {
                    WidthF = cellWidth,
                    Padding = 5,
                    Borders = BorderSide.All
                };
                // 绑定数据
                itemCell.DataBindings.Add("Text", null, data.Columns[i].Caption);
                //添加标签到表格行中
                row.Cells.Add(itemCell);
            }
            reportHeader.EndInit();
            reportTable.EndInit();


            // Starts the title row at the band's current height, below the designer-placed labels
            // and line.
            reportHeader.LocationF = new System.Drawing.PointF(0, ReportHeader.HeightF);
            reportHeader.WidthF = reportWidth;
            reportHeader.Font = new Font(reportHeader.Font, FontStyle.Bold);

            //设置详细报表行属性
            reportTable.LocationF = new System.Drawing.PointF(0, 0);
            // Matches the header table's width so the column borders align.
            reportTable.WidthF = reportWidth;

        }


        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit Dispose, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorDetailedReport));
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrTitleIcon = new DevExpress.XtraReports.UI.XRPictureBox();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.xrlJobNameData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlJobName = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlDalvaLinVersionData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlDalvaLinVersion = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLine2 = new DevExpress.XtraReports.UI.XRLine();
            this.xrlTitle = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.HeightF = 12.5F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // TopMargin
            // 
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrTitleIcon
            // 
            this.xrTitleIcon.Image = ((System.Drawing.Image)(resources.GetObject("xrTitleIcon.Image")));
            this.xrTitleIcon.LocationFloat = new DevExpress.Utils.PointFloat(250F, 0F);
            this.xrTitleIcon.Name = "xrTitleIcon";
            this.xrTitleIcon.SizeF = new System.Drawing.SizeF(153.1247F, 70.83334F);
            // 
            // ReportHeader
            // 
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrlJobNameData,
            this.xrlJobName,
            this.xrlDalvaLinVersionData,
            this.xrlDalvaLinVersion,
            this.xrLine2,
            this.xrlTitle,
            this.xrTitleIcon});
            this.ReportHeader.HeightF = 192.0517F;
            this.ReportHeader.Name = "ReportHeader";
            // 
            // xrlJobNameData
            // 
            this.xrlJobNameData.LocationFloat = new DevExpress.Utils.PointFloat(169.7914F, 139.4233F);
            this.xrlJobNameData.Name = "xrlJobNameData";
            this.xrlJobNameData.SizeF = new System.Drawing.SizeF(480.2083F, 23F);
            // 
            // xrlJobName
            // 
            this.xrlJobName.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlJobName.LocationFloat = new DevExpress.Utils.PointFloat(17.70805F, 139.4233F);
            this.xrlJobName.Name = "xrlJobName";
            this.xrlJobName.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrlJobName.StylePriority.UseFont = false;
            this.xrlJobName.Text = "Job Name:";
            // 
            // xrlDalvaLinVersionData
            // 
            this.xrlDalvaLinVersionData.LocationFloat = new DevExpress.Utils.PointFloat(169.7914F, 116.4234F);
            this.xrlDalvaLinVersionData.Name = "xrlDalvaLinVersionData";
            this.xrlDalvaLinVersionData.SizeF = new System.Drawing.SizeF(480.2084F, 23F);
            // 
            // xrlDalvaLinVersion
            // 
            this.xrlDalvaLinVersion.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlDalvaLinVersion.LocationFloat = new DevExpress.Utils.PointFloat(17.70805F, 116.4234F);
            this.xrlDalvaLinVersion.Name = "xrlDalvaLinVersion";
            this.xrlDalvaLinVersion.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrlDalvaLinVersion.StylePriority.UseFont = false;
            this.xrlDalvaLinVersion.Text = "DalvaLin Version:";
            // 
            // xrLine2
            // 
            this.xrLine2.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.xrLine2.LineWidth = 5;
            this.xrLine2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 162.4233F);
            this.xrLine2.Name = "xrLine2";
            this.xrLine2.SizeF = new System.Drawing.SizeF(650F, 11.92F);
            this.xrLine2.StylePriority.UseBorderDashStyle = false;
            this.xrLine2.StylePriority.UseForeColor = false;
            // 
            // xrlTitle
            // 
            this.xrlTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 83.33334F);
            this.xrlTitle.Name = "xrlTitle";
            this.xrlTitle.SizeF = new System.Drawing.SizeF(650.0001F, 23F);
            this.xrlTitle.StylePriority.UseFont = false;
            this.xrlTitle.StylePriority.UseTextAlignment = false;
            this.xrlTitle.Text = "Detailed Error Report";
            this.xrlTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // ErrorDetailedReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.ReportHeader});
            this.Margins = new System.Drawing.Printing.Margins(100, 100, 0, 100);
            this.Version = "12.2";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
