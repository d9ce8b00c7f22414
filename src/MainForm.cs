/*
 * Main window for building a patch and publishing it. The folder tree on the left drives the file
 * list beside it, a second tab shows the chosen files as a tree, and a settings tab holds the
 * destination folder. One patch object is shared by all three views, and every menu action that
 * replaces it goes through SetCurrentPatch so the views stay on the same object. Publishing builds
 * a deploy object per click. Its events arrive on a worker thread and are passed back to the UI
 * thread before the status bar is touched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Eldelor.Tools.PatchCreator
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabPage tabpageSelect;
		private System.Windows.Forms.TabControl tabSelect;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabpageDir;
		private System.Windows.Forms.TabPage tabpageSearch;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mitemPatchSave;
		private System.Windows.Forms.MenuItem mitemPatchSaveAs;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mitemHelp;
		private System.Windows.Forms.MenuItem mitemHelpAbout;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.MenuItem mitemPatch;
		private System.Windows.Forms.MenuItem mitemPatchNew;
		private System.Windows.Forms.MenuItem mitemPatchOpen;
		private System.Windows.Forms.MenuItem mitemPatchQuit;
		private System.Windows.Forms.TabPage tabSelected;
		private FilesTreeView filesTreeView;
		private FilesListView filesListView;
		private FoldersTreeView foldersTreeView;
		private System.Windows.Forms.MenuItem mitemPatchDeploy;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.TabPage tabDebug;
		private System.Windows.Forms.Label labelMsg;
		private System.Windows.Forms.TabPage tabDeploySetup;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtDestDir;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		/// <summary>
		/// Starts as an empty patch, so the views have a patch before any menu choice.
		/// </summary>
		private IFilePatch currentPatch = new FSFilePatch();

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//  
			InitializeComponent();
			// InitializeComponent sets filesTreeView.CurrentPatch to null, so these assignments
			// must come after it.
			filesTreeView.CurrentPatch = currentPatch;
			filesListView.CurrentPatch = currentPatch;
			foldersTreeView.CurrentPatch = currentPatch;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
                
			base.Dispose( disposing );
		}
		#region Windows 窗体设计器生成的代码


		private void InitializeComponent()
		{
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.tabpageSelect = new System.Windows.Forms.TabPage();
			this.filesListView = new Eldelor.Tools.PatchCreator.FilesListView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabpageDir = new System.Windows.Forms.TabPage();
			this.foldersTreeView = new Eldelor.Tools.PatchCreator.FoldersTreeView();
			this.tabpageSearch = new System.Windows.Forms.TabPage();
			this.tabSelect = new System.Windows.Forms.TabControl();
			this.tabSelected = new System.Windows.Forms.TabPage();
			this.filesTreeView = new Eldelor.Tools.PatchCreator.FilesTreeView();
			this.tabDeploySetup = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtDestDir = new System.Windows.Forms.TextBox();
			this.tabDebug = new System.Windows.Forms.TabPage();
			this.labelMsg = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mitemPatch = new System.Windows.Forms.MenuItem();
			this.mitemPatchNew = new System.Windows.Forms.MenuItem();
			this.mitemPatchOpen = new System.Windows.Forms.MenuItem();
			this.mitemPatchSave = new System.Windows.Forms.MenuItem();
			this.mitemPatchSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mitemPatchDeploy = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mitemPatchQuit = new System.Windows.Forms.MenuItem();
			this.mitemHelp = new System.Windows.Forms.MenuItem();
			this.mitemHelpAbout = new System.Windows.Forms.MenuItem();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.tabpageSelect.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabpageDir.SuspendLayout();
			this.tabSelect.SuspendLayout();
			this.tabSelected.SuspendLayout();
			this.tabDeploySetup.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabDebug.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 455);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(576, 22);
			this.statusBar.TabIndex = 0;
			// 
			// tabpageSelect
			// 
			this.tabpageSelect.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.filesListView,
																						this.splitter1,
																						this.tabControl1});
			this.tabpageSelect.Location = new System.Drawing.Point(4, 21);
			this.tabpageSelect.Name = "tabpageSelect";
			this.tabpageSelect.Size = new System.Drawing.Size(568, 430);
			this.tabpageSelect.TabIndex = 0;
			this.tabpageSelect.Text = "选择文件";
			// 
			// filesListView
			// 
			this.filesListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filesListView.Location = new System.Drawing.Point(203, 0);
			this.filesListView.Name = "filesListView";
			this.filesListView.Size = new System.Drawing.Size(365, 430);
			this.filesListView.TabIndex = 5;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(200, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 430);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			// 
			// tabControl1
			// 
			this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Left;
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabpageDir,
																					  this.tabpageSearch});
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Multiline = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(200, 430);
			this.tabControl1.TabIndex = 3;
			// 
			// tabpageDir
			// 
			this.tabpageDir.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.foldersTreeView});
			this.tabpageDir.Location = new System.Drawing.Point(22, 4);
			this.tabpageDir.Name = "tabpageDir";
			this.tabpageDir.Size = new System.Drawing.Size(174, 422);
			this.tabpageDir.TabIndex = 0;
			this.tabpageDir.Text = "目录浏览";
			// 
			// foldersTreeView
			// 
			this.foldersTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.foldersTreeView.Location = new System.Drawing.Point(0, 0);
			this.foldersTreeView.Name = "foldersTreeView";
			this.foldersTreeView.Size = new System.Drawing.Size(174, 422);
			this.foldersTreeView.TabIndex = 0;
			this.foldersTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.foldersTreeView_AfterSelect);
			// 
			// tabpageSearch
			// 
			this.tabpageSearch.Location = new System.Drawing.Point(22, 4);
			this.tabpageSearch.Name = "tabpageSearch";
			this.tabpageSearch.Size = new System.Drawing.Size(174, 422);
			this.tabpageSearch.TabIndex = 1;
			this.tabpageSearch.Text = "文件搜索";
			// 
			// tabSelect
			// 
			this.tabSelect.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.tabpageSelect,
																					this.tabSelected,
																					this.tabDeploySetup,
																					this.tabDebug});
			this.tabSelect.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabSelect.ItemSize = new System.Drawing.Size(60, 17);
			this.tabSelect.Location = new System.Drawing.Point(0, 0);
			this.tabSelect.Name = "tabSelect";
			this.tabSelect.SelectedIndex = 0;
			this.tabSelect.Size = new System.Drawing.Size(576, 455);
			this.tabSelect.TabIndex = 1;
			// 
			// tabSelected
			// 
			this.tabSelected.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.filesTreeView});
			this.tabSelected.Location = new System.Drawing.Point(4, 21);
			this.tabSelected.Name = "tabSelected";
			this.tabSelected.Size = new System.Drawing.Size(568, 430);
			this.tabSelected.TabIndex = 2;
			this.tabSelected.Text = "已选择文件";
			// 
			// filesTreeView
			// 
			this.filesTreeView.CurrentPatch = null;
			this.filesTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filesTreeView.Location = new System.Drawing.Point(0, 0);
			this.filesTreeView.Name = "filesTreeView";
			this.filesTreeView.Size = new System.Drawing.Size(568, 430);
			this.filesTreeView.TabIndex = 0;
			// 
			// tabDeploySetup
			// 
			this.tabDeploySetup.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.groupBox1});
			this.tabDeploySetup.Location = new System.Drawing.Point(4, 21);
			this.tabDeploySetup.Name = "tabDeploySetup";
			this.tabDeploySetup.Size = new System.Drawing.Size(568, 430);
			this.tabDeploySetup.TabIndex = 1;
			this.tabDeploySetup.Text = "发布设置";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnBrowse,
																					this.txtDestDir});
			this.groupBox1.Location = new System.Drawing.Point(16, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(544, 100);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "目标";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(456, 24);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "浏览...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtDestDir
			// 
			this.txtDestDir.Location = new System.Drawing.Point(16, 24);
			this.txtDestDir.Name = "txtDestDir";
			this.txtDestDir.Size = new System.Drawing.Size(432, 21);
			this.txtDestDir.TabIndex = 0;
			this.txtDestDir.Text = "";
			// 
			// tabDebug
			// 
			this.tabDebug.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.labelMsg});
			this.tabDebug.Location = new System.Drawing.Point(4, 21);
			this.tabDebug.Name = "tabDebug";
			this.tabDebug.Size = new System.Drawing.Size(568, 430);
			this.tabDebug.TabIndex = 3;
			this.tabDebug.Text = "调试信息";
			// 
			// labelMsg
			// 
			this.labelMsg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelMsg.Location = new System.Drawing.Point(0, 0);
			this.labelMsg.Name = "labelMsg";
			this.labelMsg.Size = new System.Drawing.Size(568, 430);
			this.labelMsg.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mitemPatch,
																					  this.mitemHelp});
			// 
			// mitemPatch
			// 
			this.mitemPatch.Index = 0;
			this.mitemPatch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mitemPatchNew,
																					   this.mitemPatchOpen,
																					   this.mitemPatchSave,
																					   this.mitemPatchSaveAs,
																					   this.menuItem6,
																					   this.mitemPatchDeploy,
																					   this.menuItem5,
																					   this.mitemPatchQuit});
			this.mitemPatch.Text = "补丁";
			// 
			// mitemPatchNew
			// 
			this.mitemPatchNew.Index = 0;
			this.mitemPatchNew.Text = "新建";
			this.mitemPatchNew.Click += new System.EventHandler(this.mitemPatchNew_Click);
			// 
			// mitemPatchOpen
			// 
			this.mitemPatchOpen.Index = 1;
			this.mitemPatchOpen.Text = "打开...";
			this.mitemPatchOpen.Click += new System.EventHandler(this.mitemPatchOpen_Click);
			// 
			// mitemPatchSave
			// 
			this.mitemPatchSave.Index = 2;
			this.mitemPatchSave.Text = "保存";
			this.mitemPatchSave.Click += new System.EventHandler(this.mitemPatchSave_Click);
			// 
			// mitemPatchSaveAs
			// 
			this.mitemPatchSaveAs.Index = 3;
			this.mitemPatchSaveAs.Text = "另存为...";
			this.mitemPatchSaveAs.Click += new System.EventHandler(this.mitemPatchSaveAs_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "-";
			// 
			// mitemPatchDeploy
			// 
			this.mitemPatchDeploy.Index = 5;
			this.mitemPatchDeploy.Text = "发布";
			this.mitemPatchDeploy.Click += new System.EventHandler(this.mitemPatchDeploy_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 6;
			this.menuItem5.Text = "-";
			// 
			// mitemPatchQuit
			// 
			this.mitemPatchQuit.Index = 7;
			this.mitemPatchQuit.Text = "退出";
			this.mitemPatchQuit.Click += new System.EventHandler(this.mitemPatchQuit_Click);
			// 
			// mitemHelp
			// 
			this.mitemHelp.Index = 1;
			this.mitemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mitemHelpAbout});
			this.mitemHelp.Text = "帮助";
			// 
			// mitemHelpAbout
			// 
			this.mitemHelpAbout.Index = 0;
			this.mitemHelpAbout.Text = "关于...";
			this.mitemHelpAbout.Click += new System.EventHandler(this.mitemHelpAbout_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(576, 477);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabSelect,
																		  this.statusBar});
			this.HelpButton = true;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "补丁打包机";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.tabpageSelect.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabpageDir.ResumeLayout(false);
			this.tabSelect.ResumeLayout(false);
			this.tabSelected.ResumeLayout(false);
			this.tabDeploySetup.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabDebug.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on this STA thread until the window closes or Application.Exit
			// is called.
			Application.Run(new MainForm());
		}

		private void mitemPatchOpen_Click(object sender, System.EventArgs e)
		{
			// Only an OK result replaces the current patch; cancelling keeps the open one.
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
				this.SetCurrentPatch(FSFilePatch.Open(openFileDialog.FileName));
		}

		private void mitemPatchNew_Click(object sender, System.EventArgs e)
		{
			this.SetCurrentPatch(new FSFilePatch());
		}

		private void mitemPatchSave_Click(object sender, System.EventArgs e)
		{
			// A patch with no name yet is saved as a new file.
			if (currentPatch.Name == null)
				this.mitemPatchSaveAs_Click(sender, e);
			else
				currentPatch.Save(currentPatch.Name);
		}

		private void mitemPatchSaveAs_Click(object sender, System.EventArgs e)
		{
			// Saving under a new name does not change which patch is current; the views stay bound
			// to the same object.
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				currentPatch.Save(saveFileDialog.FileName);
		}

		private void mitemHelpAbout_Click(object sender, System.EventArgs e)
		{
			new VersionForm().ShowDialog(this);
		}

		/// <summary>
		/// Hands a new current patch to the three views as the constructor hands the first, and
		/// shows it in each.
		/// </summary>
		private void SetCurrentPatch(IFilePatch patch)
		{
			currentPatch = patch;
			filesTreeView.CurrentPatch = currentPatch;
			filesListView.CurrentPatch = currentPatch;
			foldersTreeView.CurrentPatch = currentPatch;
			// The file list is rebound against the new patch for the folder still selected, before
			// the folder tree itself reloads.
			if (foldersTreeView.CurrentSelectedFolder != null)
				filesListView.Bind(foldersTreeView.CurrentSelectedFolder, null);
			foldersTreeView.Reload();
		}

		private void mitemPatchQuit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}
		
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			
		}

		private void foldersTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Fires on each selection change, so the list shows the files of the folder now
			// selected.
			filesListView.Bind(foldersTreeView.CurrentSelectedFolder,null);
		}

		private void mitemPatchDeploy_Click(object sender, System.EventArgs e)
		{
			// An empty destination sends the user to the settings tab instead of starting a copy.
			if (txtDestDir.Text ==null || txtDestDir.Text == string.Empty)
			{
				tabSelect.SelectedTab = tabDeploySetup;
				MessageBox.Show("请设置要发布的目录。");
				return;
			}
			// A new deploy object and thread are made on every click, so a second click while
			// copying starts a second copy alongside the first.
			IFileDeploy deploy = new FSFileDeploy(currentPatch);
			deploy.Path = txtDestDir.Text;
			deploy.AfterFileDeploy   += new PathEventHandler(deploy_AfterFileDeploy);
			deploy.AfterDeployFinish += new DeployEventHandler(deploy_AfterDeployFinish);
			// Returns at once; the copying happens on the deploy object's own thread.
			deploy.Deploy();

		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// The chosen folder goes only into the text box; it is read again when 发布 is clicked.
			DialogResult result = folderBrowserDialog.ShowDialog(this);
			if (result == DialogResult.OK)
				txtDestDir.Text = folderBrowserDialog.SelectedPath;
		}

		/// <summary>
		/// Raised on the copy thread, not the UI thread, so this hands itself to the UI thread,
		/// which sets the status bar text. Once the window is closed, it sets the text as before,
		/// so that publishing goes on after 退出.
		/// </summary>
		private void deploy_AfterFileDeploy(string path)
		{
			// BeginInvoke needs a window handle, which is why it is tried only while one exists.
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new PathEventHandler(deploy_AfterFileDeploy), new object[] {path});
				return;
			}
			statusBar.Text = "已发布：" + path;
		}

		/// <summary>
		/// Also raised on the copy thread, after the last file or after an abort, and handed to the
		/// UI thread the same way.
		/// </summary>
		private void deploy_AfterDeployFinish()
		{
			if (InvokeRequired && IsHandleCreated)
			{
				BeginInvoke(new DeployEventHandler(deploy_AfterDeployFinish));
				return;
			}
			statusBar.Text = "发布完成";
		}
		
	}
}
