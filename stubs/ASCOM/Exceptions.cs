// Stand-in for the ASCOM Platform's exception library, which no package registry serves here.
// It holds only the exceptions and constructors that the drivers call.
using System;

namespace ASCOM
{
    /// <summary>
    /// This stub's DriverException holds only a message, unlike ASCOM's, which also carries an
    /// error number that its subclasses set to their own codes.
    /// </summary>
    public class DriverException : Exception
    {
        public DriverException(string message) : base(message)
        {
        }
    }

    public class NotConnectedException : DriverException
    {
        public NotConnectedException() : base("Not connected.")
        {
        }
    }

    public class MethodNotImplementedException : DriverException
    {
        public MethodNotImplementedException(string method) : base(method + " is not implemented.")
        {
        }
    }

    public class PropertyNotImplementedException : DriverException
    {
        public PropertyNotImplementedException() : base("The property is not implemented.")
        {
        }

        public PropertyNotImplementedException(string property) : base(property + " is not implemented.")
        {
        }

        public PropertyNotImplementedException(string property, bool accessorSet)
            : base(property + (accessorSet ? " write" : " read") + " is not implemented.")
        {
        }
    }

    public class InvalidValueException : DriverException
    {
        public InvalidValueException() : base("Invalid value.")
        {
        }
    }
}
