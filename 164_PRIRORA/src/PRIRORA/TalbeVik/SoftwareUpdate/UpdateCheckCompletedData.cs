/*
 * Carries the result of an update check: the HTTP status code, an error string and an update file
 * name, fixed in the constructor and exposed only through read-only properties.
 */
using System.Net;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public class UpdateCheckCompletedData
    {
        private readonly HttpStatusCode HttpStatusCodeValue;
        private readonly string ErrorStringValue;
        private readonly string UpdateFileNameValue;

        /// <summary>
        /// The arguments are stored as passed and are never validated, so any of the strings may be
        /// null.
        /// </summary>
        public UpdateCheckCompletedData( HttpStatusCode httpStatusCode, string errorString, string updateFileName )
        {
            HttpStatusCodeValue = httpStatusCode;
            ErrorStringValue = errorString;
            UpdateFileNameValue = updateFileName;
        }

        public HttpStatusCode HttpStatusCode
        {
            get { return HttpStatusCodeValue; }
        }

        public string ErrorString
        {
            get { return ErrorStringValue; }
        }

        public string UpdateFileName
        {
            get { return UpdateFileNameValue; }
        }
    }
}
