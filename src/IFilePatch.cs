/*
 * Contract for a patch: a set of added paths with arrays of files and folders, saving to a file,
 * and events carrying the affected path after each add or remove.
 */
namespace Eldelor.Tools.PatchCreator
{
	public delegate void PathEventHandler(string path);

	public interface IFilePatch
	{     
		event PathEventHandler AfterAddPath;
		event PathEventHandler AfterRemovePath;
		event PathEventHandler AfterAddFile;
		event PathEventHandler AfterRemoveFile;
		event PathEventHandler AfterAddFolder;
		event PathEventHandler AfterRemoveFolder;

		string[] AllFiles { get; }
		string[] Files { get; }
		string[] Folders { get; }
		string[] Paths { get; }
		string Name {get;}

		bool Contains(string path);
		void AddPath(string path);
		void RemovePath(string path);
		string GetTopDir();
		void Save(string fileName);
	}
}
