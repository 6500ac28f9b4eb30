using System;

namespace DalvaLin.Exceptions
{
    /// <summary>
    /// The user mapping does not fit the items; the job pauses until it is corrected.
    /// </summary>
    public class IncorrectMappingException : Exception
    {
        public IncorrectMappingException(string message) : base(message) { }
    }

    /// <summary>
    /// The migration can't go on; the job fails.
    /// </summary>
    public class MigrationFailedException : Exception
    {
        public MigrationFailedException(string message) : base(message) { }

        public MigrationFailedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
