/*
 * Exercises a shown MainForm end to end by reading its private fields through reflection and
 * changing its real TreeView, ListView, menu and status bar controls. The assembly attribute runs
 * the tests one at a time. Helpers expand the folder tree on demand, find list items by text and
 * flatten the chosen-files tree. Ticking items and nodes must update the form's current patch.
 * Publishing goes through the menu and is waited on by pumping messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Eldelor.Tools.PatchCreator;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a shown MainForm's own controls, as the user would, over a temporary folder:
/// dir/src/a.txt, dir/src/b.log and dir/src/sub/c.txt.
/// </summary>
public class MainFormTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly MainForm form = new MainForm();

	public MainFormTests()
	{
		Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
		File.WriteAllText(Path.Combine(dir, "src", "a.txt"), "a");
		File.WriteAllText(Path.Combine(dir, "src", "b.log"), "bb");
		File.WriteAllText(Path.Combine(dir, "src", "sub", "c.txt"), "ccc");
		form.Show();
		Application.DoEvents();
	}

	public void Dispose()
	{
		form.Dispose();
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Looks up a non-public instance field by name. A wrong name gives a null FieldInfo, so the
	/// call throws instead of returning a value.
	/// </summary>
	static T Get<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>
	/// The field is read afresh on each use, so this follows a patch that New or SetCurrentPatch
	/// has swapped in.
	/// </summary>
	IFilePatch Patch { get { return Get<IFilePatch>(form, "currentPatch"); } }
	TreeView Folders { get { return Get<TreeView>(Get<FoldersTreeView>(form, "foldersTreeView"), "tvDir"); } }
	ListView Files { get { return Get<ListView>(Get<FilesListView>(form, "filesListView"), "lvFiles"); } }

	string Src(string name) { return Path.Combine(dir, "src", name); }

	/// <summary>The folder tree's node for path, expanding each folder on the way.</summary>
	TreeNode Node(string path)
	{
		TreeNode node = Folders.Nodes[0];
		// The path is split on '/' with empty parts dropped. The root node stands for "/", and
		// each part is matched against a child node's text.
		foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
		{
			// Each node is expanded before its children are searched, because the folder tree
			// fills them only on expand.
			node.Expand();
			node = node.Nodes.Cast<TreeNode>().First(n => n.Text == part);
		}
		return node;
	}

	ListViewItem Item(string name) { return Files.Items.Cast<ListViewItem>().First(i => i.Text == name); }

	static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
	{
		// Flattens depth-first, each node before its own children.
		return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
	}

	/// <summary>
	/// Each node's Tag in the chosen-files tree is read as a string, the full path of that entry.
	/// </summary>
	string[] ChosenTree { get { return All(Get<TreeView>(Get<FilesTreeView>(form, "filesTreeView"), "tvFiles").Nodes).Select(n => (string)n.Tag).ToArray(); } }

	[Fact]
	public void MainFormIsShown()
	{
		Assert.True(form.Visible);
		Assert.Equal("补丁打包机", form.Text);
	}

	[Fact]
	public void FolderTreeListsRootFillsOnExpandAndSelectingListsFiles()
	{
		Assert.Equal("/", ((FileTreeNodeTag)Folders.Nodes.Cast<TreeNode>().Single().Tag).Path);
		TreeNode src = Node(Src(""));
		src.Expand();
		Assert.Equal(new[] { "sub" }, src.Nodes.Cast<TreeNode>().Select(n => n.Text));

		Patch.AddPath(Src("a.txt"));
		Folders.SelectedNode = src;
		// Only files are listed, not the sub folder. The texts are sorted so the view's own order
		// doesn't matter.
		Assert.Equal(new[] { "a.txt", "b.log" }, Files.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));
		// The second column holds the size; b.log was written with two characters.
		Assert.Equal("2", Item("b.log").SubItems[1].Text);
		Assert.True(Item("a.txt").Checked);
		Assert.False(Item("b.log").Checked);

		// Binding with a pattern narrows the list to the matching files.
		Get<FilesListView>(form, "filesListView").Bind(Src(""), "*.log");
		Assert.Equal("b.log", Files.Items.Cast<ListViewItem>().Single().Text);
	}

	[Fact]
	public void TickingAddsAndUntickingRemoves()
	{
		Folders.SelectedNode = Node(Src(""));
		Item("a.txt").Checked = true;
		Assert.Equal(new[] { Src("a.txt") }, Patch.Files);
		Item("a.txt").Checked = false;
		Assert.Empty(Patch.Files);

		Node(Src("sub")).Checked = true;
		Assert.Equal(new[] { Src("sub") }, Patch.Folders);
		Folders.SelectedNode = Node(Src("sub"));
		// Unticking a file inside a chosen folder doesn't stick; the item stays ticked because the
		// folder includes it.
		Item("c.txt").Checked = false;
		Assert.True(Item("c.txt").Checked);
		Node(Src("sub")).Checked = false;
		Assert.Empty(Patch.Paths);
	}

	[Fact]
	public void ChosenTreeFollowsEachChange()
	{
		Folders.SelectedNode = Node(Src(""));
		Item("a.txt").Checked = true;
		Assert.Contains(Src("a.txt"), ChosenTree);

		Node(Src("sub")).Checked = true;
		Assert.Contains(Src("sub/c.txt"), ChosenTree);

		Node(Src("sub")).Checked = false;
		Assert.DoesNotContain(Src("sub/c.txt"), ChosenTree);
		Assert.Contains(Src("a.txt"), ChosenTree);

		Node(Src("sub")).Checked = true;
		// The chosen folder is deleted on disk, yet a later tick must still rebuild the chosen
		// tree.
		Directory.Delete(Src("sub"), true);
		Item("b.log").Checked = true;
		Assert.Contains(Src("b.log"), ChosenTree);
	}

	/// <summary>
	/// Chooses 补丁 → 发布 and pumps messages until the status bar reads 发布完成; each status
	/// text must be set on this, the UI thread.
	/// </summary>
	void Publish()
	{
		StatusBar bar = Get<StatusBar>(form, "statusBar");
		// Cleared so the wait loop can't stop early on a 发布完成 left over from an earlier publish.
		bar.Text = "";
		ArrayList threads = new ArrayList();
		bar.TextChanged += delegate { threads.Add(Thread.CurrentThread); };
		Get<MenuItem>(form, "mitemPatchDeploy").PerformClick();
		// At most 500 rounds of 10 ms, about five seconds, before the assertion below fails.
		for (int i = 0; i < 500 && bar.Text != "发布完成"; i++)
		{
			Thread.Sleep(10);
			Application.DoEvents();
		}
		Assert.Equal("发布完成", bar.Text);
		Assert.All(threads.Cast<Thread>(), t => Assert.Same(Thread.CurrentThread, t));
	}

	[Fact]
	public void PublishCopiesUnderTargetAndAgainOverThem()
	{
		string target = Path.Combine(dir, "out");
		Patch.AddPath(Src("a.txt"));
		Patch.AddPath(Src("sub"));
		Get<TextBox>(form, "txtDestDir").Text = target;
		Publish();
		// Each file lands at the target folder plus its full source path.
		Assert.Equal("a", File.ReadAllText(target + Src("a.txt")));
		Assert.Equal("ccc", File.ReadAllText(target + Src("sub/c.txt")));

		File.WriteAllText(Src("a.txt"), "again");
		// The second publish must overwrite the copies already in the target.
		Publish();
		Assert.Equal("again", File.ReadAllText(target + Src("a.txt")));
	}

	[Fact]
	public void NewEmptiesTheViewsAndAnOpenedPatchIsShownInThem()
	{
		string file = Path.Combine(dir, "patch.txt");
		Folders.SelectedNode = Node(Src(""));
		Item("a.txt").Checked = true;
		Node(Src("sub")).Checked = true;
		Patch.Save(file);

		Get<MenuItem>(form, "mitemPatchNew").PerformClick();
		Assert.Empty(Patch.Paths);
		Assert.False(Item("a.txt").Checked);
		Assert.Empty(ChosenTree);
		// New must also clear every tick in the folder tree.
		Assert.DoesNotContain(All(Folders.Nodes), n => n.Checked);

		// SetCurrentPatch is private, so it is invoked through reflection with the patch reopened
		// from disk.
		form.GetType().GetMethod("SetCurrentPatch", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(form, new object[] { FSFilePatch.Open(file) });
		Assert.True(Item("a.txt").Checked);
		Assert.Contains(Src("sub/c.txt"), ChosenTree);
		Assert.True(Node(Src("sub")).Checked);
		Assert.Equal(new[] { Src("sub") }, Patch.Folders);
	}
}
