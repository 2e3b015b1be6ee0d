/*
 * Holds the outcome of one update-file download for the completion callback. It carries a success
 * flag, an error text and the bytes received.
 */
using System;
using System.Collections.ObjectModel;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public class DownloadDataCompletedData
    {
        private readonly bool _succeeded;
        private readonly string _errorString;
        private readonly byte[] _data;

        public DownloadDataCompletedData( bool succeeded, string errorString, byte[] data )
        {
            _succeeded = succeeded;
            _errorString = errorString;
            _data = data;
        }

        public bool Succeeded
        {
            get
            {
                return _succeeded;
            }
        }

        public string ErrorString
        {
            get
            {
                return _errorString;
            }
        }

        public ReadOnlyCollection<byte> Data  // If Succeeded, this is the data, otherwise it's an empty collection.
        {
            get
            {
                // Array.AsReadOnly wraps the stored array without copying it, so callers can read
                // the bytes but cannot replace elements.
                return Array.AsReadOnly( _data );
            }
        }
    }

    // End of File
}
