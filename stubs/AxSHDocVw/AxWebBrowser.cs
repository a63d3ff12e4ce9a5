// Stand-in for AxSHDocVw.dll, the interop wrapper of Internet Explorer's WebBrowser ActiveX
// control, which cannot run here. It holds only what FormDocViewer calls: Navigate opens the
// file it is given and shows its text, sets LocationURL to the file's file:/// URL and raises
// CommandStateChange, as the browser does when a page is loaded.
using System;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
	}

	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);

	/// <summary>
	/// Shows the text of the file it navigates to.
	/// </summary>
	public class AxWebBrowser : TextBox, System.ComponentModel.ISupportInitialize
	{
		private string locationURL		= "";				// url of the shown file

		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;

		public AxWebBrowser()
		{
			Multiline	= true;
			ReadOnly	= true;
			ScrollBars	= ScrollBars.Both;
		}

		public AxHost.State OcxState	{ get; set; }
		public string LocationURL		{ get { return locationURL; } }

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			try {
				Text = File.ReadAllText(URL);
			}
			catch (Exception e) {
				Text = e.Message;
			}
			locationURL = new Uri(Path.GetFullPath(URL)).AbsoluteUri;
			// Raises the event before returning; the real control loads pages asynchronously.
			if(CommandStateChange != null)
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent());
		}

		public void BeginInit() { }
		public void EndInit() { }
	}
}
