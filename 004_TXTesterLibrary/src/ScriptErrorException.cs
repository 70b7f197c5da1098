/*
 * Exception subclass whose only constructor forwards a message to System.Exception.
 */
using System;

namespace TXTesterLibrary
{
    public class ScriptErrorException : System.Exception
    {
        public ScriptErrorException(String message) : base(message)
        {
            
        }
    }
}
