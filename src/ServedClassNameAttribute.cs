using System;

namespace ASCOM
{
    /// <summary>
    /// The display name under which a driver class is served to clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServedClassNameAttribute : Attribute
    {
        public ServedClassNameAttribute(string servedClassName)
        {
            DisplayName = servedClassName;
        }

        public string DisplayName { get; private set; }
    }
}
