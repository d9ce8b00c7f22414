/*
 * Lists one folder's files with name, size and modification time, each with a checkbox tied to the
 * current patch. Bind reads the folder and fills the list, ticking every file the patch already
 * contains. Ticking an item calls AddPath on the patch and raises SelectedFile. Unticking calls
 * RemovePath and raises UnSelectedFile, and a file the patch still contains afterwards is ticked
 * again. CurrentPatch must be set before Bind or any tick, as neither checks it for null.
 */
namespace Eldelor.Tools.PatchCreator
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;

	/// <summary>
	///		用户控件上的摘要说明。
	/// </summary>
	public class FilesListView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView lvFiles;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private PathEventHandler selectedFile;
		private PathEventHandler unSelectedFile;

		public IFilePatch CurrentPatch;

		public FilesListView()
		{
			// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();
		}

		public FilesListView( IFilePatch patch ):this()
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

		/// <summary>
		/// An empty or null pattern lists every file. An I/O or access error leaves the list empty,
		/// and the old items are still cleared.
		/// </summary>
		public void Bind( string dir, string searchPattern )
		{
			string [] files = new string[0];
			try
			{
				if ( searchPattern == null || searchPattern == string.Empty )
					files = Directory.GetFiles( dir );
				else
					files = Directory.GetFiles( dir, searchPattern );
			}
			catch ( IOException )
			{

			}
			catch ( UnauthorizedAccessException )
			{
				//什么也不做
			}

			this.Bind( files );
		}

		private void Bind( string [] files )
		{
			this.lvFiles.Items.Clear();
			if ( files == null )
				return;

			foreach ( string file in files )
			{
				FileInfo fi = null;
				try
				{
					fi = new FileInfo( file );
				}
				catch ( IOException )
				{
					continue;
				}
				string fileName = fi.Name;
				long fileSize = fi.Length;
				DateTime fileModifyDate = fi.LastWriteTime;

				ListViewItem item = new ListViewItem();
				item.Text = fileName;
				// The full path kept here is what the check handlers pass to the patch.
				item.Tag = file;
				item.SubItems.Add( fileSize.ToString() );
				item.SubItems.Add( fileModifyDate.ToString());
				
				if ( this.CurrentPatch.Contains( file ) )
					item.Checked = true;

				this.lvFiles.Items.Add( item );
			}
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lvFiles = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvFiles
			// 
			this.lvFiles.CheckBoxes = true;
			this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3});
			this.lvFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvFiles.Location = new System.Drawing.Point(0, 0);
			this.lvFiles.Name = "lvFiles";
			this.lvFiles.Size = new System.Drawing.Size(150, 150);
			this.lvFiles.TabIndex = 6;
			this.lvFiles.View = System.Windows.Forms.View.Details;
			this.lvFiles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvFiles_ItemCheck);
			this.lvFiles.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvFiles_ItemChecked);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "文件名";
			this.columnHeader1.Width = 176;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "大小";
			this.columnHeader2.Width = 91;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "修改日期";
			this.columnHeader3.Width = 85;
			// 
			// FilesListView
			// 
			this.Controls.Add(this.lvFiles);
			this.Name = "FilesListView";
			this.ResumeLayout(false);

		}
		#endregion

		#region event SelectedFile
		public event PathEventHandler SelectedFile
		{
		  add
		  {
			selectedFile += value;
		  }
		  remove
		  {
			selectedFile -= value;
		  }
		}
		#endregion

		#region event UnSelectedFile
		public event PathEventHandler UnSelectedFile
		{
		  add
		  {
			unSelectedFile += value;
		  }
		  remove
		  {
			unSelectedFile -= value;
		  }
		}
		#endregion

		/// <summary>
		/// Runs before the check state changes, so NewValue is the coming state. Take a FSFilePatch
		/// holding folder C:\a: unticking C:\a\x.txt removes nothing from its lists. The re-tick in
		/// lvFiles_ItemChecked then brings this handler back with Checked, AddPath returns early
		/// because the path is contained, and SelectedFile is raised again.
		/// </summary>
		private void lvFiles_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			ListViewItem item = lvFiles.Items[e.Index];
			string file = (string)item.Tag;
			if( e.NewValue == CheckState.Checked ) 
			{
				this.CurrentPatch.AddPath( file );
				if ( selectedFile != null )
					selectedFile( file );
			}
			else if ( e.NewValue == CheckState.Unchecked )
			{
				this.CurrentPatch.RemovePath( file );
				if ( unSelectedFile != null )
					unSelectedFile( file );
			}
		}

		/// <summary>
		/// Unticking cannot take out a file that a chosen folder keeps in the patch, so such a file
		/// is ticked again.
		/// </summary>
		private void lvFiles_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			if ( !e.Item.Checked && this.CurrentPatch.Contains( (string)e.Item.Tag ) )
				e.Item.Checked = true;
		}
	}
}
