/*
 * Adds a Tcl command that lists jobs, starts or stops one, and returns a text summary of a job's
 * configuration or of its report statistics. Initialize creates the job client and the report
 * client used later, so it must run before Execute. Execute fetches the job list on every call.
 * "list" returns straight away. Every other subcommand needs a job name, which is matched against
 * configuration names to get the job's position in that freshly fetched list. The helpers receive
 * either the job itself or that position, and StartJob and StopJob address the job by that
 * position.
 */
#region Using Directives

using System;
using System.Linq;
using System.Text;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Interpreters.ClientAPI;
using DalvaLin.Interpreters.ReportAPI;

#endregion

namespace DalvaLin.Interpreters.Tcl
{
    [System.CLSCompliant(false)]
    public class JobCommand : TclCommand
    {
        private ClientAPIClient JobsClientAPIClient;
        private ReportAPIClient JobsReportAPIClient;

        #region Conctructors

        public JobCommand(Action<Object> printer)
            : base("Job", printer)
        {
            Syntax = "Job list|start|stop|stats name";
        }

        #endregion

        #region Overridden abstract Methods

        protected override int ArgumentCount => 1;

        public override ReturnCode Initialize(
            Interpreter interpreter,
            IClientData clientData,
            ref Result result)
        {
            JobsClientAPIClient = new ClientAPIClient();
            JobsReportAPIClient = new ReportAPIClient();

            return base.Initialize(interpreter, clientData, ref result);
        }

        protected override ReturnCode Execute(ArgumentList arguments, ref Result result)
        {
            // Index 0 is the command name; the subcommand comes next.
            var subCommand = (string)arguments[1];
            // The list is fetched before dispatch, so even a "list" call queries the client once,
            // and the indexes used below refer to this snapshot.
            var jobs = JobsClientAPIClient.GetJobList().ToList();
            switch (subCommand)
            {
                case "list":
                    // "-i" narrows the list to jobs that are Running or Stopped; any other third
                    // argument is ignored and all names are returned.
                    if (arguments.Count > 2 && arguments[2].ToString() == "-i")
                    {
                        result = new StringList(jobs.Where(s => s.Status == JobStatus.Running || s.Status == JobStatus.Stopped).Select(s => s.Configuration.Name));
                    }
                    else
                    {
                        result = new StringList(jobs.Select(s => s.Configuration.Name)); // Return all the jobs in the list
                    }
                    return ReturnCode.Ok;
            }

            // NOTE: Okay, we need an explicit job name.
            if (arguments.Count < 3)
                throw new ApplicationException("start|stop|stats need job name");

            var jobName = (string)arguments[2];
            // The first job whose configuration name matches wins; -1 means none did.
            var index = jobs.FindIndex(job => job.Configuration.Name == jobName);

            // NOTE: If no job could be found, return a non-zero return code.
            if (index < 0)
            {
                result = "no such job";
                return ReturnCode.Error;
            }

            switch (subCommand)
            {
                case "start":
                    result = Start(jobs[index], index);
                    break;
                case "stop":
                    result = Stop(index);
                    break;
                case "config":
                    result = GetJobConfig(jobs[index]);
                    break;
                case "stats":
                    result = GetJobReportData(jobs[index].Configuration.Name);
                    break;
                // An unknown subcommand only gets here after a matching job name was found. For
                // example, "Job foo" throws the missing-name exception, and "Job foo x" with no
                // job x returns "no such job".
                default:
                    result = "invalid sub-command";
                    break;
            }
            return ReturnCode.Ok;
        }

        #endregion

        /// <summary>
        /// The source and destination authorization data come from the job's own configuration and
        /// are sent together with its list position.
        /// </summary>
        private Result Start(Job job, int index)
        {
            JobsClientAPIClient.StartJob(index, job.Configuration.SourceConfiguration.AuthorizationData, job.Configuration.DestinationConfiguration.AuthorizationData);
            // The command's result is a fixed 1; nothing from StartJob is passed back.
            return 1;
        }

        private Result Stop(int index)
        {
            JobsClientAPIClient.StopJob(index);
            return 1;
        }

        /// <summary>
        /// Builds one "Label: value" line per field; the "Created" line shows ItemsCount.
        /// </summary>
        private static Result GetJobConfig(Job job)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Name: " + job.Configuration.Name);
            sb.AppendLine("Status: " + job.Status);
            sb.AppendLine("Created: " + job.ItemsCount);
            sb.AppendLine("Processed: " + job.ItemsProcessed);
            sb.AppendLine("Threads: " + job.Configuration.ThreadCount);
            sb.AppendLine("SourceType: " + job.Configuration.SourceConfiguration.SourceType);
            sb.AppendLine("DestinationType: " + job.Configuration.DestinationConfiguration.DestinationType);
            return sb.ToString();
        }

        private Result GetJobReportData(string jobName)
        {
            // The report is requested by job name, not by list position.
            var reportData = JobsReportAPIClient.GetTaskReportData(jobName);

            var sb = new StringBuilder();
            sb.AppendLine("Name: " + reportData.Name);
            sb.AppendLine("Total Items:" + reportData.TotalItemsCount);
            // Bytes are divided by 1024 twice to give MB and formatted with "N". For example,
            // 5242880 bytes gives 5.00 under a culture that uses two decimals.
            sb.AppendLine("Total Size:" + (reportData.TotalItemsSize / 1024.0 / 1024.0).ToString("N") + "MB");
            sb.AppendLine("Migrated Items:" + reportData.ItemSuccessfullyMigratedCount);
            sb.AppendLine("Migrated Size:" + (reportData.ItemSuccessfullyMigratedSize / 1024.0 / 1024.0).ToString("N") + "MB");
            sb.AppendLine("Items Remaining:" + reportData.ItemRemainingCount);
            sb.AppendLine("Size Remaining:" + (reportData.ItemRemainingSize / 1024.0 / 1024.0).ToString("N") + "MB");
            sb.AppendLine("Failed Items:" + reportData.ItemFailedCount);
            sb.AppendLine("Average File Size:" + (reportData.AverageItemsSize / 1024.0 / 1024.0).ToString("N") + "MB");
            // MigrationRate is turned into text with "N" first, so the format item inserts that
            // text as it is before "MB/s".
            sb.AppendLine("Transfer Rate:" + string.Format("{0:F}MB/s", reportData.MigrationRate.ToString("N")));
            // TimeElapsed is divided by 1000 to give seconds; for example, 90500 gives 90.50s.
            sb.AppendLine("Time Elapsed:" + (reportData.TimeElapsed / 1000.0).ToString("N") + "s");
            // EstimatedTime is read as milliseconds. For example, 93784000 splits into 1 day, 2
            // hours, 3 minutes and 4 seconds, printed as 1d:02h:03m:04s.
            TimeSpan estimated = TimeSpan.FromMilliseconds(reportData.EstimatedTime);
            sb.AppendLine("Estimated Time:" + (string.Format("{0:D}d:{1:D2}h:{2:D2}m:{3:D2}s", estimated.Days, estimated.Hours, estimated.Minutes, estimated.Seconds)));
            sb.AppendLine("Percent Complete:" + (reportData.PercentComplete) + "%");
            return sb.ToString();
        }
    }
}
