namespace FileSystemUtilities
{
    using System;
    using System.Runtime.Serialization;

    /// <inheritdoc />
    /// <summary>
    /// Represents an exception when the IconImageList Size is unsupported by the underlying <see cref="T:Shell32.IShellItemImageFactory" />.
    /// </summary>
#pragma warning disable RCS1194 // Implement exception constructors.
    public class UnableToGetIconImageList : Exception
#pragma warning restore RCS1194 // Implement exception constructors.
    {
        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:FileSystemUtilities.UnableToGetIconImageList" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public UnableToGetIconImageList(string message)
            : base(message)
        {
            // Nothing in here
        }

        /// <inheritdoc />
        /// <summary>   Initializes a new instance of the <see cref="UnableToGetIconImageList"/> class. </summary>
        /// <param name="message">      The error message that explains the reason for the exception. </param>
        /// <param name="innerException"> The exception that caused the current exception. </param>
        public UnableToGetIconImageList(string message, Exception innerException)
            : base(message, innerException)
        {
            // Nothing in here
        }

        /// <inheritdoc />
        /// <summary>   Initializes a new instance of the <see cref="UnableToGetIconImageList"/> class. </summary>
        /// <param name="serializationInfo">    The information. </param>
        /// <param name="streamingContext"> The streaming context. </param>
        protected UnableToGetIconImageList(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
            // Nothing in here
        }
    }
}
