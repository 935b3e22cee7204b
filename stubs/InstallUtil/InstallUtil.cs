// Stand-in for the .NET Framework's InstallUtil.exe (Mono's installutil passes no parameters to
// installers): InstallUtil [/Name=Value ...] assembly runs every [RunInstaller(true)] installer in
// the assembly with the given parameters in its Context, commits on success and rolls back on failure.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallUtil
{
	public class Program
	{
		public static int Main(string[] astrArgs)
		{
			InstallContext Context = new InstallContext();
			string strAssembly = null;
			foreach (string strArg in astrArgs)
			{
				// A /u or /uninstall switch only becomes a parameter here, so this stub always
				// installs and writes no .InstallState file, unlike InstallUtil.exe, which
				// uninstalls on that switch.
				if (strArg.StartsWith("/") || strArg.StartsWith("-"))
				{
					int nEquals = strArg.IndexOf('=');
					if (nEquals < 0)
						Context.Parameters[strArg.Substring(1)] = string.Empty;
					else
						Context.Parameters[strArg.Substring(1, nEquals - 1)] = strArg.Substring(nEquals + 1);
				}
				else
					strAssembly = strArg;
			}
			if (strAssembly == null)
			{
				Console.Error.WriteLine("Usage: InstallUtil [/Name=Value ...] assembly");
				return 1;
			}

			ArrayList alInstallers = new ArrayList();
			Hashtable htStates = new Hashtable();
			try
			{
				foreach (Type t in Assembly.LoadFrom(strAssembly).GetTypes())
				{
					object[] aoRun = t.GetCustomAttributes(typeof(RunInstallerAttribute), false);
					if (!t.IsSubclassOf(typeof(Installer)) || aoRun.Length == 0 || !((RunInstallerAttribute)aoRun[0]).RunInstaller)
						continue;
					Installer inst = (Installer)Activator.CreateInstance(t);
					inst.Context = Context;
					alInstallers.Add(inst);
					htStates[inst] = new Hashtable();
					Console.WriteLine("Installing {0}", t.FullName);
					inst.Install((IDictionary)htStates[inst]);
				}
				foreach (Installer inst in alInstallers)
					inst.Commit((IDictionary)htStates[inst]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Install failed: {0}", e.Message);
				foreach (Installer inst in alInstallers)
					inst.Rollback((IDictionary)htStates[inst]);
				return 1;
			}
			Console.WriteLine("Installed {0} installer(s) from {1}", alInstallers.Count, strAssembly);
			return 0;
		}
	}
}
