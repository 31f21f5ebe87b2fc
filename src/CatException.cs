/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * straight to Exception.
 */
using System;

namespace PartGroupsEditor
{
    public class CatException : Exception
    {
        public CatException() 
            : base()
        {
        }

        public CatException(string message) 
            : base(message)
        {
        }

        public CatException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
