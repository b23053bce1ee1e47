using System;

namespace DiagProtocol
{
    // Marks a property as part of the serialised block; fields are processed in ascending order.
    [AttributeUsage(AttributeTargets.Property)]
    public class SerialisationFieldAttribute : Attribute
    {
        public int Order { get; }

        /// <summary>
        /// Only the relative order matters, so gaps between Order values are allowed.
        /// </summary>
        public SerialisationFieldAttribute(int order)
        {
            Order = order;
        }
    }

    // Fixed size in bytes of a string or bool field.
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldSizeAttribute : Attribute
    {
        private int length;

        public FieldSizeAttribute(int _length)
        {
            length = _length;
        }

        public int GetLength()
        {
            return length;
        }
    }

    // Interface version from which a field is present in the block.
    [AttributeUsage(AttributeTargets.Property)]
    public class InterfaceVerAttribute : Attribute
    {
        public U_SemVer Version { get; }

        /// <summary>
        /// The pre-release and build parts are left null. PropertySupport compares only the minor
        /// number of this version.
        /// </summary>
        public InterfaceVerAttribute(int major, int minor, int patch)
        {
            Version = new U_SemVer(major, minor, patch, null, null);
        }
    }
}
