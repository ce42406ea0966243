/*
 * Exception for version checks. The private parameterless constructor leaves a message, an inner
 * exception or both as the only public choices.
 */
using System;

namespace TachoGraphApp.DependencyInterfaces
{
    public class VersionCheckException : Exception
    {
        private VersionCheckException()
            : base("Exception") { }

        public VersionCheckException(string message)
            : base(message) { }

        /// <summary>
        /// Wraps a cause with an empty message.
        /// </summary>
        public VersionCheckException(Exception innerException)
            : base("", innerException) { }

        public VersionCheckException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
