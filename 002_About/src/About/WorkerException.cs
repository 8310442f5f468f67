/*
 * Defines WorkerException, a serializable exception with three constructors that pass an optional
 * message and inner exception to System.Exception.
 */
namespace About {
    [System.Serializable()]
    internal class WorkerException : System.Exception, System.Runtime.Serialization.ISerializable {
        public WorkerException() {
        }
        public WorkerException(string message) : 
                base(message) {
        }
        public WorkerException(string message, System.Exception innerException) : 
                base(message, innerException) {
        }
    }
}
