namespace PRIRORA.NetworkTypes
{
    public static class ServerLocationEx
    {
        /// <summary>The value's name alone, without the enum type's name.</summary>
        public static string ShortEnumName(this ServerLocation location)
        {
            return location.ToString();
        }

        /// <summary>
        /// The control location of a channel view instance's server (ChannelView1 or ChannelView2); false, with Local,
        /// for any other server.
        /// </summary>
        public static bool ToAssignerControlLocation(this ServerLocation location, out AssignerControlLocation controlLocation)
        {
            switch (location)
            {
                case ServerLocation.ThisAppInstance1: controlLocation = AssignerControlLocation.ChannelView1; return true;
                case ServerLocation.ThisAppInstance2: controlLocation = AssignerControlLocation.ChannelView2; return true;
                default: controlLocation = AssignerControlLocation.Local; return false;
            }
        }

        /// <summary>
        /// Where the functions of a server are found: the tile client's (TileClient), this process's for the other
        /// application servers (Local); false, with Default, for any other server.
        /// </summary>
        public static bool ToAssignerFunctionLocation(this ServerLocation location, out AssignerFunctionLocation functionLocation)
        {
            switch (location)
            {
                case ServerLocation.TileClientApp: functionLocation = AssignerFunctionLocation.TileClient; return true;
                case ServerLocation.ThisAppInstance1:
                case ServerLocation.ThisAppInstance2:
                case ServerLocation.CombinedApp: functionLocation = AssignerFunctionLocation.Local; return true;
                default: functionLocation = AssignerFunctionLocation.Default; return false;
            }
        }
    }
}
