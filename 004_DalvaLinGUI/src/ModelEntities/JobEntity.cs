/*
 * Holds one job's data in a form meant for data-bound display. DisplayName attributes give the
 * visible columns readable headers. Browsable(false) hides the numeric Id and the wrapped Job
 * object from the display while keeping them on the row.
 */
using System;
using System.ComponentModel;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Utils;

namespace DalvaLin.GUI.ModelEntities
{
    internal class JobEntity
    {
        [Browsable(false)]
        public int Id { get; set; }

        [DisplayName("Status")]
        public JobStatus Status { get; set; }
        [DisplayName("Job Name")]
        public string Name { get; set; }
        [DisplayName("Source Type")]
        public string SourceType { get; set; }
        [DisplayName("Destination Type")]
        public string DestinationType { get; set; }
        [DisplayName("Description")]
        public string Description { get; set; }
        [DisplayName("Progress")]
        public int Progress { get; set; }

        [Browsable(false)]
        public Job JobObject { get; set; }

    }
}
