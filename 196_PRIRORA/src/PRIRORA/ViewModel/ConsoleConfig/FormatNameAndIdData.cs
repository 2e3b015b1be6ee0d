/*
 * Pairs one FormatName with its description text and with the FormatId that
 * FormatUtilities.GetFormatId returns for it. All three are computed once in the constructor and
 * are only read afterwards. Construction throws when no FormatId is found, so every instance that
 * exists holds a non-null id.
 */
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class FormatNameAndIdData
    {
        private readonly FormatName _name;
        private readonly FormatId _idFromFormatName;
        private readonly string _nameDescription;

        public FormatNameAndIdData(FormatName fName)
        {
            // _name must be assigned first, because both of the following lines read it through
            // the Name property.
            _name = fName;
            _nameDescription = Name.ToDescription();
            _idFromFormatName = CalculateFormatIdFromFormatMame();
        }

        public FormatName Name
        {
            get { return _name; }
        }

        public FormatId IdFromFormatName
        {
            get { return _idFromFormatName; }
        }

        public string NameDescription
        {
            get { return _nameDescription; }
        }

        private FormatId CalculateFormatIdFromFormatMame()
        {
            var idFromFormatName = FormatUtilities.GetFormatId(Name);
            if (idFromFormatName == null)
            {
                throw new NullReferenceException("Null FormatId when converting via FormatUtilities.GetFormatId()");
            }

            return idFromFormatName;
        }
    }
}
