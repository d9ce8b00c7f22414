/*
 * Folder-tree node state: its path and whether subfolders were read.
 */
namespace Eldelor.Tools.PatchCreator
{
	/// <summary>
	/// 用于保存TreeNode的Tag值
	/// </summary>
	public class FileTreeNodeTag
	{
		public bool HasFilled = false;
		public string Path ="";

		public FileTreeNodeTag()
		{
		}
	}
}
