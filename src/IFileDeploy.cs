/*
 * Contract for publishing a patch's files into the folder in Path, with events around the run and
 * each copied file.
 */
namespace Eldelor.Tools.PatchCreator
{
	public delegate void DeployEventHandler();

	public interface IFileDeploy
	{
		event PathEventHandler AfterFileDeploy;
		event DeployEventHandler AfterAbort;
		event DeployEventHandler BeforeDeploy;
		event DeployEventHandler AfterDeployFinish;

		IFilePatch Patch{get;set;}
		string Path{get;set;}
		void Deploy();
		void Abort();
	}
}
