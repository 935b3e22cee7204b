namespace MRUManager
{
	/// <summary>
	/// Interface to indicate that the implementing class can open an MRU file
	/// </summary>
	public interface IMRUClient
	{
		/// <summary>
		/// Called by the MRU Manager to open a filename selected from the menu
		/// </summary>
		/// <param name="fileName">The filename to open.</param>
		void OpenMRUFile(string fileName);
	}
}
