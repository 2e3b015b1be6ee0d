/*
 * Converts between the FormatName enum and FormatId values, and holds the state for one selectable
 * format entry in the format-selection UI. ToFormatName first matches a FormatId's Name against
 * the enum member names. If none matches, it compares the Name with each member's Description
 * attribute through IsSameAs. FormatIdSelectorViewModel keeps one FormatId together with its
 * current, available, editable and visibility flags. Update refreshes every flag except Editable,
 * which SetEditable computes from the availability at the moment it is called, so SetEditable has
 * to run again after availability changes.
 */
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public static class FormatExtensions
    {
        /// <summary>
        /// Converts a <c>FormatId</c>, for example one received from a device containing a configuration,
        /// to its associated Name FormatName.
        /// </summary>
        /// <returns>The associated FormatName, or NULL if it cannot be found.</returns>
        public static FormatName? ToFormatName(this FormatId formatId)
        {
            FormatName fname;
            // TryParse without ignoreCase needs the exact member name. When it succeeds, the
            // description scan below is skipped.
            if (Enum.TryParse(formatId.Name, out fname))
            {
                return fname;
            }

            // Scans members in declaration order and returns the first whose Description equals
            // the id's Name. If two members share a description, the earlier member always wins.
            foreach (FormatName candidate in Enum.GetValues(typeof(FormatName)))
            {
                if (candidate.IsSameAs(formatId))
                {
                    return candidate;
                }
            }

            // Returns null when neither a member name nor any description matches, so callers must
            // handle the case where no FormatName is found.
            return null;
        }

        /// <summary>
        /// Checks if a FormatName and FormatId point to the same Format.
        /// </summary>
        public static bool IsSameAs(this FormatName formatName, FormatId formatId)
        {
            // the formatId corresponding to the current formatName
            var enumName = Enum.GetName(typeof(FormatName), formatName);
            // The reflection runs on every call and reads only a Description attribute declared
            // directly on the enum field.
            var attr = (DescriptionAttribute) typeof(FormatName)
                .GetField(enumName)
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault();
            // A member without a Description never matches. The string comparison is exact and
            // case-sensitive.
            return (attr != null) && attr.Description == formatId.Name;
        }
    }

    public class FormatIdSelectorViewModel : UIFramework.ViewModel
    {
        /// <summary>
        /// Going through Update gives the new instance the same rules as later refreshes. Editable
        /// stays false until SetEditable is called.
        /// </summary>
        public FormatIdSelectorViewModel(FormatId id, bool isCurrent, bool isAvailable)
        {
            this.Update(id, isCurrent, isAvailable);
        }

        public FormatId Id
        {
            get { return mId; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged. Update
            // checks equality before assigning to avoid a needless notification.
            private set
            {
                mId = value;
                this.OnPropertyChanged("Id");
            }
        }

        public bool IsCurrentFormat
        {
            get { return mIsCurrent; }
            set
            {
                if (mIsCurrent != value)
                {
                    mIsCurrent = value;
                    this.OnPropertyChanged("IsCurrentFormat");
                }
            }
        }

        public bool IsAvailable
        {
            get { return mIsAvailable; }
            private set
            {
                if (value != mIsAvailable)
                {
                    mIsAvailable = value;
                    this.OnPropertyChanged("IsAvailable");
                }
            }
        }

        public bool Editable
        {
            get { return mEditable; }
            private set
            {
                if (mEditable != value)
                {
                    mEditable = value;
                    this.OnPropertyChanged("Editable");
                }
            }
        }

        public void SetEditable(bool editable)
        {
            // Availability acts as a cap. For example, SetEditable(true) while IsAvailable is
            // false leaves Editable false.
            this.Editable = editable && IsAvailable;
        }

        public Visibility SelectionVisibility
        {
            get { return mSelectionVisibility; }
            set
            {
                if (value != mSelectionVisibility)
                {
                    mSelectionVisibility = value;
                    this.OnPropertyChanged("SelectionVisibility");
                }
            }
        }

        public void Update(FormatId id, bool isCurrent, bool isAvailable)
        {
            // object.Equals handles null on either side, including the null mId of a new instance,
            // so only an actual change of id raises a notification.
            if (!object.Equals(id, this.Id))
            {
                this.Id = id;
            }

            this.IsCurrentFormat = isCurrent;
            this.IsAvailable = isAvailable;
            // Entries holding NoFormatId are set to Hidden, which keeps their layout space in WPF,
            // unlike Collapsed.
            this.SelectionVisibility = Id.Equals(FormatId.NoFormatId) ? Visibility.Hidden : Visibility.Visible;
        }

        private bool mIsCurrent;
        private Visibility mSelectionVisibility;
        private bool mEditable;
        private bool mIsAvailable;
        private FormatId mId;
    }
}
