/*
 * Defines a data table of string columns with one row per licence, turning each licence's dates
 * and status into display text. AddLicenceDetails formats start and expiry as day, abbreviated
 * month, year and time, and shows a dash instead for perpetual licences. It also writes tick or X
 * marks for validity and activity, plus a single-letter expiry state.
 */
using System;
using System.Data;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.NetworkTypes.LicenceManagerArgs;

namespace PRIRORA.ViewModel.Licence
{
    public class LicenceDetailsTable : ObservableDataTable
    {
        private const string IdKey = "IdKey";
        private const string IdFeature = "IdFeature";
        private const string IdStart = "IdStart";
        private const string IdExpiry = "IdExpiry";
        private const string IdValid = "IdValid";
        private const string IdActive = "IdActive";
        private const string IdExpired = "IdExpired";

        public LicenceDetailsTable()
        {
            Columns.Add(IdKey, typeof(string));
            Columns.Add(IdFeature, typeof(string));
            Columns.Add(IdStart, typeof(string));
            Columns.Add(IdExpiry, typeof(string));
            Columns.Add(IdValid, typeof(string));
            Columns.Add(IdActive, typeof(string));
            Columns.Add(IdExpired, typeof(string));
        }

        internal void AddLicenceDetails(LicenceDetailDisplayValues details)
        {
            DataRow licenceDetails = NewRow();
            licenceDetails[IdKey] = details.Key;
            licenceDetails[IdFeature] = details.Feature;
            // A start date equal to LicenceConstants.LicenceBaseLineDate is also shown as a dash.
            licenceDetails[IdStart] = details.IsPerpetualLicence || details.StartDate.Equals(LicenceConstants.LicenceBaseLineDate) ? "-" : details.StartDate.ToString("dd MMM yyy HH:mm");
            licenceDetails[IdExpiry] = details.IsPerpetualLicence ? "-" : details.ExpiryDate.ToString("dd MMM yyy HH:mm");
            licenceDetails[IdValid] = details.Valid ? "✓" : "X";
            // Active means the licence is perpetual, or it started on or before today and has not
            // expired; a future start date shows X.
            licenceDetails[IdActive] = details.IsPerpetualLicence || (details.StartDate <= DateTime.Today && !details.Expired) ? "✓" : "X";

            // Days truncates toward zero: an expiry 5 days 23 hours away gives 5 and "Y", while 6
            // days away gives "N". A past expiry that is not flagged Expired gives a negative
            // count and also "Y".
            TimeSpan timeUntilExpiry = details.ExpiryDate - DateTime.Today;
            // R for expired, Y when five days or fewer remain, N otherwise.
            licenceDetails[IdExpired] = details.Expired ? "R" : timeUntilExpiry.Days <= 5 ? "Y" : "N";

            Rows.Add(licenceDetails);
        }
    }
}
