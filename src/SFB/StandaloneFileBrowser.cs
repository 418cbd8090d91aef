namespace SFB
{
	/// <summary>
	/// Native file panels; every call is handed to the platform's browser.
	/// </summary>
	public static class StandaloneFileBrowser
	{
		/// <summary>
		/// The browser that shows the panels: Windows Forms dialogs unless another is given.
		/// </summary>
		public static IStandaloneFileBrowser PlatformWrapper { get; set; } = new StandaloneFileBrowserWindows();

		/// <summary>
		/// The chosen paths; empty when the panel is cancelled.
		/// </summary>
		public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
		{
			return PlatformWrapper.OpenFilePanel(title, directory, extensions, multiselect);
		}

		/// <summary>
		/// The chosen path; empty when the panel is cancelled.
		/// </summary>
		public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
		{
			return PlatformWrapper.SaveFilePanel(title, directory, defaultName, extensions);
		}
	} // CLASS
} // NS
