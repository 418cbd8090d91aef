using System;

namespace SFB {
    /// <summary>Interface for all file browser implementations</summary>
    public interface IStandaloneFileBrowser {
        /// <summary>Native file open panel for selecting file/files.</summary>
        string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect);

        /// <summary>Native file open folder panel for selecting a folder.</summary>
        string[] OpenFolderPanel(string title, string directory, bool multiselect);
        
        /// <summary>Native save file panel.</summary>
        string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions);

        /// <summary>Native open file panel that calls back asynchronously on completion.</summary>
        void OpenFilePanelAsync(
            string title,
            string directory,
            ExtensionFilter[] extensions,
            bool multiselect,
            Action<string[]> cb);

        /// <summary>Native open folder panel that calls back asynchronously on completion.</summary>
        void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb);

        /// <summary>Native save file panel that calls back asynchronously on completion.</summary>
        void SaveFilePanelAsync(
            string title,
            string directory,
            string defaultName,
            ExtensionFilter[] extensions,
            Action<string> cb);
    }
}
