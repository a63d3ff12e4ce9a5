/*
 * Entry point that creates a FormDocViewer and calls its test method on an STA thread.
 */
using System;
using System.Windows.Forms;

using DocumentViewer;

public class Test_FormDocViewer
{
	[STAThread]
	public static void Main(string[] args)
	{
		FormDocViewer frm = new FormDocViewer();
		frm.test();
	}
}
