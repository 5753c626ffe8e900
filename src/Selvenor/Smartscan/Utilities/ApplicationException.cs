/*
 * Defines an exception type that adds nothing to Exception and only passes its three standard
 * constructor forms to the base.
 */
using System;

namespace Selvenor.Smartscan.Utilities
{
    public class ApplicationException : Exception
    {
        public ApplicationException() : base()
        { }

        public ApplicationException(string message)
            : base(message)
        { }

        public ApplicationException(string message, Exception inner)
            : base(message, inner)
        { }
    }
} 
