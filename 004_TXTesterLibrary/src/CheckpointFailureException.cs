/*
 * Exception subclass whose only constructor forwards a message to Exception.
 */
using System;

namespace TXTesterLibrary
{
    public class CheckpointFailureException : Exception
    {
        public CheckpointFailureException(String message) : base(message)
        {
            
        }
    }
}
