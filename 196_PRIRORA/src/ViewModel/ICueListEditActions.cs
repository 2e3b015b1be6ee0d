/*
 * Internal interface with copy, move and delete actions on cues, each given a List of Int32
 * values.
 */
using System;
using System.Collections.Generic;

namespace ViewModel
{
    interface ICueListEditActions
    {
        void CopyCue(List<Int32> editList);
        void MoveCue(List<Int32> editList);
        void DeleteCue(List<Int32> editList);
    }
}
