using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen
{
    /// <summary>
    /// The console hardware record that version 1 show files hold in their project info; old files
    /// name it under PRIRORA.TalbeVik, and the project's legacy binder maps that name here.
    /// </summary>
    [Serializable]
    public class HardwareConfiguration
    {
        public Model Model { get; set; }
    }
}
