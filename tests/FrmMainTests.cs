namespace priromex.LogLady.Tests {
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

// Drives frmMain as the program does: each test runs in a fresh temporary current directory, so
// logLady.cache is its own, and calls the form's private handlers by reflection.
[TestFixture]
public class FrmMainTests {
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	string startDir, workDir;
	frmMain form;

	[SetUp]
	public void SetUp() {
		startDir = Environment.CurrentDirectory;
		workDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(workDir);
		Environment.CurrentDirectory = workDir;
	}

	[TearDown]
	public void TearDown() {
		if (form != null)
			form.Dispose();
		Environment.CurrentDirectory = startDir;
		Directory.Delete(workDir, true);
	}

	void Start() {
		form = new frmMain();
		form.Show();
		Application.DoEvents();
	}

	// Starts with these paths in logLady.cache.
	void StartWith(params string[] history) {
		File.WriteAllLines("logLady.cache", history);
		Start();
	}

	// Writes a new folder under the test's directory; each file holds two lines that name it.
	string Folder(string name, params string[] files) {
		string path = Path.Combine(workDir, name);
		Directory.CreateDirectory(path);
		foreach (string file in files)
			File.WriteAllLines(Path.Combine(path, file), new[] { file + " one", file + " two" });
		return path;
	}

	// Picks path from the Working Directory list, as the user does.
	void Open(string path) {
		Get<ComboBox>("cboPath").SelectedItem = path;
		Raise("cboPath_SelectionChangeCommitted");
	}

	T Get<T>(string field) {
		return (T)typeof(frmMain).GetField(field, Private).GetValue(form);
	}

	object Call(string method, params object[] args) {
		return typeof(frmMain).GetMethod(method, Private).Invoke(form, args);
	}

	// Calls an event handler as the user's click or key does.
	void Raise(string handler, EventArgs e = null) {
		Call(handler, form, e ?? EventArgs.Empty);
	}

	// Runs action and closes every message box it opens; returns how many there were.
	int ClosingMessageBoxes(Action action) {
		int boxes = 0;
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += delegate {
			foreach (Form open in Application.OpenForms) {
				if (open != form) {
					boxes++;
					open.Close();
					break;
				}
			}
		};
		timer.Start();
		try {
			action();
		} finally {
			timer.Dispose();
		}
		return boxes;
	}

	[Test]
	public void StartShowsVersionTitleAndLoadsHistory() {
		Start();
		Assert.AreEqual("LogLady 1.0 Copyright (c) priromex", form.Text);
		Assert.AreEqual("", File.ReadAllText("logLady.cache"));
		form.Dispose();

		File.WriteAllLines("logLady.cache", new[] { "/one", "/two" });
		Start();
		CollectionAssert.AreEqual(new[] { "/one", "/two" }, Get<ComboBox>("cboPath").Items);
	}

	[Test]
	public void VanishedFolderIsReportedAndDroppedFromHistory() {
		string kept = Folder("kept", "a.log");
		string gone = Path.Combine(workDir, "gone");
		StartWith(gone, kept);
		Assert.AreEqual(1, ClosingMessageBoxes(() => Open(gone)));
		CollectionAssert.AreEqual(new[] { kept }, File.ReadAllLines("logLady.cache"));
		CollectionAssert.AreEqual(new[] { kept }, Get<ComboBox>("cboPath").Items);
	}

	[Test]
	public void SelectedCountFollowsTheNewFolder() {
		string three = Folder("three", "a.log", "b.log", "c.log");
		string one = Folder("one", "d.log");
		StartWith(three, one);
		Open(three);
		Raise("btnSelectAll_Click");
		Open(one);
		Assert.AreEqual("0 of 1 Files Selected", Get<Label>("lblNoLogs").Text);
	}

	[Test]
	public void UnreadableFileIsReportedAndTheOthersAreRead() {
		string logs = Folder("logs", "a.log", "b.log", "c.log");
		StartWith(logs);
		Open(logs);
		Raise("btnSelectAll_Click");
		File.Delete(Path.Combine(logs, "b.log"));
		Assert.AreEqual(1, ClosingMessageBoxes(() => Raise("btnStart_Click")));
		Assert.AreEqual(4, Get<DataGridView>("dgrvResult").Rows.Count);
	}
}
}
