/*
 * Exception type whose three constructors all pass the message to Exception, and only one also
 * records a file name.
 */
using System;

namespace SharpMod.Exceptions
{
    public class SharpModException : Exception
    {
        public string ErrorFile { get; set; }

        public SharpModException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Chains to the message-only constructor and then sets ErrorFile, so the other two
        /// constructors leave it null.
        /// </summary>
        public SharpModException(string message, string errorFile)
            : this(message)
        {
            this.ErrorFile = errorFile;
        }


        public SharpModException(string message, Exception baseException) : base(message, baseException)
        {

        }
    }
}
