	/*
	 * Entry point that creates a ManifestParser and calls its test method once.
	 */
	using DocumentViewer;

	public class Test_MnfParser
	{
		public static void Main()
		{
			ManifestParser mParse = new ManifestParser();
			mParse.test();
		}
	}
