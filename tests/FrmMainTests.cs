/*
 * Each test builds small folders of log files, starts frmMain and drives it through its controls
 * and handlers. It then checks the labels, lsvFiles, the DataView named DV and logLady.cache.
 * Anything the test writes that the form reads at start must be in place before Start. A test that
 * expects a modal message box runs that step through ClosingMessageBoxes, so the run does not
 * stall.
 */
namespace priromex.LogLady.Tests {
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

// Drives frmMain as the program does: each test runs in a fresh temporary current directory, so
// logLady.cache is its own, and calls the form's private handlers by reflection.
[TestFixture]
public class FrmMainTests {
	/// <summary>
	/// The form's fields and handlers are private instance members, so lookups need both flags.
	/// Without them GetField and GetMethod return null and the test ends in a
	/// NullReferenceException.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// startDir is restored in TearDown, and workDir is deleted there with everything in it.
	/// </summary>
	string startDir, workDir;
	frmMain form;

	[SetUp]
	public void SetUp() {
		// The current directory is process-wide, so it is saved here to be restored after the
		// test.
		startDir = Environment.CurrentDirectory;
		// GetRandomFileName only makes a name and creates nothing, which gives each test an unused
		// directory.
		workDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(workDir);
		Environment.CurrentDirectory = workDir;
	}

	[TearDown]
	public void TearDown() {
		// form is still null when a test fails before Start.
		if (form != null)
			form.Dispose();
		// The old directory is restored before the recursive delete, so workDir is no longer the
		// current directory when it is removed.
		Environment.CurrentDirectory = startDir;
		Directory.Delete(workDir, true);
	}

	void Start() {
		form = new frmMain();
		form.Show();
		// Processes the messages that showing the form queued, so it has settled before the test
		// touches it.
		Application.DoEvents();
	}

	// Starts with these paths in logLady.cache.
	void StartWith(params string[] history) {
		// Must come before Start, since StartShowsVersionTitleAndLoadsHistory expects the cache to
		// be read when the form starts.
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
		// Setting SelectedItem from code does not raise SelectionChangeCommitted, which fires only
		// for user changes, so the handler is called here.
		Raise("cboPath_SelectionChangeCommitted");
	}

	// Opens the folder, ticks all its files and reads them.
	void ReadAll(string path) {
		StartWith(path);
		Open(path);
		Raise("btnSelectAll_Click");
		Raise("btnStart_Click");
	}

	string[] Listed() {
		ListView lsvFiles = Get<ListView>("lsvFiles");
		string[] names = new string[lsvFiles.Items.Count];
		for (int i = 0; i < names.Length; i++)
			names[i] = lsvFiles.Items[i].Text;
		return names;
	}

	string Status() {
		return Get<Label>("lblDGRVStatus").Text;
	}

	string SelectedCount() {
		return Get<Label>("lblNoLogs").Text;
	}

	DataView View() {
		return Get<DataView>("DV");
	}

	// Types the phrase and presses the Filter button.
	void FilterBy(string phrase) {
		Get<TextBox>("tbxFilterPhrase").Text = phrase;
		Raise("btnFilter_Click");
	}

	T Get<T>(string field) {
		return (T)typeof(frmMain).GetField(field, Private).GetValue(form);
	}

	void Call(string method, params object[] args) {
		typeof(frmMain).GetMethod(method, Private).Invoke(form, args);
	}

	// Calls an event handler as the user's click or key does.
	void Raise(string handler, EventArgs e = null) {
		// The form is passed as sender. A null e becomes EventArgs.Empty, so plain click handlers
		// never get null arguments.
		Call(handler, form, e ?? EventArgs.Empty);
	}

	// Runs action and closes every message box it opens; returns how many there were.
	int ClosingMessageBoxes(Action action) {
		int boxes = 0;
		// A Forms timer ticks on the UI thread's message loop, so it keeps firing while action is
		// blocked inside a modal loop.
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += delegate {
			// Each tick closes and counts at most one open form other than the main one. The break
			// stops the enumeration once Close has changed the collection.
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
			// Disposing also stops the timer when action throws, so no tick reaches the next test.
			timer.Dispose();
		}
		return boxes;
	}

	[Test]
	public void StartShowsVersionTitleAndLoadsHistory() {
		Start();
		Assert.AreEqual("LogLady 1.0 Copyright (c) priromex", form.Text);
		// Starting with no cache is expected to leave an empty one behind.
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

		// A browsed folder that listed nothing is in the list but not in the empty cache.
		File.WriteAllText("logLady.cache", "");
		Get<ComboBox>("cboPath").Items.Add(gone);
		Assert.AreEqual(1, ClosingMessageBoxes(() => Open(gone)));
		// Removal is expected even when the cache held no line to remove.
		Assert.AreEqual(0, Get<ComboBox>("cboPath").Items.Count);
	}

	[Test]
	public void SelectedCountFollowsTheNewFolder() {
		string three = Folder("three", "a.log", "b.log", "c.log");
		string one = Folder("one", "d.log");
		StartWith(three, one);
		Open(three);
		Raise("btnSelectAll_Click");
		Open(one);
		// The count restarts for the new folder instead of carrying over the three ticks.
		Assert.AreEqual("0 of 1 Files Selected", SelectedCount());
	}

	[Test]
	public void UnreadableFileIsReportedAndTheOthersAreRead() {
		string logs = Folder("logs", "a.log", "b.log", "c.log");
		StartWith(logs);
		Open(logs);
		Raise("btnSelectAll_Click");
		// The file is deleted after it has been listed and ticked, so it fails only when it is
		// read.
		File.Delete(Path.Combine(logs, "b.log"));
		Assert.AreEqual(1, ClosingMessageBoxes(() => Raise("btnStart_Click")));
		// The two remaining files with two lines each give 4 rows.
		Assert.AreEqual(4, View().Count);
	}

	[Test]
	public void OpenFolderListsTheLogKindsSorted() {
		string logs = Folder("logs", "c.xml", "b.log", "a.txt", "d.dat");
		StartWith(logs);
		Open(logs);
		// The .dat file is left out, and the rest are sorted by name rather than by the order they
		// were created.
		CollectionAssert.AreEqual(new[] { "a.txt", "b.log", "c.xml" }, Listed());
		Assert.AreEqual("3 Available items found in current directory", Status());
		Assert.AreEqual("0 of 3 Files Selected", SelectedCount());
	}

	// btnBrowse_Click hands the folder dialog's choice to GetData and SavePathHistory.
	[Test]
	public void BrowsedFolderIsListedAndSavedOnce() {
		string logs = Folder("logs", "a.log");
		Start();
		ComboBox cboPath = Get<ComboBox>("cboPath");
		cboPath.Items.Add(logs);
		// Set first because GetData is expected to list the combo's selected path. The second
		// SavePathHistory call must not add a duplicate line.
		cboPath.SelectedIndex = 0;
		Call("GetData");
		Call("SavePathHistory", logs);
		Call("SavePathHistory", logs);
		CollectionAssert.AreEqual(new[] { "a.log" }, Listed());
		CollectionAssert.AreEqual(new[] { logs }, File.ReadAllLines("logLady.cache"));
	}

	[Test]
	public void FileKindsSwitchBetweenAllFilesAndLogKinds() {
		string logs = Folder("logs", "a.log", "b.dat");
		StartWith(logs);
		Open(logs);
		// Setting Checked raises CheckedChanged, so the list refreshes without a direct handler
		// call.
		Get<RadioButton>("rbuShowAllFiles").Checked = true;
		CollectionAssert.AreEqual(new[] { "a.log", "b.dat" }, Listed());
		Get<RadioButton>("rbuShowLogsOnly").Checked = true;
		CollectionAssert.AreEqual(new[] { "a.log" }, Listed());
	}

	[Test]
	public void SelectAllTogglesEveryTickAndTheCountFollows() {
		string logs = Folder("logs", "a.log", "b.log");
		StartWith(logs);
		Open(logs);
		Raise("btnSelectAll_Click");
		Assert.AreEqual("2 of 2 Files Selected", SelectedCount());
		Raise("btnSelectAll_Click");
		Assert.AreEqual("0 of 2 Files Selected", SelectedCount());
		Get<ListView>("lsvFiles").Items[1].Checked = true;
		Assert.AreEqual("1 of 2 Files Selected", SelectedCount());
	}

	[Test]
	public void ReadSelectedFillsTheGridWithLinesNumberedPerFile() {
		string logs = Folder("logs", "a.log", "b.log");
		StartWith(logs);
		Open(logs);
		Raise("btnStart_Click");
		Assert.AreEqual("No Files Selected", Status());
		Raise("btnSelectAll_Click");
		Raise("btnStart_Click");
		Assert.AreEqual("Displaying: 4 Rows from 2 Selected files", Status());
		CollectionAssert.AreEqual(new[] { "b.log", "1", "b.log one" }, View()[2].Row.ItemArray);
		Assert.AreEqual(4, Get<DataGridView>("dgrvResult").Rows.Count);
		CollectionAssert.AreEqual(new[] { "All Columns", "FileName", "Line", "Text" }, Get<ComboBox>("cboFilterColumn").Items);
	}

	[Test]
	public void FilterButtonAndEnterKeepTheRowsHoldingThePhrase() {
		ReadAll(Folder("logs", "a.log", "b.log"));
		FilterBy("two");
		Assert.AreEqual("Filter Matched: 2 Rows (of 4 possible) in 2 files", Status());
		Get<TextBox>("tbxFilterPhrase").Text = "a.log one";
		// Keys.Return is the same value as Keys.Enter.
		Raise("tbxFilterPhrase_KeyDown", new KeyEventArgs(Keys.Return));
		Assert.AreEqual(1, View().Count);
	}

	[Test]
	public void FilterPhraseMatchesQuotesWildcardsAndBracketsLiterally() {
		string logs = Path.Combine(workDir, "odd.log");
		// Each pair has one line with a special character and a near twin without it. In a
		// DataView RowFilter, % and * are wildcards, ' delimits strings and brackets escape. Each
		// phrase must therefore match only its literal line with no box: "0% s" matches "100%
		// sure" but not "100 sure", and "*" matches only "a*b".
		File.WriteAllLines(logs, new[] { "100% sure", "100 sure", "it's [x]", "its x", "a*b", "ab" });
		ReadAll(workDir);
		foreach (string phrase in new[] { "0% s", "'s [x]", "*", "]" }) {
			Assert.AreEqual(0, ClosingMessageBoxes(() => FilterBy(phrase)), phrase);
			Assert.AreEqual(1, View().Count, phrase);
		}
	}

	[Test]
	public void FilterColumnNarrowsWhereThePhraseIsSought() {
		ReadAll(Folder("logs", "a.log", "b.log"));
		// "1" matches the Line value of each file's first row, giving 2 rows. No Text value
		// contains "1".
		FilterBy("1");
		Assert.AreEqual(2, View().Count);
		Get<ComboBox>("cboFilterColumn").SelectedItem = "Text";
		FilterBy("1");
		Assert.AreEqual(0, View().Count);
	}

	[Test]
	public void FilterLeavesAnEmptyGridAlone() {
		Start();
		Assert.AreEqual(0, ClosingMessageBoxes(() => FilterBy("x")));
		// With nothing read, filtering shows no box and the status keeps its initial text.
		Assert.AreEqual("Status", Status());
	}

	[Test]
	public void AutoFilterWarnsOnceThenFiltersOnEveryChange() {
		ReadAll(Folder("logs", "a.log", "b.log"));
		// Ticking auto-filter shows one warning and disables btnFilter. After that, each change to
		// the text or the column filters at once.
		Assert.AreEqual(1, ClosingMessageBoxes(() => Get<CheckBox>("chkAutoFilter").Checked = true));
		Assert.IsFalse(Get<Button>("btnFilter").Enabled);
		Get<TextBox>("tbxFilterPhrase").Text = "two";
		Assert.AreEqual(2, View().Count);
		Get<ComboBox>("cboFilterColumn").SelectedItem = "FileName";
		// No file name contains "two".
		Assert.AreEqual(0, View().Count);
	}

	// btnSaveResults_Click hands the save dialog's file name to SaveResults.
	[Test]
	public void ExportWritesTheShownRowsOnlyAndNothingWhenNoneAreShown() {
		ReadAll(Folder("logs", "a.log", "b.log"));
		FilterBy("two");
		Call("SaveResults", "shown.csv");
		// A header comes first, then only the filtered rows, with every field followed by a
		// semicolon.
		CollectionAssert.AreEqual(new[] { "FileName;Line;Text;", "a.log;2;a.log two;", "b.log;2;b.log two;" }, File.ReadAllLines("shown.csv"));
		FilterBy("three");
		Call("SaveResults", "none.csv");
		// With no rows shown, no file is written.
		Assert.IsFalse(File.Exists("none.csv"));
	}

	[Test]
	public void GrowingTheWindowWidensTextAndKeepsTheControlsUnderTheGrid() {
		ReadAll(Folder("logs", "a.log"));
		form.Width += 200;
		form.Height += 150;
		// Lets the resize layout run before the widths are read.
		Application.DoEvents();
		DataGridView grid = Get<DataGridView>("dgrvResult");
		Assert.AreEqual(100, grid.Columns["FileName"].Width);
		Assert.AreEqual(30, grid.Columns["Line"].Width);
		// FileName and Line keep 100 and 30. Text takes grid.Width − 149, so the three columns
		// together fill grid.Width − 19.
		Assert.AreEqual(grid.Width - 149, grid.Columns["Text"].Width);
		// After the window grows, the filter controls must still sit below the grid's bottom edge.
		foreach (string control in new[] { "cboFilterColumn", "tbxFilterPhrase", "btnFilter", "chkAutoFilter" })
			Assert.Greater(Get<Control>(control).Top, grid.Bottom, control);
	}
}
}
