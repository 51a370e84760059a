using System;

namespace Exo_ApiWrapper_NET
{
    /// <summary>
    /// Thrown when Exo_Api.dll or one of its exports cannot be loaded.
    /// </summary>
    public class ExoApiException : Exception
    {
        public ExoApiException(string message) : base(message)
        {
        }
    }
}
