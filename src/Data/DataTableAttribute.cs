using System;

namespace Data
{
    /// <summary>
    /// Names the table a DataEntry subclass is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class DataTableAttribute : Attribute
    {
        public DataTableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
