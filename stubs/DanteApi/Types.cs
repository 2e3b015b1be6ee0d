// Stand-in for the native Dante API's C types (dapi, browsing, SDP, ConMon, CMM, domains,
// routing). Opaque handles are empty structs; the structs that callers read by value hold the
// fields this stand-in fills in.
using System.Runtime.InteropServices;

public struct NativeDapi { }
public struct dante_runtime { }
public struct db_browse { }
public struct db_browse_network { }
public struct db_browse_device { }
public struct dante_sdp_descriptor { }
public struct conmon_client { }
public struct conmon_client_event { }
public struct conmon_message_head { }
public struct conmon_message_body_t { }
public struct conmon_client_subscription { }
public struct cmm_client { }
public struct cmm_info { }
public struct cmm_options { }
public struct cmm_state { }
public struct cmm_config { }
public struct cmm_interface { }
public struct dante_domain_handler { }
public struct dr_devices { }
public struct dr_device { }
public struct dr_txchannel { }
public struct dr_rxchannel { }

[StructLayout(LayoutKind.Sequential)]
public struct dante_version { public byte major; public byte minor; public ushort bugfix; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct dante_id64 { public fixed byte data[8]; }

[StructLayout(LayoutKind.Sequential)]
public struct dante_instance_id { public dante_id64 device_id; public ushort process_id; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct conmon_vendor_id_t { public fixed byte data[8]; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct dante_clock_grandmaster_uuid_t { public fixed byte data[8]; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct dante_clock_subdomain_name_t { public fixed sbyte name[32]; }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct dante_domain_uuid { public fixed byte data[16]; }

[StructLayout(LayoutKind.Sequential)]
public struct cmm_client_event_info_t { public int changes; }

public enum db_node_type_t : int { db_node_type_device = 1, db_node_type_sdp = 2 }

[StructLayout(LayoutKind.Sequential)]
public unsafe struct db_node_t { public db_node_type_t type; public void* resource; }

public enum db_node_change_t : int
{
    db_node_change_access_point = 1,
    db_node_change_device_info = 2,
    db_node_change_invalidated = 4,
}

public enum cmm_connection_state_t : int { CMM_CONNECTION_STATE_INITIALISED = 0, CMM_CONNECTION_STATE_CONNECTING = 1, CMM_CONNECTION_STATE_CONNECTED = 2 }

public unsafe delegate void db_node_changed_fn(db_browse* browse, db_node_t* node, db_node_change_t change);
public unsafe delegate void dr_device_changed_fn(dr_device* device, uint changeFlags);
