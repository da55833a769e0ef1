// Stand-in for MicroStation's API (Bentley.Exceptions): only the members this product calls.
using System;

namespace Bentley.Exceptions
{
    public enum ExceptionCategory
    {
        Usage
    }

    public class BaseException : Exception
    {
        public BaseException(string message, ExceptionCategory category) : base(message) { Category = category; }

        public ExceptionCategory Category { get; }
    }
}
