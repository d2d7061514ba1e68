using System;

namespace Data
{
    /// <summary>
    /// This class is instantiated to access any properties specified in the DataColumn ctor.
    /// Ex: ((DataColumnAttribute)property.GetCustomAttributes(typeof(DataColumnAttribute), false)[0]).IsPrimaryKey;
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class DataColumnAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple is false, so index [0] is the only match. Arguments must be compile-time
        /// constants, typeof or arrays. The flags default to false and DefaultValue to null.
        /// </summary>
        public DataColumnAttribute(string name, bool isPrimaryKey = false, bool isAutoincrement = false, object defaultValue = null)
        {
            Name = name;
            IsPrimaryKey = isPrimaryKey;
            IsAutoincrement = isAutoincrement;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Private setters fix every value at construction.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        public bool IsPrimaryKey
        {
            get;
            private set;
        }
        public bool IsAutoincrement
        {
            get;
            private set;
        }

        public object DefaultValue
        {
            get;
            private set;
        }

       }
}
