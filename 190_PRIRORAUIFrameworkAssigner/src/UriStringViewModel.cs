/*
 * Mirrors the text value of an assigner control as UriString and sends user-entered URIs back with
 * an optional root prefix removed. Incoming display values set UriString, and an Invalid prepare
 * clears it. Outgoing updates go through UpdateUri, which strips the root and sends only when
 * EventAssignerControl exists and the stripped text differs from the current value. The UriString
 * setter raises UriStringChanged before PropertyChanged, and only when the value really changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.UIFramework.Assigner
{
    public class UriStringViewModel : AssignerControlViewModel
    {
        private readonly string _uriRoot;

        public UriStringViewModel(string uriRoot = "")
        {
            _uriRoot = uriRoot;
        }

        private string _uriString = "";

        public string UriString
        {
            get { return _uriString; }
            protected set
            {
                if (value == _uriString) return;
                _uriString = value;
                OnUriStringChanged();
                OnPropertyChanged("UriString");
            }
        }

        public void UpdateUri(string uriString)
        {
            if (EventAssignerControl != null)
            {
                uriString = RemoveUriRoot(uriString);
                // The check uses the stripped text, so with root "abc/" and UriString "def",
                // calling UpdateUri("abc/def") sends nothing.
                if (uriString != _uriString)
                {
                    // UriString is not set here; it changes only when the control's value comes
                    // back through HandleDisplay.
                    EventAssignerControl.Send(new TextValueEventArgs(uriString));
                }
            }
        }

        public event EventHandler UriStringChanged;

        /// <summary>
        /// Handler for whenever UriString is changed (whether by update from value input or just by setting it).
        /// The new value can be found in UriString.
        /// </summary>
        protected virtual void OnUriStringChanged()
        {
            var handler = UriStringChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }


        protected override void HandleDisplay(ValueEventArgs e)
        {
            var textValueEventArgs = e as TextValueEventArgs;

            if (textValueEventArgs != null)
            {
                UriString = textValueEventArgs.TxtValue;
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Only OutputValidity.Invalid clears the text; any other validity keeps the last value
            // shown.
            if (e.OutputValid == OutputValidity.Invalid)
            {
                UriString = string.Empty;
            }
        }

        /// <summary>
        /// Remove uriRoot from uriString if not null
        /// </summary>
        private string RemoveUriRoot(string uriString)
        {
            if (string.IsNullOrEmpty(uriString))
            {
                return string.Empty;
            }
            
            if (string.IsNullOrEmpty(_uriRoot))
            {
                return uriString;
            }

            // With root "abc/", "abc/def" becomes "def".
            if (uriString.StartsWith(_uriRoot))
            {
                return uriString.Remove(0, _uriRoot.Length);
            }
            // Text that lacks the root becomes empty, so UpdateUri sends an empty value unless
            // UriString is already empty.
            return string.Empty;
        }
    }
}
