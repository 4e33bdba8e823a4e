/*
 * Opens a path through the operating-system shell without waiting; empty paths and Win32Exception
 * launch failures are ignored, and any Process handle is disposed at once.
 */
namespace PelneVan.Core
{
	public static class Shell
	{
		public static void Execute(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			System.Diagnostics.Process process = null;
			try
			{
				try
				{
					process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
			}
			finally
			{
				if (process != null)
				{
					process.Dispose();
				}
			}
		}
	}
}
