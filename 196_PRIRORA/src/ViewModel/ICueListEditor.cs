/*
 * Declares copy, move and delete operations on cues, each taking a list of integers.
 */
using System.Collections.Generic;

namespace ViewModel
{
    interface ICueListEditor
    {
        void CopyCue(System.Collections.Generic.List<int> editList);

        void MoveCue(System.Collections.Generic.List<int> editList);

        void DeleteCue(System.Collections.Generic.List<int> editList);
    }
}
