/*
 * Names the stages None through Fourth, with explicit values 0 to 4.
 */
namespace ValmeTor.BusinessServiceFramework.MRP {
	public enum BxPPSMRPStage {
		None = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
	};
}
