/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * straight to Exception.
 */
using System;

namespace PartGroupsEditor
{
    public class PartException : Exception
    {
        public PartException() 
            : base()
        {
        }

        public PartException(string message) 
            : base(message)
        {
        }

        public PartException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
