/*
 * Tests drive the viewer form and the manifest parser against a throwaway folder tree. The
 * constructor writes a landing manifest, a sub-manifest and their referenced files into a docs
 * folder under a unique temp root. Dispose disposes any open form and deletes the whole tree. Most
 * tests call Open first, then read controls by their Name through Get and Items, and read the
 * browser control's text through Shown. xUnit builds a new instance for each test, so every test
 * starts from a fresh tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

using DocumentViewer;

namespace DocumentViewer.Tests
{
	/// <summary>
	/// Opens the viewer on a manifest folder of its own, as DocumentViewer.exe does.
	/// </summary>
	public class DocumentViewerTests : IDisposable
	{
		/// <summary>
		/// A new Guid per instance keeps runs from sharing or clobbering each other's files.
		/// </summary>
		private readonly string root	= Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		private readonly string dir;						// the manifest's folder
		private FormDocViewer form;

		public DocumentViewerTests()
		{
			dir = Path.Combine(root, "docs");
			Directory.CreateDirectory(dir);
			// Written one level above dir, so the manifest's "../outside.html" build reference
			// points outside the manifest's folder.
			File.WriteAllText(Path.Combine(root, "outside.html"), "outside");
			// Behaviors and designs are listed out of order, so the first test can check that the
			// lists come out sorted. sub.mod.xml is referenced both as a behavior and as a
			// manifest.
			Write("land.mod.xml", "<module>"
				+ "<source ref=\"main.cs\" prepended=\"true\"/>"
				+ "<source ref=\"plain.cs\"/>"
				+ "<behavior ref=\"beh2.html\"/><behavior ref=\"beh1.html\"/><behavior ref=\"sub.mod.xml\"/>"
				+ "<design ref=\"des2.html\"/><design ref=\"des1.html\"/>"
				+ "<build ref=\"../outside.html\"/>"
				+ "<manifest ref=\"sub.mod.xml\"/></module>");
			Write("sub.mod.xml", "<module><design ref=\"subdes.html\"/></module>");
			// The prepended source lives on disk as the manifest name, "__", then the ref; the
			// copy test expects it at land.mod/main.cs.
			Write("land.mod__main.cs", "prepended source");
			Write("plain.cs", "plain source");
			foreach(string doc in new string[] { "beh1", "beh2", "des1", "des2", "subdes" })
				Write(doc + ".html", doc + " text");
		}

		public void Dispose()
		{
			if(form != null)
				form.Dispose();
			// Recursive, so the per-manifest copy folders go too if the form left them.
			Directory.Delete(root, true);
		}

		private void Write(string name, string text)
		{
			File.WriteAllText(Path.Combine(dir, name), text);
		}

		private void Open(string manifest)
		{
			// The manifest name is relative; dir is passed alongside it.
			form = new FormDocViewer(manifest, dir);
			form.Show();
		}

		private T Get<T>(string name) where T : Control
		{
			// Looks the control up by its Name; the cast throws if that control is of another
			// type.
			return (T)form.Controls[name];
		}

		private string[] Items(string name)
		{
			return Get<ListBox>(name).Items.Cast<string>().ToArray();
		}

		private string Shown()
		{
			// Single fails the test unless exactly one browser control sits among the form's
			// top-level controls.
			return form.Controls.OfType<AxSHDocVw.AxWebBrowser>().Single().Text;
		}

		[Fact]
		public void OpenListsSortedDocumentsAndShowsFirstBehavior()
		{
			Open("land.mod.xml");

			Assert.True(form.isGood());
			// Expects alphabetical order rather than manifest order, with sub.mod.xml listed among
			// the behaviors.
			Assert.Equal(new[] { "beh1.html", "beh2.html", "sub.mod.xml" }, Items("listBoxBehDoc"));
			Assert.Equal(new[] { "des1.html", "des2.html" }, Items("listBoxDesDoc"));
			Assert.Equal("land.mod.xml", Get<TextBox>("textBoxMnfName").Text);
			Assert.Equal("beh1.html", Get<TextBox>("textBoxSelDocName").Text);
			Assert.Equal("beh1 text", Shown());
		}

		[Fact]
		public void OpenWithoutBehaviorShowsFirstDesign()
		{
			Open("sub.mod.xml");

			Assert.Equal("subdes.html", Get<TextBox>("textBoxSelDocName").Text);
			Assert.Equal("subdes text", Shown());
		}

		[Fact]
		public void OpenCopiesReferencesIntoManifestFolders()
		{
			Open("land.mod.xml");

			Assert.Equal("prepended source", File.ReadAllText(Path.Combine(dir, "land.mod", "main.cs")));
			Assert.Equal("des2 text", File.ReadAllText(Path.Combine(dir, "land.mod", "des2.html")));
			Assert.False(File.Exists(Path.Combine(dir, "land.mod", "plain.cs")));		// no prepended
			Assert.False(File.Exists(Path.Combine(dir, "outside.html")));				// outside the folder
			Assert.True(File.Exists(Path.Combine(dir, "sub.mod", "subdes.html")));		// sub-manifest
		}

		[Fact]
		public void SelectingADocumentShowsIt()
		{
			Open("land.mod.xml");
			// Setting SelectedItem in code stands in for a user's click on the list.
			Get<ListBox>("listBoxDesDoc").SelectedItem = "des2.html";

			Assert.Equal("des2.html", Get<TextBox>("textBoxSelDocName").Text);
			Assert.Equal("des2 text", Shown());
		}

		[Fact]
		public void BackAndForwardMoveThroughViewedDocuments()
		{
			Open("land.mod.xml");
			Get<ListBox>("listBoxBehDoc").SelectedItem = "beh2.html";
			Button back = Get<Button>("buttonBack"), forward = Get<Button>("buttonForward");

			// History now holds beh1 then beh2. Going back reaches its first entry, so Back should
			// turn off and Forward on.
			back.PerformClick();
			Assert.Equal("beh1 text", Shown());
			Assert.False(back.Enabled);
			Assert.True(forward.Enabled);

			forward.PerformClick();
			Assert.Equal("beh2 text", Shown());
			Assert.True(back.Enabled);
			Assert.False(forward.Enabled);
		}

		[Fact]
		public void LinkedManifestOpensAndPreviousNextMoveBetweenManifests()
		{
			Open("land.mod.xml");
			// Picking the sub-manifest entry is expected to load that manifest in place of the
			// current one.
			Get<ListBox>("listBoxBehDoc").SelectedItem = "sub.mod.xml";
			Button prev = Get<Button>("buttonPrevManifest"), next = Get<Button>("buttonNextManifest");

			Assert.Equal("sub.mod.xml", Get<TextBox>("textBoxMnfName").Text);
			Assert.Equal(new[] { "subdes.html" }, Items("listBoxDesDoc"));
			Assert.Equal("subdes text", Shown());
			Assert.True(prev.Enabled);

			prev.PerformClick();
			Assert.Equal("land.mod.xml", Get<TextBox>("textBoxMnfName").Text);
			Assert.Equal("beh1 text", Shown());
			Assert.True(next.Enabled);

			next.PerformClick();
			Assert.Equal("sub.mod.xml", Get<TextBox>("textBoxMnfName").Text);
			Assert.False(next.Enabled);
		}

		[Fact]
		public void ClosingDeletesTheCopies()
		{
			Open("land.mod.xml");
			// Closing is expected to remove the copy folders while leaving the original documents.
			form.Close();

			Assert.False(Directory.Exists(Path.Combine(dir, "land.mod")));
			Assert.False(Directory.Exists(Path.Combine(dir, "sub.mod")));
			Assert.True(File.Exists(Path.Combine(dir, "beh1.html")));
		}

		[Fact]
		public void ParserYieldsAttributedDocumentsThenStartsOver()
		{
			// Mixes a ref-less behavior, a source and a design with an extra attribute. Only
			// b.html and d.html should be yielded.
			Write("p.mod.xml", "<module><behavior ref=\"b.html\"/><behavior/><source ref=\"s.cs\"/>"
				+ "<design ref=\"d.html\" kind=\"x\"/></module>");
			ManifestParser parser = new ManifestParser();
			Assert.True(parser.parseFile(Path.Combine(dir, "p.mod.xml")));
			bool isBehavior = false;
			string file = "";

			// A second pass checks that, once nextDocFile has returned false, the next call starts
			// again from the first document.
			for(int pass = 0; pass < 2; pass++) {
				Assert.True(parser.nextDocFile(ref isBehavior, ref file));
				Assert.Equal("b.html", file);
				Assert.True(isBehavior);
				Assert.True(parser.nextDocFile(ref isBehavior, ref file));
				Assert.Equal("d.html", file);
				Assert.False(isBehavior);
				Assert.False(parser.nextDocFile(ref isBehavior, ref file));
			}
		}

		[Fact]
		public void ParserWithoutNameReadsDefaultManifest()
		{
			// An empty name makes the parser look in the current directory for a manifest with
			// this default name.
			Write("DocumentViewer.1.mod.xml", "<module><design ref=\"d.html\"/></module>");
			string oldDir = Directory.GetCurrentDirectory();
			// The current directory is process-wide, so it is restored in finally to keep other
			// tests unaffected.
			Directory.SetCurrentDirectory(dir);
			try {
				ManifestParser parser = new ManifestParser("");
				bool isBehavior = true;
				string file = "";

				Assert.Equal("DocumentViewer.1.mod.xml", parser.Filename);
				Assert.True(parser.nextDocFile(ref isBehavior, ref file));
				Assert.Equal("d.html", file);
			}
			finally {
				Directory.SetCurrentDirectory(oldDir);
			}
		}
	}
}
