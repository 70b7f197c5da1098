/*
 * Chooses between depth-first and breadth-first order; DepthFirst is 0 and is therefore the
 * default value.
 */
namespace ValmeTor.BusinessServiceFramework {
	public enum TreeTraversalType {
		DepthFirst,
		BreadthFirst
	}
}
