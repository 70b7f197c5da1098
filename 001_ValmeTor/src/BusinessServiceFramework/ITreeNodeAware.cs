/*
 * Lets a type expose a settable TreeNode<T> reference through its Node property.
 */
namespace ValmeTor.BusinessServiceFramework {
	public interface ITreeNodeAware<T> {
		TreeNode<T> Node { get; set; }
	}
}
