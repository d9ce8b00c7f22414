/*
 * Shows the current patch as a tree of drives, folders and files. Every add or remove event from
 * the patch clears the tree and rebuilds it. Each chosen path is placed under a chain of ancestor
 * nodes down from its drive root. Each chosen folder is then walked on disk, so all files and
 * subfolders below it appear too. Nodes are found again by their Tag, which holds the full path,
 * so a path with the same string is not added twice.
 */
namespace Eldelor.Tools.PatchCreator
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using log4net;
	using System.IO;


	/// <summary>
	///		用户控件上的摘要说明。
	/// </summary>
	public class FilesTreeView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TreeView tvFiles;

		protected static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType );

		private IFilePatch mCurrentPatch = null;

		/// <summary>
		/// Each assignment moves the subscription to the patch's file and folder add and remove
		/// events, raised once Folders holds the change, from the old patch to the new one and
		/// shows the patch. After that, every change rebuilds the whole tree.
		/// </summary>
		public IFilePatch CurrentPatch
		{
			get { return this.mCurrentPatch; }
			set
			{
				if ( this.mCurrentPatch != null )
				{
					this.mCurrentPatch.AfterAddFile -= new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterAddFolder -= new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterRemoveFile -= new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterRemoveFolder -= new PathEventHandler(mCurrentPatch_AfterPathChange);
				}
				this.mCurrentPatch = value;
				if ( this.CurrentPatch != null )
				{
					this.mCurrentPatch.AfterAddFile += new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterAddFolder += new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterRemoveFile += new PathEventHandler(mCurrentPatch_AfterPathChange);
					this.mCurrentPatch.AfterRemoveFolder += new PathEventHandler(mCurrentPatch_AfterPathChange);
					// Called with null to draw the newly set patch at once; the handler ignores
					// its argument.
					this.mCurrentPatch_AfterPathChange( null );
				}
			}
		}

		public FilesTreeView()
		{
			// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();
		}

		/// <summary>
		/// Going through the property subscribes to the patch and draws it immediately. The
		/// parameterless constructor leaves the tree empty until CurrentPatch is set.
		/// </summary>
		public FilesTreeView( IFilePatch patch ):this()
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

		private void ClipTreeView( TreeNode currentNode )
		{
			//如果currentNode只有一个子节点，并且也只有一个子节点，那么移动子节点并剪除这个节点
			if ( currentNode.Nodes.Count == 1 && currentNode.Nodes[0].Nodes.Count == 1 )
			{
				if ( currentNode.Parent != null )
				{
					currentNode.Parent.Nodes.Add( currentNode.Nodes[0] );
					currentNode.Parent.Nodes.Remove( currentNode );
				}
				else
				{
					this.tvFiles.Nodes.Add( currentNode.Nodes[0] );
					this.tvFiles.Nodes.Remove( currentNode );
				}
				ClipTreeView( currentNode.Nodes[0] );
			}
		}

		private void ClipTreeView(System.Windows.Forms.TreeView tv)
		{
			if ( tv.Nodes.Count == 1 )
				ClipTreeView( tv.Nodes[0] );
		}

		/// <summary>
		/// Depth-first search of the whole tree for a node whose Tag equals path exactly, case
		/// included; returns null when none matches. Each call may visit every node, and
		/// BuildNodeByPath calls it for every node it places, so rebuild time grows faster than the
		/// node count.
		/// </summary>
		private TreeNode GetNode( TreeNodeCollection childNodes, string path )
		{
			foreach ( TreeNode childNode in childNodes )
			{
				if ( (string)childNode.Tag == path )
					return childNode;
				if ( childNode.Nodes.Count > 0 )
				{
					TreeNode subChildNode = GetNode( childNode.Nodes, path );
					if ( subChildNode != null )
						return subChildNode;
				}
			}
			return null;
		}

		/// <summary>
		/// 通过指定路径，增加节点
		/// </summary>
		/// <param name="path"></param>
		private TreeNode BuildNodeByPath( string path )
		{
			// Builds missing ancestors first by recursion. On an empty tree, C:\a\b.txt creates
			// C:\ at the top level, since its DirectoryInfo has no Parent, then C:\a under it,
			// then b.txt under C:\a. A later C:\a\c.txt finds C:\a and adds only itself.
			TreeNode parentNode = null;
			TreeNode currentNode = this.GetNode( this.tvFiles.Nodes, path );
			if ( currentNode == null )
				currentNode = new TreeNode();
			else
				return currentNode;
			
			DirectoryInfo dirInfo = new DirectoryInfo( path );
			currentNode.Text = Path.GetFileName( path );
			// Path.GetFileName returns an empty string for a drive root such as C:\, so roots show
			// their whole path.
			if ( currentNode.Text == null || currentNode.Text == string.Empty )
				currentNode.Text = path;
			currentNode.Tag = path;
			
			if ( dirInfo.Parent != null)
			{
				//查找上一级节点是否已经存在
				string parentPath = dirInfo.Parent.FullName;
				
				parentNode = this.GetNode( this.tvFiles.Nodes, parentPath );
				if ( parentNode == null )
				{
					parentNode = BuildNodeByPath( parentPath );
					if ( GetNode( this.tvFiles.Nodes, (string)parentNode.Tag) == null )
						this.tvFiles.Nodes.Add( parentNode );
				}
				
				parentNode.Nodes.Add( currentNode );
			}
			else
				this.tvFiles.Nodes.Add( currentNode );

			return currentNode;
		}


		/// <summary>
		/// 通过提供的路径列表，创建树状视图
		/// </summary>
		private void BuildNodes()
		{
			// Chosen paths come first, so a file chosen on its own gets a node; folder contents
			// added after reuse nodes already present.
			foreach ( string path in this.CurrentPatch.Paths )
			{
				log.Info( path );
				this.BuildNodeByPath( path );
			}
			
			foreach ( string folder in this.CurrentPatch.Folders )
				this.BuildNodes( folder );
		}

		private void BuildNodes( string path )
		{
			log.Info( path );
			this.BuildNodeByPath( path );

			// The folder path here is absolute, so GetFiles returns absolute names, and
			// Path.Combine returns an absolute second argument unchanged. A folder that cannot be
			// read (an I/O or access error) shows with no contents.
			string [] files = new string[0];
			string [] subDirs = new string[0];
			try
			{
				files = Directory.GetFiles( path );
				subDirs = Directory.GetDirectories( path );
			}
			catch ( IOException )
			{
			}
			catch ( UnauthorizedAccessException )
			{
			}
			foreach ( string filePath in files )
				BuildNodeByPath( Path.Combine( path, filePath ) );

			foreach ( string subDir in subDirs )
				BuildNodes( Path.Combine( path, subDir ) );
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.tvFiles = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// tvFiles
			// 
			this.tvFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvFiles.ImageIndex = -1;
			this.tvFiles.Location = new System.Drawing.Point(0, 0);
			this.tvFiles.Name = "tvFiles";
			this.tvFiles.SelectedImageIndex = -1;
			this.tvFiles.Size = new System.Drawing.Size(150, 150);
			this.tvFiles.TabIndex = 0;
			// 
			// FilesTreeView
			// 
			this.Controls.Add(this.tvFiles);
			this.Name = "FilesTreeView";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The path argument is unused. Any change, including the null call from the setter,
		/// redraws the whole patch from scratch.
		/// </summary>
		private void mCurrentPatch_AfterPathChange( string path )
		{
			this.tvFiles.Nodes.Clear();
			this.BuildNodes();
		}
	}
}
