namespace Eldelor.Tools.PatchCreator{
	using System;
	using System.Collections;
	using System.IO;

	/// <summary>
	/// 这个是文件补丁的类，保存有补丁的的所有信息。每添加一个文件或文件夹都会生成一个事件。
	/// </summary>
	public class FSFilePatch : IFilePatch
	{
		/// <summary>
		/// files and folders split the added paths by what existed on disk when each path was
		/// added. paths keeps every added path.
		/// </summary>
		private ArrayList files = new ArrayList();
		private ArrayList folders = new ArrayList();

		private ArrayList paths = new ArrayList();

		private string mName = null;

		#region event AfterAddPath
		private PathEventHandler afterAddPath;
	
	
		/// <summary>
		/// AfterAddPath 事件</summary>
		public event PathEventHandler AfterAddPath
		{
		  add
		  {
			afterAddPath += value;
		  }
		  remove
		  {
			afterAddPath -= value;
		  }
		}
		#endregion

		#region event AfterRemovePath
		private PathEventHandler afterRemovePath;
	
		/// <summary>
		/// AfterRemovePath 事件</summary>
		public event PathEventHandler AfterRemovePath
		{
		  add
		  {
			afterRemovePath += value;
		  }
		  remove
		  {
			afterRemovePath -= value;
		  }
		}
		#endregion

		#region event AfterAddFile
		private PathEventHandler afterAddFile;
	
	
		/// <summary>
		/// AfterAddFile 事件</summary>
		public event PathEventHandler AfterAddFile
		{
		  add
		  {
			afterAddFile += value;
		  }
		  remove
		  {
			afterAddFile -= value;
		  }
		}
		#endregion

		#region event AfterRemoveFile
		private PathEventHandler afterRemoveFile;
	
	
		/// <summary>
		/// AfterRemoveFile 事件</summary>
		public event PathEventHandler AfterRemoveFile
		{
		  add
		  {
			afterRemoveFile += value;
		  }
		  remove
		  {
			afterRemoveFile -= value;
		  }
		}
		#endregion

		#region event AfterAddFolder
		private PathEventHandler afterAddFolder;
	
	
		/// <summary>
		/// AfterAddFolder 事件</summary>
		public event PathEventHandler AfterAddFolder
		{
		  add
		  {
			afterAddFolder += value;
		  }
		  remove
		  {
			afterAddFolder -= value;
		  }
		}
		#endregion

		#region event AfterRemoveFolder
		private PathEventHandler afterRemoveFolder;

		/// <summary>
		/// AfterRemoveFolder 事件
		/// </summary>
		public event PathEventHandler AfterRemoveFolder
		{
			add
			{
				afterRemoveFolder += value;
			}
			remove
			{
				afterRemoveFolder -= value;
			}
		}
		#endregion

		public FSFilePatch()
		{
		}

		public string Name
		{
			get { return this.mName; }
			set { this.mName = value; }
		}

		public string [] Files
		{
			get
			{
				// Files, Folders and Paths return new arrays, so changing them does not change the
				// patch.
				return (string [])this.files.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// 所有的文件和列表中的文件夹下的文件
		/// </summary>
		public string[] AllFiles
		{
			get
			{
				// Duplicates are dropped by exact, case-sensitive match. Each check scans the
				// list, so the cost grows with the square of the file count.
				ArrayList list = new ArrayList();
				foreach ( string path in this.Files )
					if ( !list.Contains( path ) )
						list.Add( path );

				foreach ( string folder in this.Folders )
				{
					string [] subFiles = this.GetFiles( folder );
					foreach ( string file in subFiles )
						if ( !list.Contains( file ) )
							list.Add( file );
				}
				return (string [] )list.ToArray( typeof(string) );
			}
		}

		private string [] GetFiles( string path)
		{
			ArrayList list = new ArrayList();
			// A path that is not an existing folder is returned as its own only entry. So a chosen
			// folder deleted from disk yields its path rather than nothing. A folder that cannot be
			// read (an I/O or access error) adds nothing, as the 已选择文件 tree shows it.
			if ( !Directory.Exists( path ) )
			{
				list.Add( path );
			}
			else
			{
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
					list.Add( Path.Combine( path, filePath ) );

				foreach ( string subDir in subDirs )
					list.AddRange( this.GetFiles( Path.Combine( path, subDir ) ) );
			}
			return (string [])list.ToArray( typeof(string) );
		}

		public string [] Folders
		{
			get
			{
				return (string [])this.folders.ToArray(typeof(string));
			}
		}

		public string [] Paths
		{
			get
			{
				return (string [])this.paths.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// 对指定的路径进行分析，判断是否是文件还是文件夹，并加入到自己的列表中
		/// </summary>
		/// <param name="path"></param>
		public void AddPath( string path )
		{
			//一律设置为绝对路径，方便处理
			path = Path.GetFullPath( path );

			// Contains also matches files directly inside a chosen folder, so such a file is not
			// added again. A repeated add changes nothing and raises no event.
			if ( this.Contains( path ) )
				return;

			// The path is recorded and AfterAddPath is raised before the file-or-folder check.
			// When the path is neither, the exception comes after both.
			this.paths.Add( path );
			
			if ( this.afterAddPath != null )
				this.afterAddPath( path );

			//请注意：下面这些代码在处理接口上的方法时，要把里面有关[Path]的关键代码统统删掉。
			//这样可以使补丁里仅仅保留原始的值
			if ( File.Exists( path ) )
			{
				this.files.Add( path );
				if ( this.afterAddFile != null )
					this.afterAddFile( path );
			}
			else if ( Directory.Exists(path) )
			{
				this.folders.Add( path );
				if ( this.afterAddFolder != null )
					this.afterAddFolder( path );
			}
			else
				throw new ApplicationException("此路径为既非文件亦非文件夹，无法处理。" + path );
		}

		/// <summary>
		/// 1、修改自己的保存数据
		/// 2、修改TreeView的选择状态。 注：本方法和AddPath方法都是可能的改变状态的渠道
		/// 所以不论是渠道1（本方法是直接被调用的）或是渠道2（通过观察者的方式），都可以改动
		/// 选择状态。DirsTreeView应该避免直接改动选择状态，这个不属于它的管理范围。
		/// </summary>
		/// <param name="path"></param>
		public void RemovePath( string path )
		{
			//一律设置为绝对路径，方便处理
			path = Path.GetFullPath( path );

			// ArrayList.Remove matches exactly and does nothing if the path is absent. The removal
			// events still fire.
			this.paths.Remove( path );
			if ( this.afterRemovePath != null )
				this.afterRemovePath( path );

			// Whether the path is a file or a folder is decided from the disk now, or, for a path
			// deleted from disk since, from which list holds it.
			if( File.Exists(path) || this.files.Contains(path) )
			{
				this.files.Remove(path);
				if ( this.afterRemoveFile != null )
					this.afterRemoveFile( path );
			}
			else if ( Directory.Exists( path ) || this.folders.Contains(path) )
			{
				this.folders.Remove( path );
				if ( this.afterRemoveFolder != null )
					this.afterRemoveFolder( path );
			}
			else
				throw new ApplicationException("此路径为既非文件亦非文件夹，无法处理。" + path );
		}

		/// <summary>
		/// 用绝对路径判断是否包含某路径
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool Contains( string path )
		{
			// Files match ignoring case. For folders, the folder itself and the immediate parent of
			// path are compared. With C:\a chosen: C:\a and C:\a\x.txt match, but C:\a\b\y.txt does
			// not. A drive root has no parent, so only itself can match it.
			foreach ( string file in this.files )
			{
				//统一都转化为绝对路径再进行比较
				if ( String.Compare(Path.GetFullPath(path), Path.GetFullPath(file), true) == 0  )
					return true;
			}
			foreach ( string folder in this.folders)
			{
				string parentDir = Path.GetDirectoryName( Path.GetFullPath( path ) );

				if ( String.Compare(parentDir,Path.GetFullPath(folder), true) == 0 || String.Compare(Path.GetFullPath(path),Path.GetFullPath(folder), true) == 0 )
					return true;
			}
			return false;
		}
		/// <summary>
		/// Writes the patch as UTF-8 text, one of its Paths a line; the file becomes its Name.
		/// </summary>
		public void Save( string fileName )
		{
			File.WriteAllLines( fileName, this.Paths );
			this.Name = fileName;
		}

		/// <summary>
		/// Reads a patch file written by Save: each non-blank line goes through AddPath.
		/// </summary>
		public static FSFilePatch Open( string fileName )
		{
			FSFilePatch patch = new FSFilePatch();
			patch.Name = fileName;
			foreach ( string line in File.ReadAllLines( fileName ) )
				if ( line.Trim() != string.Empty )
					patch.AddPath( line );
			return patch;
		}

		/// <summary>
		/// 获得顶层目录，现在的做法是看有几个目录，如果仅有一个就返回，如果是多个就和根关联在一起
		/// 另外，这个方法仅适合于在DirsTreeView现有的基础上来做
		/// </summary>
		/// <returns></returns>
		public string GetTopDir()
		{
			string currentRoot = null;

			foreach ( string folderPath in this.Folders )
			{
				string folderRoot = System.IO.Path.GetPathRoot( folderPath );
				if ( currentRoot != null && currentRoot != string.Empty && folderRoot != currentRoot )
					return "//";
				currentRoot = folderRoot;
			}

			if ( this.Folders.Length == 1 )
				return this.Folders[0];
			if ( currentRoot != null )
				return currentRoot;
			return "";
		}
	}
}
