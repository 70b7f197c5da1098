/*
 * Pairs an operation resource type with a resource code in a mutable holder built from either the
 * enum or its raw integer.
 */
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using BxPPSDataSets.DataObjectUtils;

namespace ValmeTor.BusinessObjectFramework {
	public class BxPPSResourceIdentifier {
		public BxPPSDataSet.VVOperationResourceTypeEnum ResourceType;
		public string ResourceCode;

		public BxPPSResourceIdentifier (int resType, string resCode)
		{
			// The cast does not validate the range, so an integer with no matching enum member is
			// stored unchanged.
			this.ResourceType = (BxPPSDataSet.VVOperationResourceTypeEnum)resType;
			this.ResourceCode = resCode;
		}

		public BxPPSResourceIdentifier(BxPPSDataSet.VVOperationResourceTypeEnum resType, string resCode) {
			this.ResourceType = resType;
			this.ResourceCode = resCode;
		}
	}
}
