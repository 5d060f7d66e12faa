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
}
}
