using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace strRef
{
	//inernal class just to strore the stuff that is in the reference list.
	internal class storRef
	{
		//the first two are the ones that come in
		private string p_manifestName = null;	//the manifest name
		private string p_maniPath     = null;   //the manifest path

		private bool p_quiet = false;	//If this false you get lots of messages in the Console.

		//maintain the created dirs list so that the created directories can be deleted again
		private ArrayList dirList = new ArrayList();

		//the constructor gets the manifest name and the path for the manifest file
		public storRef(string manifestName, string maniPath, bool quiet)
		{
			// On either failure the fields stay null and quiet stays false.
			if( !Directory.Exists(maniPath) )
				printErr("Path doesn't exist " + maniPath);
			else
			if( !File.Exists(Path.Combine(maniPath, manifestName)) )
				printErr("Manifest doesn't exist " + Path.Combine(maniPath, manifestName));
			else
			{
				p_manifestName = manifestName;
				p_maniPath     = maniPath;
				p_quiet        = quiet;
			}
		}//storRef

		//The store function. THis stores the references (the entire list) but it goes also to the lower manifests
		public string store()
		{
			string oldDir = null;

			try
			{
				oldDir = Directory.GetCurrentDirectory();
				// Manifest names, refs and created directories are all relative, so they resolve
				// against p_maniPath from here on. The working directory is process-wide and is
				// put back below.
				Directory.SetCurrentDirectory( p_maniPath );
			}
			catch (Exception e)
			{
				string error = "Exception occured in changing the directory to " + p_maniPath + "\n" + e.Message;
				printErr( error ); return error;
			}

			storeAct(p_manifestName);	//the private function starts the into the method

			try
			{
				Directory.SetCurrentDirectory( oldDir );
			}
			catch (Exception e)
			{
				string error = "Exception occured in changing the directory to " + oldDir + "\n" + e.Message;
				printErr( error ); return error;
			}
			return "successful";
		}

		//the store actual, here all the action is performed
		private string storeAct(string manifestName)
		{
			XmlDocument main      = new XmlDocument();	//create a XML document to add the manifests
			// Stops the loader from resolving external DTDs or entities.
			main.XmlResolver      = null;
			string dirName 		  = null;				//this is the name of the directory where all the refs are stored

			//let's load the manifest into the XML document
			try
			{
				main.LoadXml(File.ReadAllText(manifestName));
			}
			catch (Exception e)
			{
				string error = "Exception occured in loading the manifest " + manifestName + "\n" + e.Message;
				printErr( error ); return error;
			}
			//let's now remove the extension from the manifest name. This becomes the directory name.

			dirName = changeName(manifestName);
			if( dirName == null )
			{ printErr("File name rename failure manifestname: " + manifestName); return "Unsuccessful"; }

			//now create the directory
			createDirectory( dirName );

			//now parse the manifest and store the references into the directory
			parseReference( main, dirName );

			return "Successful";
		}
		//changes the name of the file. drops the ".xxx" at the end
		private string changeName( string manName )
		{
			try
			{
				// Drops only the last extension, so "land.mod.xml" becomes "land.mod". A name
				// without '.' makes LastIndexOf return -1, Substring throws, and null comes back.
				string shortName = manName.Substring(0, manName.LastIndexOf(".") );
				return shortName;
			}
			catch(Exception e)
			{
				printErr("Exception occured in changing the name " + manName + "\n" + e.Message);
				return null;
			}
		}

		//creates a directory
		private string createDirectory( string dirName )
		{
			try
			{
				Directory.CreateDirectory( dirName );
				// Each name is recorded once, so deleteAct removes each directory only once.
				if( !dirList.Contains( dirName ) ) // won't let the dirs to be created twice.
					dirList.Add( dirName );
				printMsg("Create Directory " + dirName);
			}
			catch(Exception e)
			{
				string error = "Exception occured in creating directory " + dirName + "\n" + e.Message;
				printErr(error); return error;
			}
			return "Successful";
		}

		//parses through the XML document. all the actual copying of the file
		private string parseReference( XmlDocument xmd, string shortManName )
		{
			XmlNodeList nodeList;
			bool prepend      =  false;
			string fileName   =  null;

			//first we parse the refereneces in the module/sources and module/resource
			//this is a temporary array
			string[] _prependedLinks = 
				     { 
						 "module/source",
						 "module/resource"
					 };
			foreach( string _link in _prependedLinks )
			{
				nodeList = xmd.SelectNodes( _link );
				foreach( XmlNode _n in nodeList )
				{
					try
					{
						// Source and resource nodes need the prepended attribute; without it they
						// are reported and not copied.
						if( _n.Attributes["prepended"] == null )
						{
							printErr("\nThe node doesn't have the attribute [prepended]");
							printErr("in Manifest:" + shortManName + "\nreference:" + _n.Attributes["ref"].InnerText);
							continue;
						}
						// Only "true" or "false" parse. Any other text throws and stops the whole
						// parse.
						prepend = Convert.ToBoolean( _n.Attributes["prepended"].InnerText.ToLower());
						fileName = _n.Attributes["ref"].InnerText;
						// A ref such as "../x" resolves outside the module directory and is
						// skipped.
						if( !isInside( shortManName, shortManName + '/' + fileName ) )
						{
							printErr("\nThe reference points outside the directory " + shortManName);
							printErr("in Manifest:" + shortManName + "\nreference:" + fileName);
							continue;
						}
						if( prepend )
						{
							// A prepended file is read from beside the manifest under
							// "<dir>__<ref>", so "land.mod__a.cs" goes to "land.mod/a.cs". An
							// existing target is overwritten, so reruns replace earlier copies.
							File.Copy( shortManName + "__" + fileName, shortManName + '/' + fileName, true ); // overwrite default is true
							printMsg(" " + shortManName + "__" + fileName + "\t=>" + fileName + "\t in " + shortManName);
						}
						else
						{
							File.Copy( fileName, shortManName + '/' + fileName, true );
							printMsg(" " + fileName + "\t=>" + fileName + "\t in " + shortManName);
						}
					}
					catch(Exception er)
					{
						printErr("An exception occured in parse the manifest:" + shortManName);
						printErr(er.Message);
						// One failure here skips all remaining sources, normal references and
						// sub-manifests.
						return "unsuccessful";					
					}
				}
			}

			//here we parse the normal references that we have in the module[RS/TD/MH/DD/BE/OT/BU]
			string[] _normalLinks = { "module/maintHist",
								 "module/testDriver",
								 "module/behavior",
								 "module/build",
								 "module/design"
							   };
			foreach( string _link in _normalLinks )
			{
				try
				{
					nodeList = xmd.SelectNodes( _link );
					foreach( XmlNode _n in nodeList )
					{
						fileName = _n.Attributes["ref"].InnerText;
						if( !isInside( shortManName, shortManName + '/' + fileName ) )
						{
							printErr("\nThe reference points outside the directory " + shortManName);
							printErr("in Manifest:" + shortManName + "\nreference:" + fileName);
							continue;
						}
						File.Copy( fileName, shortManName + '/' + fileName, true );
						printMsg(" " + fileName + "\t=>" + fileName + "\t in " + shortManName);
					}
				}
				catch(Exception er)
				{
					printErr("An exception occured in parsing the normal references in the manifest:" + shortManName);
					printErr(er.Message);
					return "unsuccessful";					
				}
			}

			//here comes the recursive call
			nodeList = xmd.SelectNodes( "module/manifest" );
			foreach( XmlNode _n in nodeList )
			{
				string _mRef = _n.Attributes["ref"].InnerText;
				// Sub-manifest refs are checked against the manifest path, not the module
				// directory.
				if( !isInside( Directory.GetCurrentDirectory(), _mRef ) )
				{
					printErr("\nThe manifest reference points outside the manifest path: " + _mRef);
					continue;
				}
				// Each sub-manifest gets its own directory, relative to the same working
				// directory.
				storeAct( _mRef );
			}
			
			return "Successful";
		}

		//checks that a path stays inside the given base directory
		private static bool isInside( string baseDir, string path )
		{
			try
			{
				// The trailing separator keeps a sibling like "d:\fs2\land.modX\f" from matching
				// the base "d:\fs2\land.mod". Paths are compared without regard to case.
				string fullBase = Path.GetFullPath( baseDir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath( path );
				return fullPath.StartsWith( fullBase, StringComparison.OrdinalIgnoreCase );
			}
			catch( Exception )
			{
				// Any path that cannot be resolved counts as outside.
				return false;
			}
		}

		//deletes the directory
		public string deleteDir()
		{
			string oldDir = null;

			try
			{
				oldDir = Directory.GetCurrentDirectory();
				Directory.SetCurrentDirectory( p_maniPath );
			}
			catch (Exception e)
			{
				string error = "Exception occured in changing the directory to " + p_maniPath + "\n" + e.Message;
				printErr( error ); return error;
			}

			deleteAct();

			try
			{
				Directory.SetCurrentDirectory( oldDir );
			}
			catch (Exception e)
			{
				string error = "Exception occured in changing the directory to " + oldDir + "\n" + e.Message;
				printErr( error ); return error;
			}
			return "successful";
		}
		//the delete actual - remove all the directories that are there
		private string deleteAct()
		{
			string dName      = null;

			foreach(string _dN in dirList)
			{
				try
				{
					// Names are relative; deleteDir has already switched to p_maniPath. The
					// recursive delete also removes the copied files.
					dName = Path.Combine(Directory.GetCurrentDirectory(), _dN);
					Directory.Delete( dName, true );
					printMsg("Delete " + dName + " successfully!");
				}
				catch(Exception e)
				{
					string error = "Exception occured in deleting the directory " + dName + "\n" + e.Message;
					// A failed delete is reported, and the remaining directories are still tried.
					printErr(error);
				}
			}
			return "successful";
		}

		//prints the msg that it wants to print
		private void printMsg( string msg )
		{ if( !p_quiet ) Console.WriteLine( msg ); }

		//prints an error msg
		private void printErr( string err )
		{ Console.WriteLine( err ); }

		//for test purposes, test interface
		[STAThread]
		static void Main(string[] args)
		{
			storRef st = new storRef("land.mod.xml", @"d:\fs2", false);
			st.store();

			Console.WriteLine("Press a key to start deleting directory.");
			// Waits for input so the copied directories can be looked at before they are deleted.
			Console.Read();
			st.deleteDir();
		}
	}

}
