/*
 * Lists the data layer kinds, numbered from 1 so that no member equals the default value zero.
 */
namespace VELTETOR.BOMES.Persitent;

public enum DataLayerType {
	Default = 1,
	ThreadSafeDefault = 2,
	XafThreadSafeDefault = 3,
	DatabaseUpdate = 4,
	RemotingXafThreadSafe = 5,
	XafDefault = 6,
	UnitTesting = 7,
	WebApi = 8
}
