/*
 * Loads an XML manifest and walks the direct children of its root element, returning the first
 * attribute value of each "behavior" or "design" child one call at a time. parseFile loads the
 * document and reports load failures by message box and console. nextDocFile then steps through
 * the children with childIndex, which is kept between calls. test runs that loop on a fixed file
 * and prints each entry.
 */
using System;
using System.Xml;
using Foundry;

namespace DocumentViewer
{
	/// <summary>
	/// Summary description for ManifestParser.
	/// </summary>
	public class ManifestParser : ITest
	{
		private const string DEFAULT_MNF_NAME	= "DocumentViewer.1.mod.xml";
		private const string MESSAGE_CAPTION	= "Error Document Viewer";

		//Data members
		public XmlDocument Doc			{ get { return doc; } }
		public string Filename			{ get { return filename; } }

		protected bool good				= false;	// good parse?
		protected string filename;					// associated filename
		protected XmlDocument doc		= new XmlDocument();
		protected XmlNode rootNode		= null;
		/// <summary>
		/// Position of the next root child nextDocFile will examine; it is reset to zero whenever a
		/// pass ends.
		/// </summary>
		protected int childIndex		= 0;		// current child index
		

		// Constructors
		public ManifestParser() { } 
	

		public bool parseFile(string filename)
		{
			bool DefaultFlag = false;

			// A null or empty name falls back to the default manifest, and DefaultFlag picks which
			// error text is shown.
			if(filename == null || filename.Length == 0) {
				DefaultFlag = true;
				filename = DEFAULT_MNF_NAME;
			}

			this.filename = filename;
			try {
				doc.Load(filename);
				rootNode = doc.DocumentElement;
			}

			catch (Exception e) {
				if(!DefaultFlag) {
					System.Windows.Forms.MessageBox.Show("The file name provided in the command line: \""
						+ filename + "\"" 
						+ "\nis not found." 
						+ "\n\nThe system error message was:\n" + e.Message, MESSAGE_CAPTION);
					System.Console.WriteLine("The file name: " + filename + " is not found.\n\n");
					good = false;
				}
				else {
					System.Windows.Forms.MessageBox.Show("The default database file: \"FormDocViewer.1.mod.xml\""
						+ "\nis corrupted or not found." 
						+ "\n\nThe system error message was:\n" + e.Message, MESSAGE_CAPTION);
					System.Console.WriteLine("The default database file: \"DocumentViewer.mod.1.xml\""
						+ "is corrupted or not found.\n\n");
					good = false;
				}
				return good;
			}
			good = true;
			return good;
		}

		/// <summary>
		/// The result of parseFile is discarded, so a failed load shows up only as nextDocFile
		/// returning false while rootNode is null.
		/// </summary>
		public ManifestParser(string filename)
		{
			parseFile(filename);
		}

		public bool nextDocFile(ref bool isBehavior, ref string filename)
		{
			// checking for error conditions
			if(rootNode == null)				// no file parsed
				return false;
			// Ending a pass resets the index, so the next call starts again from the first child.
			if(childIndex == rootNode.ChildNodes.Count) {	// at end of nodes
				childIndex = 0;
				return false;
			}

			while(childIndex < rootNode.ChildNodes.Count)
			{
				XmlNode child = rootNode.ChildNodes[childIndex];
		
				// checking for "behavior" node
				if(child.Name == "behavior") {
					// Elements with no attributes are skipped, and only the first attribute is
					// read, whatever its name. For example, <design src="a.xml"/> yields
					// isBehavior false and filename "a.xml".
					if(child.Attributes.Count == 0) {
						childIndex++;
						continue;
					}
					isBehavior = true;
					filename = child.Attributes[0].Value;
					childIndex++;
					return true;
				}

				// checking for "design" node
				else if(child.Name == "design") {
					if(child.Attributes.Count == 0) {
						childIndex++;
						continue;
					}
					isBehavior = false;
					filename = child.Attributes[0].Value;
					childIndex++;
					return true;
				}
				// Any other node, such as comments, text or differently named elements, is passed
				// over.
				childIndex++;
			}
			childIndex = 0;
			return false;
		}


        public bool	test()
		{
			System.Console.WriteLine("---------------------------------------------");
			System.Console.WriteLine("Testing ManifestParser Class");
			System.Console.WriteLine("---------------------------------------------\n\n");
            ManifestParser parser = new ManifestParser("ManifestParser.1.mod.xml");
			System.Console.WriteLine("Testing Manifest Name : " + parser.Filename);
			bool isBehavior = true;
			string docFile = "";
			
			// The loop stops at the first false, which also leaves the parser ready for a fresh
			// pass.
			while(parser.nextDocFile(ref isBehavior, ref docFile))
				if(isBehavior) {
					System.Console.WriteLine("-----------------------------------------");
					System.Console.Write(docFile);
					System.Console.WriteLine("---> behavior document");
				}
				else {
					System.Console.WriteLine("-----------------------------------------");
					System.Console.Write(docFile);
					System.Console.WriteLine("---> design document");
				}
			System.Console.WriteLine("\n\nTesting ManifestParser is completed....");
			// Waits for console input before reporting success.
			System.Console.Read();

			return true;
		}


	} // end of class ManifestParser
} // end of namespace DocumentViewer
