/*
 * Tests FSFilePatch over a temporary folder holding a.txt and sub/c.txt, which the constructor
 * builds and Dispose deletes for each test. The tests cover duplicate adds, the Paths, Folders and
 * AllFiles views, case-insensitive Contains, errors for missing paths, GetTopDir, and a round trip
 * through Save and Open.
 */
using System;
using System.IO;
using Xunit;
using Eldelor.Tools.PatchCreator;

public class FSFilePatchTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly FSFilePatch patch = new FSFilePatch();

	public FSFilePatchTests()
	{
		Directory.CreateDirectory(Path.Combine(dir, "sub"));
		File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
		File.WriteAllText(Path.Combine(dir, "sub", "c.txt"), "c");
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	string In(string name) { return Path.Combine(dir, name); }

	[Fact]
	public void AllFilesContainsAndUnknownPaths()
	{
		patch.AddPath(In("a.txt"));
		patch.AddPath(dir);
		patch.AddPath(In("a.txt"));
		patch.AddPath(dir);
		// Adding the same file or folder twice keeps one entry each, in first-added order.
		Assert.Equal(new[] { In("a.txt"), dir }, patch.Paths);
		Assert.Equal(new[] { dir }, patch.Folders);
		Assert.Equal(new[] { In("a.txt"), In("sub/c.txt") }, patch.AllFiles);

		// Contains matches regardless of case, and is true for a folder lying under a chosen
		// folder.
		Assert.True(patch.Contains(In("A.TXT")));
		Assert.True(patch.Contains(In("sub")));
		Assert.True(patch.Contains(dir));
		Assert.False(patch.Contains(In("sub/c.txt")));
		Assert.False(patch.Contains("/"));

		Assert.Throws<ApplicationException>(() => patch.AddPath(In("sub/gone/x")));
		Assert.Throws<ApplicationException>(() => patch.RemovePath(In("sub/gone/x")));
	}

	[Fact]
	public void GetTopDirOfNoneOneAndSeveralFolders()
	{
		Assert.Equal("", patch.GetTopDir());
		patch.AddPath(In("sub"));
		Assert.Equal(In("sub"), patch.GetTopDir());
		patch.AddPath(dir);
		// Once more than one folder is chosen, the test expects "/" rather than the first folder.
		Assert.Equal("/", patch.GetTopDir());
	}

	[Fact]
	public void SavedPatchOpensWithSamePathsAndName()
	{
		string file = In("patch.txt");
		patch.AddPath(In("a.txt"));
		patch.AddPath(In("sub"));
		patch.Save(file);
		// A blank line and a whitespace-only line are appended, so Open must skip them and still
		// yield the same paths.
		File.AppendAllText(file, "\n  \n");

		FSFilePatch opened = FSFilePatch.Open(file);
		Assert.Equal(patch.Paths, opened.Paths);
		Assert.Equal(patch.AllFiles, opened.AllFiles);
		Assert.Equal(file, opened.Name);
	}
}
