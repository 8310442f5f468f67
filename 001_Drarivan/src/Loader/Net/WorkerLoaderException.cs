using System;

namespace Drarivan.Loader.Net
{
    /// <summary>
    /// Thrown when the worker library cannot be extracted or loaded.
    /// </summary>
    [Serializable]
    internal class WorkerLoaderException : Exception
    {
        internal WorkerLoaderException(string message) : base(message)
        {
        }
    }
}
