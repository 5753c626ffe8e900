using System;

namespace Selvenor.Smartscan.Ui
{
    /// <summary>
    /// This exception is to wrap any exception caused by sqlite DB access errors.
    /// </summary>
    public class DbAccessException : Exception
    {
        /// <summary>
        /// Pass the sqlite error as innerException so its stack trace is kept.
        /// </summary>
        public DbAccessException()
        {
        }

        public DbAccessException(string message)
            : base(message)
        {
        }

        public DbAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
