/*
 * Holds a level's cell in the grid's second row. CellValue marks whether that level is the active
 * one and raises PropertyChanged on change; Password and RequiresPassword are plain stored values
 * that are read back when level settings are collected.
 */
using System;

namespace PRIRORA.AccessControl.ViewModel
{
    public class AccessLevelTableButtonCell : AccessLevelTableCell
    {
        private bool _cellValue;
        private string _password;
        private bool _requiresPassword;
        public AccessLevelTableButtonCell(bool value, int columnIndex, Guid columnGuid, string pwd, bool pwdReq) : base("button", columnIndex, columnGuid)
        {
            this.CellValue = value;
            // A null password is stored as an empty string, so later reads never see null.
            this.Password = pwd ?? string.Empty;
            this.RequiresPassword = pwdReq;
        }
        public bool CellValue
        {
            get
            {
                return _cellValue;
            }
            set
            {
                // Skipping equal values keeps repeated assignments from firing PropertyChanged.
                if (_cellValue == value)
                {
                    return;
                }
                _cellValue = value;
                this.OnPropertyChanged(nameof(CellValue));
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }
        public bool RequiresPassword
        {
            get
            {
                return _requiresPassword;
            }
            set
            {
                _requiresPassword = value;
            }
        }
    }
}
