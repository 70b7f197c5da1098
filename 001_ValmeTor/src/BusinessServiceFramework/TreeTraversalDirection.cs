/*
 * Selects traversal order; with implicit numbering TopDown is 0, and so the default, and BottomUp
 * is 1.
 */
namespace ValmeTor.BusinessServiceFramework {
	public enum TreeTraversalDirection {
		TopDown,
		BottomUp
	}
}
