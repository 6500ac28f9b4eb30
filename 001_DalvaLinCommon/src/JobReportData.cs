/*
 * Holds a migration job's progress snapshot as a data contract. Each property is a plain get/set
 * over its backing field, with no checks and no derived values. Counts, sizes, rate, times and
 * percentage are therefore only as consistent as whatever code fills them in. Only members marked
 * DataMember are carried when the object is serialized.
 */
using System.Runtime.Serialization;

namespace DalvaLin.Common
{
    /// <summary>
    /// DataContract serializes members only when they are marked DataMember, so a new property
    /// without that attribute is silently left out of the sent data.
    /// </summary>
    [DataContract]
    public class JobReportData
    {
        #region Private Members

        private string _name;
        private JobStatus _status;
        private int _totalItemsCount;
        private long _totalItemsSize;
        private double _averageItemsSize;
        private int _itemProcessedCount;
        private int _itemSuccessfullyMigratedCount;
        private int _itemFailedCount;
        /// <summary>
        /// Not derived here from TotalItemsCount minus ItemProcessedCount; it must be set
        /// separately or it stays 0.
        /// </summary>
        private int _itemRemainingCount;
        private long _itemSuccessfullyMigratedSize;
        private long _itemRemainingSize;
        private double _migrationRate;
        private long _timeElapsed;
        private long _estimatedTime;
        private int _percentComplete;

        #endregion // Private Members

        #region Public Properties

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public JobStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DataMember]
        public int TotalItemsCount
        {
            get { return _totalItemsCount; }
            set { _totalItemsCount = value; }
        }
        /// <summary>
        /// An attribute binds to the next declaration even across a blank line, so this DataMember
        /// applies to TotalItemsSize below; the same holds for each following property.
        /// </summary>
        [DataMember]

        public long TotalItemsSize
        {
            get { return _totalItemsSize; }
            set { _totalItemsSize = value; }
        }
        [DataMember]

        public double AverageItemsSize
        {
            get { return _averageItemsSize; }
            set { _averageItemsSize = value; }
        }
        [DataMember]

        public int ItemProcessedCount
        {
            get { return _itemProcessedCount; }
            set { _itemProcessedCount = value; }
        }
        [DataMember]

        public int ItemSuccessfullyMigratedCount
        {
            get { return _itemSuccessfullyMigratedCount; }
            set { _itemSuccessfullyMigratedCount = value; }
        }
        [DataMember]

        public int ItemFailedCount
        {
            get { return _itemFailedCount; }
            set { _itemFailedCount = value; }
        }
        [DataMember]

        public int ItemRemainingCount
        {
            get { return _itemRemainingCount; }
            set { _itemRemainingCount = value; }
        }
        [DataMember]

        public long ItemSuccessfullyMigratedSize
        {
            get { return _itemSuccessfullyMigratedSize; }
            set { _itemSuccessfullyMigratedSize = value; }
        }
        [DataMember]

        public long ItemRemainingSize
        {
            get { return _itemRemainingSize; }
            set { _itemRemainingSize = value; }
        }
        [DataMember]

        public double MigrationRate
        {
            // Unlike the nullable JobConfiguration.MigrationRate, whose setter rejects values of 0
            // or less, this rate has no check and takes any double.
            get { return _migrationRate; }
            set { _migrationRate = value; }
        }
        [DataMember]

        public long TimeElapsed
        {
            get { return _timeElapsed; }
            set { _timeElapsed = value; }
        }
        [DataMember]

        public long EstimatedTime
        {
            get { return _estimatedTime; }
            set { _estimatedTime = value; }
        }
        [DataMember]

        public int PercentComplete
        {
            // Not clamped, so a value outside 0 to 100 is stored and sent as given.
            get { return _percentComplete; }
            set { _percentComplete = value; }
        }

        #endregion // Public Properties
    }
}
