// Example: makes the patch data that the launcher downloads from a build folder.
//   mono make_patch.exe BUILD_FOLDER PATCH_FOLDER
using System;
using System.IO;
using ellania.mellaro;

namespace make_patch {
	static class Program {
		static int Main(string[] args) {
			if(args.Length != 2) {
				Console.Error.WriteLine("Usage: make_patch.exe BUILD_FOLDER PATCH_FOLDER");
				return 2;
			}
			// MellaRo joins file names to both folders, so each ends with a separator.
			string build = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string patch = Path.GetFullPath(args[1]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(patch);
			new MellaRo().CreateFilesTreeHash(build, patch);
			Console.WriteLine("Patch data of "+build+" written to "+patch);
			return 0;
		}
	}
}
