/*
 * Grades entries as Information, Warning or Error, with explicit values 0, 1 and 2.
 */
using BxPPSLocalization;
using TxLocalization;

namespace ValmeTor.BusinessServiceFramework.MRP {
	public enum MRPErrorEntryType {
		Information = 0x00,
		Warning = 0x01,
		Error = 0x02
	}
}
