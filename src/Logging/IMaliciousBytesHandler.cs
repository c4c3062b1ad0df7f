namespace LansaLix.Logging
{
    /// <summary>
    /// Told of bytes from the network that could not be read, so the sender can be blamed.
    /// </summary>
    public interface IMaliciousBytesHandler
    {
        /// <summary>Returns whether the error was put down to a sender.</summary>
        bool HandleMaliciousBytesError(string errorMsg);
    }
}
