namespace SFB
{
	/// <summary>
	/// A named group of file extensions for the file panels, given without dots.
	/// </summary>
	public struct ExtensionFilter
	{
		public string Name;
		public string[] Extensions;

		public ExtensionFilter(string filterName, params string[] filterExtensions)
		{
			Name = filterName;
			Extensions = filterExtensions;
		}
	} // STRUCT
} // NS
