using System;
using System.Windows.Input;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Represents a naming scheme with a title and an Apply command that the user can use to apply the scheme.
    /// </summary>
    public class NamingScheme : IEquatable<NamingScheme>
    {
        private string _title = String.Empty;
        private ICommand _applyCommand = null;

        public NamingScheme()
        {
        }

        /// <summary>
        /// Reflects the title of the Scheme, which will be displayed to end-users.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// The Command that will be run when the user applies the Scheme.
        /// </summary>
        public ICommand Apply
        {
            get { return _applyCommand; }
            set { _applyCommand = value; }
        }

        /// <summary>
        /// Equality depends only on Title, compared ordinally. Two schemes with different Apply
        /// commands but the same title are equal.
        /// </summary>
        public bool Equals(NamingScheme other)
        {
            if (other == null)
                return false;
            
            // NamingScheme does not overload ==, so this is a reference check and cannot recurse
            // into Equals.
            if (other == this)
                return true;
            
            return String.Equals(Title, other.Title, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NamingScheme);
        }

        /// <summary>
        /// The hash comes from the title, so do not change Title while the scheme is in a hashed
        /// set or used as a dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return _title.GetHashCode();
        }
    }
}
