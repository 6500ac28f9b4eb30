/*
 * Makes the executable's folder the current directory, which the services use to find the jobs
 * folder, then starts the service host.
 */
namespace DalvaLin.MigrationService
{
	using System.IO;
	using System.Reflection;
	using System.ServiceModel;

	internal static class Program
	{
		private static void Main()
		{
			string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			if (!string.IsNullOrEmpty(path))
				Directory.SetCurrentDirectory(path);

			MainService.Start();
		}
	}
}
