/*
 * Fills a DevExpress report with one job's figures: the constructor builds the designed layout,
 * then copies counts, sizes and times from a JobReportData into fixed labels, converting sizes to
 * MB and times to readable text. Last, it adds three pie points (success, fail, remain) to the
 * chart's single series, unless the job has no items.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DalvaLin.Common;
using DevExpress.XtraCharts;
namespace DalvaLin.Reports.JobReport
{
    public partial class JobReport : DevExpress.XtraReports.UI.XtraReport
    {
        public JobReport(JobReportData data)
        {
            // Must run first, because it creates the labels and chart that InitDataField writes
            // into.
            InitializeComponent();
            InitDataField(data);
        }
        private void InitDataField(JobReportData data)
        {
            xrlDalvaLinVersionData.Text = "1.1";
            #region JobInfo section
            xrlJobNameData.Text = data.Name;
            xrlTotalFilesData.Text = data.TotalItemsCount.ToString();
            // Divides by 1024 twice and keeps three decimals, so 5,242,880 becomes "5.000".
            xrlTotalFilesMBData.Text = (data.TotalItemsSize/1024.0/1024.0).ToString("0.000");
            xrlAverageMBData.Text = (data.AverageItemsSize / 1024.0 / 1024.0).ToString("0.000");
            #endregion

            #region Status info section

            xrlMigratedSuccessData.Text = data.ItemSuccessfullyMigratedCount.ToString();
            xrlFailedData.Text = data.ItemFailedCount.ToString();
            xrlRemainingData.Text = data.ItemRemainingCount.ToString();
            xrlMigratedSuccesMBData.Text =
                (data.ItemSuccessfullyMigratedSize / 1024.0 / 1024.0).ToString("0.000");
            xrlRemainingMBData.Text = (data.ItemRemainingSize / 1024.0 / 1024.0).ToString("0.000");
            xrlMigrationRateData.Text = String.Format("{0} Items/Sec", data.MigrationRate.ToString("0.00"));
            // Treats the value as milliseconds: 1500 shows as "1.50sec".
            xrlTimeElapsedData.Text = (data.TimeElapsed / 1000.0).ToString("0.00") + "sec";
            // 90,061,000 ms gives 1 day, 1 h, 1 m, 1 s, shown as "01 day 01h:01m:01s".
            TimeSpan ts1 = TimeSpan.FromMilliseconds(data.EstimatedTime);
            xrlEstimateTimeRemainingData.Text =
                String.Format("{0:D2} day {1:D2}h:{2:D2}m:{3:D2}s", ts1.Days,
                               ts1.Hours,
                               ts1.Minutes,
                               ts1.Seconds
                               );
            xrlPercentCompleteData.Text = data.PercentComplete + "%";
            #endregion
            #region Chart section
            // With no items, the chart is left with no points, and the labels above are already
            // filled.
            if (data.TotalItemsCount == 0)
                return;
            // Every point is scaled by the same total, so slice shares match the raw counts: a
            // total of 200 and 50 successes gives 100.
            var success = new SeriesPoint("successfully",  ((double)(data.TotalItemsCount) * data.ItemSuccessfullyMigratedCount / 100.0));
            var fail = new SeriesPoint("fail", ((double)(data.TotalItemsCount) * data.ItemFailedCount / 100.0));
            var remain = new SeriesPoint("remain", ((double)(data.TotalItemsCount) * data.ItemRemainingCount / 100.0));
            TextAnnotation successTA = success.Annotations.AddTextAnnotation("successfully", "Success");
            TextAnnotation failTA = fail.Annotations.AddTextAnnotation("fail", "Fail");
            TextAnnotation remainTA = remain.Annotations.AddTextAnnotation("remain", "Remaining");
            // Fixed-width annotations label the slices, since the designer hides the series
            // labels.
            successTA.AutoSize = false;
            failTA.AutoSize = false;
            remainTA.AutoSize = false;

            successTA.Width = 200;
            failTA.Width = 200;
            remainTA.Width = 200;
            tsrChart.Series[0].Points.Add(success);
            tsrChart.Series[0].Points.Add(fail);
            tsrChart.Series[0].Points.Add(remain);
            #endregion
        }
        
    }
}
