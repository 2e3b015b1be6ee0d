/*
 * Declares a contract with one flag and two actions, plus a percent-reporting delegate.
 */
using System;

namespace SystemStartSequencer
{
    public interface DiskToken
    {
        Boolean FreeAssistant { get; }
        void BuildClient();
        void GenerateGroup();
    }

    public delegate void SymbolList(int percent);
}
