/*
 * With no arguments, the program copies its own executable to c-patcher.exe in the same folder,
 * starts that copy with "--no-fork" through an elevation request, and exits. When the copy gets
 * arguments, it skips this step and shows the CPatcher window instead of forking again. If copying
 * or starting throws, the error is shown and the window opens in this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace client_patcher
{
    static class Program
    {
        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if(args.Length == 0)
            {
                var launcherDir = new Uri(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                var pathToCopy = new UriBuilder(launcherDir);
                // The launcher folder is kept as a file Uri so LocalPath turns the appended path
                // back into a local file name.
                pathToCopy.Path += "/c-patcher.exe";
                
                try
                {
                    if(File.Exists(pathToCopy.Uri.LocalPath))
                    {
                        File.Delete(pathToCopy.Uri.LocalPath);
                    }

                    File.Copy(Assembly.GetEntryAssembly().Location, pathToCopy.Uri.LocalPath, true);
                    RunElevated(pathToCopy.Uri.LocalPath, "--no-fork", launcherDir.LocalPath);
                    // This runs even when RunElevated caught its own failure, such as a declined
                    // prompt, so the process still exits without a window.
                    Environment.Exit(0);
                }
                catch(Exception e)
                {
                    MessageBox.Show(
                          "Can not launch self-copy with elevated rights."
                        + " Please, contact support for help.\n"
                        + "Ex:" + e.Message,
                        "Fatal error");
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CPatcher());
        }
        /// <summary>
        /// Win32Exception is reported here and not rethrown, so the caller cannot tell that the
        /// start failed.
        /// </summary>
        private static void RunElevated(string fileName, string opts, string workingDir)
        {
            var processInfo = new ProcessStartInfo();
            processInfo.FileName = fileName;
            processInfo.WorkingDirectory = workingDir;
            processInfo.Arguments = opts;
            // The "runas" verb only takes effect through shell execution, which asks Windows for
            // elevation.
            processInfo.UseShellExecute = true;
            processInfo.Verb = "runas";
 
            try
            {
                Process.Start(processInfo);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                MessageBox.Show(
                      "Can not launch self-copy with elevated rights."
                    + " Please, contact support for help.\n"
                    + "Ex:" + exception.Message,
                    "Fatal error");
            }
        }
    }
}
