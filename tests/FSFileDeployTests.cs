/*
 * Checks that calling Abort from inside the AfterFileDeploy handler stops an FSFileDeploy after
 * the first of two source files, so only one file reaches the target, while AfterDeployFinish
 * still fires.
 */
using System.Collections;
using System.IO;
using System.Threading;
using Xunit;
using Eldelor.Tools.PatchCreator;

public class FSFileDeployTests
{
	[Fact]
	public void AbortFromAfterFileDeployStopsAfterThatFileAndStillFinishes()
	{
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string target = Path.Combine(dir, "out");
		Directory.CreateDirectory(Path.Combine(dir, "src"));
		File.WriteAllText(Path.Combine(dir, "src", "a.txt"), "a");
		File.WriteAllText(Path.Combine(dir, "src", "b.txt"), "b");
		FSFilePatch patch = new FSFilePatch();
		patch.AddPath(Path.Combine(dir, "src"));

		FSFileDeploy deploy = new FSFileDeploy(patch);
		deploy.Path = target;
		ArrayList copied = new ArrayList();
		ManualResetEvent finished = new ManualResetEvent(false);
		deploy.AfterFileDeploy += delegate(string path) { copied.Add(path); deploy.Abort(); };
		deploy.AfterDeployFinish += delegate { finished.Set(); };
		deploy.Deploy();

		// The test waits up to five seconds for AfterDeployFinish instead of asserting as soon as
		// Deploy returns, and fails if the event never fires.
		Assert.True(finished.WaitOne(5000));
		Assert.Single(copied);
		Assert.Single(Directory.GetFiles(target, "*", SearchOption.AllDirectories));
		Directory.Delete(dir, true);
	}
}
