/*
 * Adds a Tcl command that loads a job configuration from an XML file into a named job, or writes a
 * named job's configuration out to an XML file. Initialize creates the API client that both
 * subcommands use, so it must run before Execute. Execute picks the subcommand from the second
 * argument. Both helpers find the job by matching its configuration name against the third
 * argument and use the fourth argument as the file path. An unknown subcommand leaves result
 * unchanged and still returns Ok.
 */
#region Using Directives

using System;
using System.Linq;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Interpreters.ClientAPI;

#endregion

namespace DalvaLin.Interpreters.Tcl
{
    [System.CLSCompliant(false)]
    public class ConfigurationCommand : TclCommand
    {
        private ClientAPIClient ConfigurationClientAPIClient;

        public ConfigurationCommand(Action<Object> printer)
            : base("Configuration", printer)
        {
            Syntax = "Configuration load|save filename";
        }

        #region Overridden abstract Methods

        protected override int ArgumentCount => 3;

        public override ReturnCode Initialize(
            Interpreter interpreter,
            IClientData clientData,
            ref Result result)
        {
            ConfigurationClientAPIClient = new ClientAPIClient();

            return base.Initialize(interpreter, clientData, ref result);
        }

        protected override ReturnCode Execute(ArgumentList arguments, ref Result result)
        {
            // Index 0 holds the command name itself, so the subcommand is at index 1.
            var subCommand = (string)arguments[1];

            switch (subCommand)
            {
                case "load":
                    result = LoadConfig(arguments);
                    break;
                case "save":
                    result = SaveConfig(arguments);
                    break;
            }
            return ReturnCode.Ok;
        }

        #endregion Overridden abstract Methods

        private Result SaveConfig(ArgumentList arguments)
        {
            // With the command name counted, four entries means: command, subcommand, job name,
            // file path.
            if (arguments.Count < 4)
                throw new ApplicationException("save needs job name"
                    + " and/or filename");

            var jobs = ConfigurationClientAPIClient.GetJobList().ToList();
            // FindIndex returns -1 when no job's configuration name equals the given name, and the
            // first match otherwise.
            var index = jobs.FindIndex(job => job.Configuration.Name == (string)arguments[2]);
            if (index < 0)
                throw new ApplicationException("no such job");

            jobs[index].Configuration.SaveToXml((string)arguments[3]);

            return Result.NoValue;
        }

        private Result LoadConfig(ArgumentList arguments)
        {
            if (arguments.Count < 4)
                throw new ApplicationException("load needs job name"
                    + " and/or filename");

            // The file is read before the job list is fetched, so a failed load throws before any
            // job is edited or created.
            var configuration = JobConfiguration.LoadFromXml((string)arguments[3]);

            var jobs = ConfigurationClientAPIClient.GetJobList().ToList();
            var index = jobs.FindIndex(job => job.Configuration.Name == (string)arguments[2]);
            // The job takes the name given on the command line, overriding any name stored in the file.
            configuration.Name = (string)arguments[2];

            // An existing job of that name is edited in place by its list position.
            if (index >= 0)
            {
                ConfigurationClientAPIClient.EditJob(index, configuration);
            }
            else
            {
                // When no job has that name, a new Migration job is created from the loaded
                // configuration.
                ConfigurationClientAPIClient.CreateJob(JobTypes.Migration, configuration);
            }

            return Result.NoValue;
        }
    }
}
