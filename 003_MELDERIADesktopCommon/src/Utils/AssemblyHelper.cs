using System.IO;
using System.Reflection;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class AssemblyHelper
	{
		public static string GetCurrentVersion(Assembly assembly)
		{
			return assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// AssemblyResolve handler: loads the named assembly from the folder, or returns null when
		/// the folder has no such file.
		/// </summary>
		public static Assembly ResolveAssemblyFromFile(string assemblyName, string folder)
		{
			var filePath = Path.Combine(folder, new AssemblyName(assemblyName).Name + ".dll");
			return File.Exists(filePath) ? Assembly.LoadFrom(filePath) : null;
		}
	}
}
