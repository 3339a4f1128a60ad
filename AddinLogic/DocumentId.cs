using System;

namespace Addin.Logic
{
    /// <summary>
    /// Identifies an open document by its full path. Two ids are equal when their paths differ
    /// only in case, as file names do on Windows; the id serves as a dictionary key.
    /// </summary>
    public sealed class DocumentId
    {
        private readonly string value;

        public DocumentId(string fullName)
        {
            value = fullName;
        }

        public string Value
        {
            get { return value; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as DocumentId;
            return !ReferenceEquals(other, null) && string.Equals(value, other.value, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(value);
        }

        public static bool operator ==(DocumentId left, DocumentId right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(DocumentId left, DocumentId right)
        {
            return !(left == right);
        }
    }
}
