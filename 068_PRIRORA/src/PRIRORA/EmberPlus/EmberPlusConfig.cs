/*
 * Fixed numeric codes for Ember+ command types, parameter access levels and parameter value types.
 */
namespace PRIRORA.EmberPlus {
	public enum CommandType {
		Subscribe = 30,
		Unsubscribe = 31,
		GetDirectory = 32,
		Invoke = 33,
	}
	
	public enum ParameterAccessLevel {
		None = 0,
		ReadOnly = 1,
		WriteOnly = 2,
		ReadWrite = 3,
	}
	public enum ParameterType {
		None = 0,
		Integer = 1,
		Real = 2,
		String = 3,
		Boolean = 4,
		Trigger = 5,
		Enum = 6,
		Octets = 7,
	}
}
