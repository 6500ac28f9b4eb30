namespace DalvaLin.Reports.JobReport
{
    partial class JobReport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        private void InitializeComponent()
        {
            DevExpress.XtraCharts.SimpleDiagram3D simpleDiagram3D1 = new DevExpress.XtraCharts.SimpleDiagram3D();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.Pie3DSeriesLabel pie3DSeriesLabel1 = new DevExpress.XtraCharts.Pie3DSeriesLabel();
            DevExpress.XtraCharts.PiePointOptions piePointOptions1 = new DevExpress.XtraCharts.PiePointOptions();
            DevExpress.XtraCharts.Pie3DSeriesView pie3DSeriesView1 = new DevExpress.XtraCharts.Pie3DSeriesView();
            DevExpress.XtraCharts.Pie3DSeriesLabel pie3DSeriesLabel2 = new DevExpress.XtraCharts.Pie3DSeriesLabel();
            DevExpress.XtraCharts.PiePointOptions piePointOptions2 = new DevExpress.XtraCharts.PiePointOptions();
            DevExpress.XtraCharts.PiePointOptions piePointOptions3 = new DevExpress.XtraCharts.PiePointOptions();
            DevExpress.XtraCharts.Pie3DSeriesView pie3DSeriesView2 = new DevExpress.XtraCharts.Pie3DSeriesView();
            DevExpress.XtraCharts.ChartTitle chartTitle1 = new DevExpress.XtraCharts.ChartTitle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobReport));
            this.tsrDetail = new DevExpress.XtraReports.UI.DetailBand();
            this.tsrChart = new DevExpress.XtraReports.UI.XRChart();
            this.xrlAverageMBData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlAverageMB = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTotalFilesMBData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlProcessedMB = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlFailedData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlFailed = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlPercentCompleteData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlEstimateTimeRemainingData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTimeElapsedData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigrationRateData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlRemainingMBData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigratedSuccesMBData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlRemainingData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigratedSuccessData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTotalFilesData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlPercentCompleate = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlEstimateTimeRemaining = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTimeElapsed = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigrationRate = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlRemainingMB = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigratedSuccesMB = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlRemaining = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlMigratedSuccess = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTotalFiles = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.xrTitleIcon = new DevExpress.XtraReports.UI.XRPictureBox();
            this.xrlDalvaLinVersionData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlDalvaLinVersion = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLine2 = new DevExpress.XtraReports.UI.XRLine();
            this.xrlJobName = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlJobNameData = new DevExpress.XtraReports.UI.XRLabel();
            this.xrlTitle = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this.tsrChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(simpleDiagram3D1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // tsrDetail
            // 
            this.tsrDetail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.tsrChart,
            this.xrlAverageMBData,
            this.xrlAverageMB,
            this.xrlTotalFilesMBData,
            this.xrlProcessedMB,
            this.xrlFailedData,
            this.xrlFailed,
            this.xrlPercentCompleteData,
            this.xrlEstimateTimeRemainingData,
            this.xrlTimeElapsedData,
            this.xrlMigrationRateData,
            this.xrlRemainingMBData,
            this.xrlMigratedSuccesMBData,
            this.xrlRemainingData,
            this.xrlMigratedSuccessData,
            this.xrlTotalFilesData,
            this.xrlPercentCompleate,
            this.xrlEstimateTimeRemaining,
            this.xrlTimeElapsed,
            this.xrlMigrationRate,
            this.xrlRemainingMB,
            this.xrlMigratedSuccesMB,
            this.xrlRemaining,
            this.xrlMigratedSuccess,
            this.xrlTotalFiles});
            this.tsrDetail.HeightF = 568.0835F;
            this.tsrDetail.Name = "tsrDetail";
            this.tsrDetail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.tsrDetail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // tsrChart
            // 
            this.tsrChart.AppearanceNameSerializable = "Gray";
            this.tsrChart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.tsrChart.BorderColor = System.Drawing.Color.Black;
            this.tsrChart.BorderDashStyle = DevExpress.XtraPrinting.BorderDashStyle.Solid;
            this.tsrChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            simpleDiagram3D1.LayoutDirection = DevExpress.XtraCharts.LayoutDirection.Vertical;
            simpleDiagram3D1.RotationMatrixSerializable = "0.24165510233357;0.543288840791026;-0.804014954455519;0;-0.899180556655679;0.436866414670199;0.0249411761069751;0;0.364797393149327;0.716927451842347;0.594085760430518;0;0;0;0;1";
            this.tsrChart.Diagram = simpleDiagram3D1;
            this.tsrChart.LocationFloat = new DevExpress.Utils.PointFloat(12.0006F, 303.1876F);
            this.tsrChart.Name = "tsrChart";
            this.tsrChart.PaletteName = "Default";
            pie3DSeriesLabel1.Font = new System.Drawing.Font("Tahoma", 10F);
            pie3DSeriesLabel1.LineVisible = true;
            pie3DSeriesLabel1.MaxWidth = 154;
            piePointOptions1.ArgumentNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.General;
            piePointOptions1.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.Number;
            pie3DSeriesLabel1.PointOptions = piePointOptions1;
            pie3DSeriesLabel1.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            series1.Label = pie3DSeriesLabel1;
            series1.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            series1.Name = "Series1";
            series1.View = pie3DSeriesView1;
            this.tsrChart.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
            series1};
            pie3DSeriesLabel2.BackColor = System.Drawing.Color.White;
            pie3DSeriesLabel2.Font = new System.Drawing.Font("Tahoma", 5.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            pie3DSeriesLabel2.LineVisible = false;
            piePointOptions2.ArgumentNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.General;
            piePointOptions2.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.General;
            pie3DSeriesLabel2.PointOptions = piePointOptions2;
            pie3DSeriesLabel2.Position = DevExpress.XtraCharts.PieSeriesLabelPosition.Inside;
            pie3DSeriesLabel2.ResolveOverlappingMode = DevExpress.XtraCharts.ResolveOverlappingMode.Default;
            pie3DSeriesLabel2.TextAlignment = System.Drawing.StringAlignment.Far;
            this.tsrChart.SeriesTemplate.Label = pie3DSeriesLabel2;
            piePointOptions3.ArgumentNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.General;
            piePointOptions3.PercentOptions.ValueAsPercent = false;
            piePointOptions3.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.General;
            this.tsrChart.SeriesTemplate.LegendPointOptions = piePointOptions3;
            this.tsrChart.SeriesTemplate.SynchronizePointOptions = false;
            pie3DSeriesView2.Depth = 5;
            pie3DSeriesView2.ExplodedDistancePercentage = 5D;
            this.tsrChart.SeriesTemplate.View = pie3DSeriesView2;
            this.tsrChart.SizeF = new System.Drawing.SizeF(626.9996F, 239.8959F);
            chartTitle1.Text = "";
            this.tsrChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
            chartTitle1});
            // 
            // xrlAverageMBData
            // 
            this.xrlAverageMBData.LocationFloat = new DevExpress.Utils.PointFloat(215.2098F, 171.0001F);
            this.xrlAverageMBData.Name = "xrlAverageMBData";
            this.xrlAverageMBData.SizeF = new System.Drawing.SizeF(422.7916F, 23.00005F);
            // 
            // xrlAverageMB
            // 
            this.xrlAverageMB.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlAverageMB.LocationFloat = new DevExpress.Utils.PointFloat(10.00123F, 171.0001F);
            this.xrlAverageMB.Name = "xrlAverageMB";
            this.xrlAverageMB.SizeF = new System.Drawing.SizeF(205.2084F, 23F);
            this.xrlAverageMB.StylePriority.UseFont = false;
            this.xrlAverageMB.Text = "Files average (MB):";
            // 
            // xrlTotalFilesMBData
            // 
            this.xrlTotalFilesMBData.LocationFloat = new DevExpress.Utils.PointFloat(215.2088F, 33.00002F);
            this.xrlTotalFilesMBData.Name = "xrlTotalFilesMBData";
            this.xrlTotalFilesMBData.SizeF = new System.Drawing.SizeF(422.7916F, 23F);
            // 
            // xrlProcessedMB
            // 
            this.xrlProcessedMB.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlProcessedMB.LocationFloat = new DevExpress.Utils.PointFloat(10.00026F, 33.00002F);
            this.xrlProcessedMB.Name = "xrlProcessedMB";
            this.xrlProcessedMB.SizeF = new System.Drawing.SizeF(205.2084F, 23F);
            this.xrlProcessedMB.StylePriority.UseFont = false;
            this.xrlProcessedMB.Text = "Total files (MB):";
            // 
            // xrlFailedData
            // 
            this.xrlFailedData.LocationFloat = new DevExpress.Utils.PointFloat(215.2097F, 148.0001F);
            this.xrlFailedData.Name = "xrlFailedData";
            this.xrlFailedData.SizeF = new System.Drawing.SizeF(422.7911F, 22.99998F);
            // 
            // xrlFailed
            // 
            this.xrlFailed.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlFailed.LocationFloat = new DevExpress.Utils.PointFloat(10.00034F, 148.0001F);
            this.xrlFailed.Name = "xrlFailed";
            this.xrlFailed.SizeF = new System.Drawing.SizeF(205.2093F, 23F);
            this.xrlFailed.StylePriority.UseFont = false;
            this.xrlFailed.Text = "Files failed:";
            // 
            // xrlPercentCompleteData
            // 
            this.xrlPercentCompleteData.LocationFloat = new DevExpress.Utils.PointFloat(215.2081F, 264.1875F);
            this.xrlPercentCompleteData.Name = "xrlPercentCompleteData";
            this.xrlPercentCompleteData.SizeF = new System.Drawing.SizeF(422.7911F, 23F);
            // 
            // xrlEstimateTimeRemainingData
            // 
            this.xrlEstimateTimeRemainingData.LocationFloat = new DevExpress.Utils.PointFloat(215.2081F, 241.1875F);
            this.xrlEstimateTimeRemainingData.Name = "xrlEstimateTimeRemainingData";
            this.xrlEstimateTimeRemainingData.SizeF = new System.Drawing.SizeF(422.7911F, 23.00003F);
            // 
            // xrlTimeElapsedData
            // 
            this.xrlTimeElapsedData.LocationFloat = new DevExpress.Utils.PointFloat(215.2083F, 217.771F);
            this.xrlTimeElapsedData.Name = "xrlTimeElapsedData";
            this.xrlTimeElapsedData.SizeF = new System.Drawing.SizeF(422.791F, 22.99998F);
            // 
            // xrlMigrationRateData
            // 
            this.xrlMigrationRateData.LocationFloat = new DevExpress.Utils.PointFloat(215.2104F, 194.7709F);
            this.xrlMigrationRateData.Name = "xrlMigrationRateData";
            this.xrlMigrationRateData.SizeF = new System.Drawing.SizeF(422.7911F, 23F);
            // 
            // xrlRemainingMBData
            // 
            this.xrlRemainingMBData.LocationFloat = new DevExpress.Utils.PointFloat(215.2095F, 125.0001F);
            this.xrlRemainingMBData.Name = "xrlRemainingMBData";
            this.xrlRemainingMBData.SizeF = new System.Drawing.SizeF(422.7911F, 23.00002F);
            // 
            // xrlMigratedSuccesMBData
            // 
            this.xrlMigratedSuccesMBData.LocationFloat = new DevExpress.Utils.PointFloat(215.2095F, 79.00003F);
            this.xrlMigratedSuccesMBData.Name = "xrlMigratedSuccesMBData";
            this.xrlMigratedSuccesMBData.SizeF = new System.Drawing.SizeF(422.7911F, 23F);
            // 
            // xrlRemainingData
            // 
            this.xrlRemainingData.LocationFloat = new DevExpress.Utils.PointFloat(215.2085F, 102F);
            this.xrlRemainingData.Name = "xrlRemainingData";
            this.xrlRemainingData.SizeF = new System.Drawing.SizeF(422.791F, 23F);
            // 
            // xrlMigratedSuccessData
            // 
            this.xrlMigratedSuccessData.LocationFloat = new DevExpress.Utils.PointFloat(215.2095F, 56.00004F);
            this.xrlMigratedSuccessData.Name = "xrlMigratedSuccessData";
            this.xrlMigratedSuccessData.SizeF = new System.Drawing.SizeF(422.791F, 22.99999F);
            // 
            // xrlTotalFilesData
            // 
            this.xrlTotalFilesData.LocationFloat = new DevExpress.Utils.PointFloat(215.2083F, 10.00001F);
            this.xrlTotalFilesData.Name = "xrlTotalFilesData";
            this.xrlTotalFilesData.SizeF = new System.Drawing.SizeF(422.7916F, 23F);
            // 
            // xrlPercentCompleate
            // 
            this.xrlPercentCompleate.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlPercentCompleate.LocationFloat = new DevExpress.Utils.PointFloat(10.99987F, 264.1875F);
            this.xrlPercentCompleate.Name = "xrlPercentCompleate";
            this.xrlPercentCompleate.SizeF = new System.Drawing.SizeF(204.2085F, 23F);
            this.xrlPercentCompleate.StylePriority.UseFont = false;
            this.xrlPercentCompleate.Text = "Percent complete:";
            // 
            // xrlEstimateTimeRemaining
            // 
            this.xrlEstimateTimeRemaining.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlEstimateTimeRemaining.LocationFloat = new DevExpress.Utils.PointFloat(10.00121F, 240.7709F);
            this.xrlEstimateTimeRemaining.Name = "xrlEstimateTimeRemaining";
            this.xrlEstimateTimeRemaining.SizeF = new System.Drawing.SizeF(205.2072F, 22.99995F);
            this.xrlEstimateTimeRemaining.StylePriority.UseFont = false;
            this.xrlEstimateTimeRemaining.Text = "Estimated time remaining:";
            // 
            // xrlTimeElapsed
            // 
            this.xrlTimeElapsed.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlTimeElapsed.LocationFloat = new DevExpress.Utils.PointFloat(10.00121F, 217.7709F);
            this.xrlTimeElapsed.Name = "xrlTimeElapsed";
            this.xrlTimeElapsed.SizeF = new System.Drawing.SizeF(205.2072F, 22.99998F);
            this.xrlTimeElapsed.StylePriority.UseFont = false;
            this.xrlTimeElapsed.Text = "Time elapsed:";
            // 
            // xrlMigrationRate
            // 
            this.xrlMigrationRate.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlMigrationRate.LocationFloat = new DevExpress.Utils.PointFloat(10.00123F, 194.7709F);
            this.xrlMigrationRate.Name = "xrlMigrationRate";
            this.xrlMigrationRate.SizeF = new System.Drawing.SizeF(205.2092F, 23F);
            this.xrlMigrationRate.StylePriority.UseFont = false;
            this.xrlMigrationRate.Text = "Migration Rate Items/Sec:";
            // 
            // xrlRemainingMB
            // 
            this.xrlRemainingMB.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlRemainingMB.LocationFloat = new DevExpress.Utils.PointFloat(10.00034F, 125.0001F);
            this.xrlRemainingMB.Name = "xrlRemainingMB";
            this.xrlRemainingMB.SizeF = new System.Drawing.SizeF(205.2092F, 23.00002F);
            this.xrlRemainingMB.StylePriority.UseFont = false;
            this.xrlRemainingMB.Text = "Files remaining (MB):";
            // 
            // xrlMigratedSuccesMB
            // 
            this.xrlMigratedSuccesMB.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlMigratedSuccesMB.LocationFloat = new DevExpress.Utils.PointFloat(10.00034F, 79.00003F);
            this.xrlMigratedSuccesMB.Name = "xrlMigratedSuccesMB";
            this.xrlMigratedSuccesMB.SizeF = new System.Drawing.SizeF(205.2092F, 23F);
            this.xrlMigratedSuccesMB.StylePriority.UseFont = false;
            this.xrlMigratedSuccesMB.Text = "Files successfuly migrated (MB):";
            // 
            // xrlRemaining
            // 
            this.xrlRemaining.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlRemaining.LocationFloat = new DevExpress.Utils.PointFloat(9.999211F, 102F);
            this.xrlRemaining.Name = "xrlRemaining";
            this.xrlRemaining.SizeF = new System.Drawing.SizeF(205.2092F, 23.00001F);
            this.xrlRemaining.StylePriority.UseFont = false;
            this.xrlRemaining.Text = "Files remaining:";
            // 
            // xrlMigratedSuccess
            // 
            this.xrlMigratedSuccess.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlMigratedSuccess.LocationFloat = new DevExpress.Utils.PointFloat(10.00026F, 56.00004F);
            this.xrlMigratedSuccess.Name = "xrlMigratedSuccess";
            this.xrlMigratedSuccess.SizeF = new System.Drawing.SizeF(205.2093F, 22.99999F);
            this.xrlMigratedSuccess.StylePriority.UseFont = false;
            this.xrlMigratedSuccess.Text = "Files successfuly migrated:";
            // 
            // xrlTotalFiles
            // 
            this.xrlTotalFiles.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlTotalFiles.LocationFloat = new DevExpress.Utils.PointFloat(10.00001F, 10.00001F);
            this.xrlTotalFiles.Name = "xrlTotalFiles";
            this.xrlTotalFiles.SizeF = new System.Drawing.SizeF(205.2084F, 23F);
            this.xrlTotalFiles.StylePriority.UseFont = false;
            this.xrlTotalFiles.Text = "Total files:";
            // 
            // TopMargin
            // 
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            this.TopMargin.Visible = false;
            // 
            // BottomMargin
            // 
            this.BottomMargin.HeightF = 93F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // ReportHeader
            // 
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrTitleIcon,
            this.xrlDalvaLinVersionData,
            this.xrlDalvaLinVersion,
            this.xrLine2,
            this.xrlJobName,
            this.xrlJobNameData,
            this.xrlTitle});
            this.ReportHeader.HeightF = 182.9617F;
            this.ReportHeader.Name = "ReportHeader";
            // 
            // xrTitleIcon
            // 
            this.xrTitleIcon.Image = ((System.Drawing.Image)(resources.GetObject("xrTitleIcon.Image")));
            this.xrTitleIcon.LocationFloat = new DevExpress.Utils.PointFloat(248.9583F, 0F);
            this.xrTitleIcon.Name = "xrTitleIcon";
            this.xrTitleIcon.SizeF = new System.Drawing.SizeF(153.1247F, 70.83334F);
            // 
            // xrlDalvaLinVersionData
            // 
            this.xrlDalvaLinVersionData.LocationFloat = new DevExpress.Utils.PointFloat(159.0838F, 112.7083F);
            this.xrlDalvaLinVersionData.Name = "xrlDalvaLinVersionData";
            this.xrlDalvaLinVersionData.SizeF = new System.Drawing.SizeF(487.9167F, 23F);
            // 
            // xrlDalvaLinVersion
            // 
            this.xrlDalvaLinVersion.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlDalvaLinVersion.LocationFloat = new DevExpress.Utils.PointFloat(7.000494F, 112.7083F);
            this.xrlDalvaLinVersion.Name = "xrlDalvaLinVersion";
            this.xrlDalvaLinVersion.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrlDalvaLinVersion.StylePriority.UseFont = false;
            this.xrlDalvaLinVersion.Text = "DalvaLin Version:";
            // 
            // xrLine2
            // 
            this.xrLine2.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.xrLine2.LineWidth = 5;
            this.xrLine2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 158.7083F);
            this.xrLine2.Name = "xrLine2";
            this.xrLine2.SizeF = new System.Drawing.SizeF(647.0004F, 11.92F);
            this.xrLine2.StylePriority.UseBorderDashStyle = false;
            this.xrLine2.StylePriority.UseForeColor = false;
            // 
            // xrlJobName
            // 
            this.xrlJobName.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlJobName.LocationFloat = new DevExpress.Utils.PointFloat(7.000494F, 135.7083F);
            this.xrlJobName.Name = "xrlJobName";
            this.xrlJobName.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrlJobName.StylePriority.UseFont = false;
            this.xrlJobName.Text = "Job Name:";
            // 
            // xrlJobNameData
            // 
            this.xrlJobNameData.LocationFloat = new DevExpress.Utils.PointFloat(159.0838F, 135.7083F);
            this.xrlJobNameData.Name = "xrlJobNameData";
            this.xrlJobNameData.SizeF = new System.Drawing.SizeF(487.9167F, 23F);
            // 
            // xrlTitle
            // 
            this.xrlTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrlTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 80.16669F);
            this.xrlTitle.Name = "xrlTitle";
            this.xrlTitle.SizeF = new System.Drawing.SizeF(647.0005F, 23F);
            this.xrlTitle.StylePriority.UseFont = false;
            this.xrlTitle.StylePriority.UseTextAlignment = false;
            this.xrlTitle.Text = "Job Summary Report";
            this.xrlTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // JobReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.tsrDetail,
            this.TopMargin,
            this.BottomMargin,
            this.ReportHeader});
            this.Margins = new System.Drawing.Printing.Margins(100, 101, 0, 93);
            this.Version = "12.2";
            ((System.ComponentModel.ISupportInitialize)(simpleDiagram3D1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pie3DSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tsrChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.XtraReports.UI.DetailBand tsrDetail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.XRLabel xrlTitle;
        private DevExpress.XtraReports.UI.XRLabel xrlDalvaLinVersionData;
        private DevExpress.XtraReports.UI.XRLabel xrlDalvaLinVersion;
        private DevExpress.XtraReports.UI.XRLine xrLine2;
        private DevExpress.XtraReports.UI.XRLabel xrlJobName;
        private DevExpress.XtraReports.UI.XRLabel xrlJobNameData;
        private DevExpress.XtraReports.UI.XRLabel xrlPercentCompleteData;
        private DevExpress.XtraReports.UI.XRLabel xrlEstimateTimeRemainingData;
        private DevExpress.XtraReports.UI.XRLabel xrlTimeElapsedData;
        private DevExpress.XtraReports.UI.XRLabel xrlMigrationRateData;
        private DevExpress.XtraReports.UI.XRLabel xrlRemainingMBData;
        private DevExpress.XtraReports.UI.XRLabel xrlMigratedSuccesMBData;
        private DevExpress.XtraReports.UI.XRLabel xrlRemainingData;
        private DevExpress.XtraReports.UI.XRLabel xrlMigratedSuccessData;
        private DevExpress.XtraReports.UI.XRLabel xrlTotalFilesData;
        private DevExpress.XtraReports.UI.XRLabel xrlPercentCompleate;
        private DevExpress.XtraReports.UI.XRLabel xrlEstimateTimeRemaining;
        private DevExpress.XtraReports.UI.XRLabel xrlTimeElapsed;
        private DevExpress.XtraReports.UI.XRLabel xrlMigrationRate;
        private DevExpress.XtraReports.UI.XRLabel xrlRemainingMB;
        private DevExpress.XtraReports.UI.XRLabel xrlMigratedSuccesMB;
        private DevExpress.XtraReports.UI.XRLabel xrlRemaining;
        private DevExpress.XtraReports.UI.XRLabel xrlMigratedSuccess;
        private DevExpress.XtraReports.UI.XRLabel xrlTotalFiles;
        private DevExpress.XtraReports.UI.XRLabel xrlFailedData;
        private DevExpress.XtraReports.UI.XRLabel xrlFailed;
        private DevExpress.XtraReports.UI.XRLabel xrlProcessedMB;
        private DevExpress.XtraReports.UI.XRLabel xrlTotalFilesMBData;
        private DevExpress.XtraReports.UI.XRLabel xrlAverageMB;
        private DevExpress.XtraReports.UI.XRLabel xrlAverageMBData;
        private DevExpress.XtraReports.UI.XRPictureBox xrTitleIcon;
        private DevExpress.XtraReports.UI.XRChart tsrChart;
    }
}
