/*
 * Receives licence detail lists through the assigner display path and republishes them as a table
 * plus summary flags for binding. HandleDisplay accepts only LicenceDetailsListValueEventArgs and
 * passes them to UpdateLicenceDetails. That method builds a fresh LicenceDetailsTable ordered by
 * expiry and notes whether any entry is expired or invalid. The table, console id and both flags
 * are then assigned in one UpdateUI action, so bindings receive the new table and its flags
 * together.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes.LicenceManagerArgs;

namespace PRIRORA.ViewModel.Licence
{
    public class LicenceDetailsListDisplayViewModel : AssignerControlViewModel
    {
        private LicenceDetailsTable m_licenceDetailsTable;
        /// <summary>
        /// Starts as an empty string rather than null so the Equals check in the ConsoleId setter
        /// has an instance to call on.
        /// </summary>
        private string m_consoleId = string.Empty;
        private bool m_expiredLicences;
        private bool m_invalidLicences;

        public LicenceDetailsListDisplayViewModel()
        {
        }

        public LicenceDetailsTable LicenceDetailsTable
        {
            get { return m_licenceDetailsTable; }
            private set
            {
                m_licenceDetailsTable = value;
                OnPropertyChanged(nameof(LicenceDetailsTable));
            }
        }

        public string ConsoleId
        {
            get { return m_consoleId; }
            private set
            {
                // An unchanged console id raises no notification.
                if (m_consoleId.Equals(value))
                    return;
                m_consoleId = value;
                OnPropertyChanged(nameof(ConsoleId));
            }
        }

        public bool ExpiredLicences
        {
            get { return m_expiredLicences; }
            set
            {
                if (m_expiredLicences == value)
                    return;
                m_expiredLicences = value;
                OnPropertyChanged(nameof(ExpiredLicences));
            }
        }

        public bool InvalidLicences
        {
            get { return m_invalidLicences; }
            set
            {
                if (m_invalidLicences == value)
                    return;
                m_invalidLicences = value;
                OnPropertyChanged(nameof(InvalidLicences));
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Any other argument type is ignored, and the current table stays as it is.
            if (valueEventArgs is LicenceDetailsListValueEventArgs teamMemberListValueEventArgs)
            {
                UpdateLicenceDetails(teamMemberListValueEventArgs);
            }
        }

        private void UpdateLicenceDetails(LicenceDetailsListValueEventArgs args)
        {
            // A new table is built for every update and replaces the old one wholesale, so the
            // LicenceDetailsTable notification fires on every update even when the content is
            // identical.
            LicenceDetailsTable table = new LicenceDetailsTable();

            bool expiredFound = false;
            bool invalidFound = false;

            // Ascending by ExpiryDate, so the soonest-expiring licence becomes the first row;
            // ToList takes the ordered snapshot before any rows are added.
            foreach (var teamMemberValue in args.LicenceDetailList.OrderBy(details => details.ExpiryDate)
                                                      .ToList())
            {
                table.AddLicenceDetails(teamMemberValue);

                // One expired entry is enough to set the flag for the whole list; an empty list
                // leaves both flags false.
                if (teamMemberValue.Expired)
                    expiredFound = true;

                if (!teamMemberValue.Valid)
                    invalidFound = true;
            }

            UpdateUI(() =>
                    {
                        LicenceDetailsTable = table;
                        ConsoleId = args.ConsoleId;
                        // These setters notify only when the value differs from the one set by the
                        // previous update.
                        ExpiredLicences = expiredFound;
                        InvalidLicences = invalidFound;
                    });
        }
    }
}
