/*
 * Shows the Windows Forms open-file, open-folder and save-file dialogs and returns the chosen
 * paths; each dialog gets the process's main window as its owner. The Async methods run the same
 * blocking dialog on the calling thread and pass the result to the callback before returning. One
 * helper turns the extension filters into the filter string for both the open and the save dialog.
 * Cancelling gives an empty array or an empty string, never null.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace SFB
{
	/// <summary>
	/// File panels as Windows Forms dialogs, owned by the program's main window.
	/// </summary>
	public class StandaloneFileBrowserWindows : IStandaloneFileBrowser
	{
		public string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Title = title;
				dialog.InitialDirectory = directory;
				dialog.Filter = GetFilterFromFileExtensionList(extensions);
				dialog.Multiselect = multiselect;
				// FileNames holds every chosen path, and has a single entry when multiselect is
				// off; Cancel or closing the dialog gives an empty array instead.
				return dialog.ShowDialog(Owner()) == DialogResult.OK ? dialog.FileNames : new string[0];
			}
		}

		public string[] OpenFolderPanel(string title, string directory, bool multiselect)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.Description = title;
				dialog.SelectedPath = directory;
				return dialog.ShowDialog(Owner()) == DialogResult.OK ? new[] { dialog.SelectedPath } : new string[0];
			}
		}

		public string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
		{
			using (var dialog = new SaveFileDialog())
			{
				dialog.Title = title;
				dialog.InitialDirectory = directory;
				dialog.FileName = defaultName;
				dialog.Filter = GetFilterFromFileExtensionList(extensions);
				// The save dialog gets a default extension only when the first filter has at least
				// one entry. For filters {Text: txt, md} the default is "txt", and with
				// AddExtension a typed name "notes" comes back as notes.txt.
				if (extensions != null && extensions.Length > 0 && extensions[0].Extensions.Length > 0)
				{
					dialog.DefaultExt = extensions[0].Extensions[0];
					dialog.AddExtension = true;
				}
				return dialog.ShowDialog(Owner()) == DialogResult.OK ? dialog.FileName : "";
			}
		}

		public void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
		{
			cb.Invoke(OpenFilePanel(title, directory, extensions, multiselect));
		}

		public void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb)
		{
			cb.Invoke(OpenFolderPanel(title, directory, multiselect));
		}

		public void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, Action<string> cb)
		{
			cb.Invoke(SaveFilePanel(title, directory, defaultName, extensions));
		}

		private static WindowWrapper Owner()
		{
			// A new wrapper around the current process's main window handle is made for each
			// dialog and passed to ShowDialog as its owner.
			return new WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
		}

		/// <summary>
		/// "Name (*.a, *.b)|*.a;*.b" for each filter, as the dialogs read it.
		/// </summary>
		private static string GetFilterFromFileExtensionList(ExtensionFilter[] extensions)
		{
			if (extensions == null || extensions.Length == 0)
			{
				// With no filters the dialog gets an empty filter string, so it shows no file-type
				// list.
				return "";
			}
			return string.Join("|", extensions.Select(f =>
			{
				// Each extension becomes a pattern, and "*" becomes "*.*". A filter named Images
				// with png and jpg gives "Images (*.png, *.jpg)|*.png;*.jpg", and each further
				// filter follows after another "|".
				string[] patterns = f.Extensions.Select(e => e == "*" ? "*.*" : "*." + e).ToArray();
				return f.Name + " (" + string.Join(", ", patterns) + ")|" + string.Join(";", patterns);
			}));
		}
	} // CLASS
} // NS
