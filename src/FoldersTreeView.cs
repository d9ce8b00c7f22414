/*
 * Shows the machine's drives and their folders as a checkbox tree read from disk lazily, and ties
 * each tick to the current patch. Nodes carry a FileTreeNodeTag whose HasFilled flag records
 * whether that folder's subfolders have been read. Load and Reload fill the drives plus one level
 * below them. Expanding a node fills the level under its children, so a child shows an expand
 * button only when it has subfolders. Ticking a folder calls AddPath and raises SelectedFolder,
 * unticking calls RemovePath and raises UnSelectedFolder, and selection changes are passed on
 * through AfterSelect.
 */
namespace Eldelor.Tools.PatchCreator
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using log4net;


	/// <summary>
	///		用户控件上的摘要说明。
	/// </summary>
	public class FoldersTreeView : System.Windows.Forms.UserControl
	{
		private PathEventHandler selectedFolder;
		private PathEventHandler unSelectedFolder;
		private System.Windows.Forms.TreeViewEventHandler afterSelect;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TreeView tvDir;

		#region event AfterSelect
		public event System.Windows.Forms.TreeViewEventHandler AfterSelect
		{
		  add
		  {
			afterSelect += value;
		  }
		  remove
		  {
			afterSelect -= value;
		  }
		}
		#endregion

		#region event SelectedFolder
		public event PathEventHandler SelectedFolder
		{
		  add
		  {
			selectedFolder += value;
		  }
		  remove
		  {
			selectedFolder -= value;
		  }
		}
		#endregion

		#region event UnSelectedFolder
		public event PathEventHandler UnSelectedFolder
		{
		  add
		  {
			unSelectedFolder += value;
		  }
		  remove
		  {
			unSelectedFolder -= value;
		  }
		}
		#endregion

		public string CurrentSelectedFolder
		{
			get
			{
				// FilltvDir sets every node's Tag to a FileTreeNodeTag, so the cast holds. Null
				// means nothing is selected.
				if ( this.tvDir.SelectedNode == null )
					return null;
				else
					return ((FileTreeNodeTag)this.tvDir.SelectedNode.Tag).Path;
			}
		}


		/// <summary>
		/// The fill and the check handler use this without a null check, so it must be set before
		/// the tree is filled.
		/// </summary>
		public IFilePatch CurrentPatch = null;

		public FoldersTreeView()
		{
			// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();
		}

		public FoldersTreeView( IFilePatch patch ):this()
		{
			this.CurrentPatch = patch;
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.tvDir = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// tvDir
			// 
			this.tvDir.CheckBoxes = true;
			this.tvDir.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvDir.ImageIndex = -1;
			this.tvDir.Location = new System.Drawing.Point(0, 0);
			this.tvDir.Name = "tvDir";
			this.tvDir.SelectedImageIndex = -1;
			this.tvDir.Size = new System.Drawing.Size(150, 150);
			this.tvDir.TabIndex = 1;
			this.tvDir.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvDir_AfterCheck);
			this.tvDir.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDir_AfterSelect);
			this.tvDir.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDir_BeforeExpand);
			// 
			// FoldersTreeView
			// 
			this.Controls.Add(this.tvDir);
			this.Name = "FoldersTreeView";
			this.Load += new System.EventHandler(this.FoldersTreeView_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FoldersTreeView_Load(object sender, System.EventArgs e)
		{
			this.FilltvDir( null, null, 2 );
		}

		/// <summary>
		/// 填充Treeview
		/// </summary>
		/// <param name="parentNode">需要填充的节点（为null时填充根节点）。</param>
		/// <param name="searchPattern">查找子目录时使用的匹配模式。</param>
		/// <param name="level">需要填充的层数。</param>
		private void FilltvDir( TreeNode parentNode, string searchPattern, uint level )
		{
			// level counts the node levels still to read. From Load, (null, 2) adds every drive
			// and fills each drive with level 1. That reads its subfolders and fills those with
			// level 0, where the call returns at once.
			if ( level < 1 )
				return;

			string [] dirs = new string[0];
			bool isRoot = false;
			FileTreeNodeTag tag = new FileTreeNodeTag();
			
			//如果是根节点，获取所有的逻辑盘
			if( parentNode == null )
			{
				dirs = Directory.GetLogicalDrives();
				isRoot = true;
			}
			else
			{
				// An already filled node is not read again; its children are filled one level less
				// instead. Expanding a drive after Load calls this with level 2, so every
				// subfolder of the drive gets its own subfolders read.
				tag = (FileTreeNodeTag)parentNode.Tag;
				if ( tag.HasFilled == false )
				{
					string path = tag.Path;
					try
					{
						if ( searchPattern == null || searchPattern == string.Empty )
							dirs = Directory.GetDirectories( path );
						else
							dirs = Directory.GetDirectories( path, searchPattern );
					}
					// A folder that cannot be read now is left unfilled, so a later expand reads it
					// again.
					catch ( IOException )
					{
						return;
					}
					catch ( UnauthorizedAccessException )
					{
						return;
					}
				}
				else
					foreach ( TreeNode node in parentNode.Nodes )
						this.FilltvDir( node, searchPattern, level - 1 );
			}

			// A root call always adds drive nodes, which is why Reload clears the tree first. For
			// a node, only an unfilled one gets children, and HasFilled then stops a second read.
			if ( parentNode == null || tag.HasFilled == false )
			{
				TreeNode[] nodes = new TreeNode[dirs.Length];
				int i = 0;
				foreach( string dir in dirs )
				{
					TreeNode node = new TreeNode();
					if ( isRoot )	//根节点的名字直接用路径
						node.Text = dir;
					else
						node.Text = Path.GetFileName( dir );
					
					FileTreeNodeTag t = new FileTreeNodeTag();
					
					node.Tag = t;
					t.Path = dir;

					this.FilltvDir( node, searchPattern, level - 1);
					// A folder the patch holds starts ticked; before the node joins the tree, this
					// raises no AfterCheck.
					node.Checked = Array.IndexOf( this.CurrentPatch.Folders, dir ) >= 0;
					nodes[i++] = node;
				}

				//如果是根，递归调用时的ParentNode不存在
				if ( parentNode == null )
					this.tvDir.Nodes.AddRange( nodes );
				else
					parentNode.Nodes.AddRange( nodes );

				tag.HasFilled = true;
			}
		}

		/// <summary>
		/// Refills the tree from the drives as Load does, ticking the current patch's folders.
		/// </summary>
		public void Reload()
		{
			this.tvDir.Nodes.Clear();
			this.FilltvDir( null, null, 2 );
		}

		private void tvDir_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			this.FilltvDir( e.Node, null, 2 );
		}

		private void tvDir_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if ( this.afterSelect != null )
				this.afterSelect( sender, e );
		}

		private void tvDir_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			string dirPath = ((FileTreeNodeTag)e.Node.Tag).Path;

			// Take a FSFilePatch holding C:\a: ticking C:\a\b leaves the patch's lists unchanged,
			// since Contains matches the immediate parent. The node still stays ticked and
			// SelectedFolder is still raised.
			if ( e.Node.Checked )
			{
				this.CurrentPatch.AddPath( dirPath );
				if ( selectedFolder != null )
					this.selectedFolder( dirPath );
			}
			else
			{
				this.CurrentPatch.RemovePath( dirPath );
				if ( unSelectedFolder != null )
					this.unSelectedFolder( dirPath );
			}
		}
	}
}
