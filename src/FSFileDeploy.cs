/*
 * Copies every file listed by a patch into a destination folder on a background thread, keeping
 * each file's drive and directory layout beneath that folder. Deploy raises BeforeDeploy on the
 * caller's thread and then starts the thread, which runs CopyFiles. AfterFileDeploy and
 * AfterDeployFinish are raised from that thread. Abort only sets a flag that the copy loop checks
 * before each file.
 */
using System;
using System.IO;
using System.Threading;

namespace Eldelor.Tools.PatchCreator
{
	public class FSFileDeploy : IFileDeploy
	{
		#region member
		private string mPath;
		/// <summary>
		/// Created once per instance, so Deploy can be started only once; a second Start throws
		/// ThreadStateException.
		/// </summary>
		private Thread thread = null;
		private IFilePatch mPatch=null;
		private bool mAbort=false;
		#endregion
		#region event
		public event PathEventHandler AfterFileDeploy;
		public event DeployEventHandler AfterAbort;
		public event DeployEventHandler BeforeDeploy;
		public event DeployEventHandler AfterDeployFinish;
		#endregion
		#region constructor
		public FSFileDeploy()
		{
			thread = new Thread(new ThreadStart(CopyFiles));
		}
		public FSFileDeploy(IFilePatch patch):this()
		{
			if (patch == null)
			{
				throw new ArgumentNullException("patch");
			}
			Patch = patch;
		}
		#endregion

		#region IFileDeploy 成员

		public IFilePatch Patch
		{
			get
			{
				return mPatch;
			}
			set
			{
				mPatch = value;
			}
		}

		public string Path
		{
			get
			{
				return mPath;
			}
			set
			{
				mPath = value;
			}
		}

		public void Deploy()
		{
			if (null != BeforeDeploy)
			{
				BeforeDeploy();
			}
			thread.Start();
		}

		public void CopyFiles()
		{
			// Reset here, so an Abort that comes before the thread reaches this line has no
			// effect.
			mAbort = false;
			for(int i=0;i<this.Patch.AllFiles.Length && mAbort==false; i++)
			{
				string file = this.Patch.AllFiles[i];
                // Dropping the colon and the leading separators turns "C:\a\b.txt" into "C\a\b.txt"
                // and "/a/b.txt" into "a/b.txt", so with Path "D:\out" the copy lands at
                // "D:\out\C\a\b.txt".
                string relativePath = file.Replace(":", "").TrimStart('\\', '/');//去掉冒号和开头的分隔符，变成相对路径
				string targetDir = System.IO.Path.Combine(this.Path,System.IO.Path.GetDirectoryName(relativePath));
				
				Directory.CreateDirectory(targetDir);
				// An existing target file is overwritten, so publishing again replaces it.
				File.Copy(file, System.IO.Path.Combine(this.Path,relativePath), true);
				if (this.AfterFileDeploy != null)
				{
					AfterFileDeploy(file);
				}
			}
			if(AfterDeployFinish!=null)
			{
				AfterDeployFinish();
			}
		}

		/// <summary>
		/// The file being copied still finishes and AfterDeployFinish still follows; AfterAbort
		/// fires at once on the calling thread.
		/// </summary>
		public void Abort()
		{
			mAbort = true;
			if (this.AfterAbort != null)
			{
				AfterAbort();
			}
		}

		#endregion
	}
}
