/*
 * Event data that carries one IHasPrevNext reference through a plain get/set property.
 */
using System;

namespace PRIRORA.VirtualKeyboard
{
    public class PrevNextEventArgs : EventArgs
    {
        private IHasPrevNext _prevNextTextBox;
        public IHasPrevNext PreviousOrNextTextBox
        {
            get { return _prevNextTextBox; }
            set { _prevNextTextBox = value; }
        }
    }
}
