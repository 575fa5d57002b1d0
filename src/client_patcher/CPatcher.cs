/*
 * Checks a game install against an update server, brings it up to date, and launches the game. The
 * constructor asks for a key through Form2 if key.dat is missing and requires version.txt, then
 * check4Update reads both files, builds a per-key server path from the key's SHA-1 digest, picks
 * the faster of two servers, and compares versions to set the button to START or UPDATE. Clicking
 * START runs the game and exits; clicking UPDATE runs two background workers side by side:
 * bgPatcher downloads files listed in the server's tree hash data, while bgIndicator cycles status
 * messages until bgPatcher cancels it. The workers depend on patcher, localVersionInfo and
 * remoteVersionInfo, which check4Update fills in first, and the saferun flag file records whether
 * the last patch finished.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;

using ellania.mellaro;

namespace client_patcher
{
    public partial class CPatcher : Form
    {
        /// <summary>
        /// Created in check4Update before any server request and used afterwards by
        /// bgPatcher_DoWork, so patching relies on check4Update having run.
        /// </summary>
        private MellaRo patcher = null;
        /// <summary>
        /// Appended after the per-key directory, so every server path ends in this platform folder.
        /// </summary>
        private const string platformTag = "windows/";
        /// <summary>
        /// Chooses what patchButton_Click does: true launches the game, false starts patching. It
        /// becomes true when versions match, on the saferun fallback, or after a completed patch.
        /// </summary>
        private bool canLaunch = false;
        /// <summary>
        /// Defaults for version.txt. Only these four keys are taken from the file, and unknown keys
        /// are ignored. "_url" is never read from the file in practice; check4Update stores the
        /// configured base url there before "url" gets the key path appended.
        /// </summary>
        private Hashtable localVersionInfo = new Hashtable() {
            {"version", "none"},
            {"url", "https://edge.game.example/updates/"},
            {"game", "The Universim.exe"},
            {"_url", ""}
        };
        /// <summary>
        /// Holds the trimmed first line of key.dat, then is overwritten with the lowercase,
        /// dash-separated hex SHA-1 digest of that line.
        /// </summary>
        private string keyData = "";
        /// <summary>
        /// Filled by patcher.GetVersionData from the chosen server; its "version" entry is compared
        /// with the local one and names the folder that patching downloads from.
        /// </summary>
        private Hashtable remoteVersionInfo;
        /// <summary>
        /// Set once in the constructor to key.dat in the executable's directory.
        /// </summary>
        public static UriBuilder keyFile;

        /// <summary>
        /// Directory of the entry assembly; every local file path in this class is built by
        /// appending to its path.
        /// </summary>
        private Uri dirName;

        public CPatcher()
        {
            InitializeComponent();

            dirName = new Uri(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            keyFile = new UriBuilder(dirName);
            keyFile.Path += "/key.dat";

            // The dialog is modal, so the constructor waits for it to close. If key.dat still does
            // not exist afterwards, reading it in check4Update throws, and the outer catch there
            // shows the error and exits with code 1.
            if (!File.Exists(keyFile.Uri.LocalPath))
            {
                Form2 f = new Form2();
                f.ShowDialog();
            }


            UriBuilder fullPath = new UriBuilder(dirName);
            fullPath.Path += "/version.txt";
            if (!File.Exists(fullPath.Uri.LocalPath))
            {
                MessageBox.Show("Can not find version.txt, exiting!", "Fatal error");
                // Exit code 42 marks a missing or unusable version.txt here and in check4Update.
                Environment.Exit(42);
            }


            // Runs on the UI thread before the form is shown, so the labels and button already
            // show the result when the window appears.
            check4Update();
        }

        /// <summary>
        /// Reads the key and local version, resolves the server url, fetches remote version data
        /// and sets the button state. Every failure ends in the outer catch, which exits the
        /// process, except a non-404 network error when the saferun flag exists.
        /// </summary>
        private void check4Update()
        {
            string tmp;
            UriBuilder fullPath = new UriBuilder(dirName);
            fullPath.Path += "/version.txt";
            if (!File.Exists(fullPath.Uri.LocalPath))
            {
                MessageBox.Show("Can not find version.txt, exiting!", "Fatal error");
                Environment.Exit(42);
            }

            UriBuilder keyPath = new UriBuilder(dirName);
            keyPath.Path += "/key.dat";

            try
            {
                // Only the first line of key.dat is used. An empty file makes ReadLine return
                // null, so Trim throws and the outer catch exits.
                StreamReader f = new StreamReader(keyPath.Uri.LocalPath);
                tmp = f.ReadLine();
                keyData = tmp.Trim();
                f.Close();

                f = new StreamReader(fullPath.Uri.LocalPath);
                String line;

                // Parsing rules: empty lines and lines whose first character is '#' are skipped,
                // lines without '=' are ignored, and key and value are trimmed.
                while ((line = f.ReadLine()) != null)
                {
                    if (line.Length < 1)
                        continue;

                    if ('#' == line[0])
                        continue;

                    int pos = line.IndexOf('=');

                    if (pos > -1)
                    {
                        // Split cuts at the first '=' only, so a value may contain '='. For
                        // example, "url = a=b" yields "a=b".
                        String[] pairs = line.Split(new char[] { '=' }, 2);
                        if ((pairs[0] != null) && (pairs[1] != null))
                        {
                            String key = pairs[0].Trim();
                            String value = pairs[1].Trim();
                            // Only keys already in the table are taken; when a key repeats, the
                            // last line wins.
                            if (this.localVersionInfo.ContainsKey(key))
                                this.localVersionInfo[key] = value;
                        }
                    }
                }
                f.Close();

                // A url left empty in version.txt stops the launcher, because every server path is
                // built on it.
                if ("" == ((String)this.localVersionInfo["url"]))
                {
                    MessageBox.Show("Can not determine server url, exiting!", "Fatal error");
                    Environment.Exit(42);
                }

                // The 20-byte digest prints as 59 characters, "xx-xx-...", so byte i starts at
                // offset i*3. The directory is byte 0, a slash, byte 1, a slash, then bytes 2 to
                // 19 joined. For a digest starting "ab-cd-ef-01" this gives "ab/cd/ef01..." with
                // 42 characters in all.
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                Byte[] buff = Encoding.ASCII.GetBytes(keyData);
                keyData = BitConverter.ToString(sha1.ComputeHash(buff)).ToLower();
                String shaDir = keyData.Substring(0, 2) + "/" + keyData.Substring(3, 2) + "/";
                for (int i = 2; i < 20; i++)
                {
                    shaDir += keyData.Substring(i*3, 2); 
                }

                // The base is kept in "_url" so the rewritten version.txt stores it without the
                // key path. The base needs a trailing slash, since shaDir is appended directly.
                this.localVersionInfo["_url"] = (String)this.localVersionInfo["url"];
                this.localVersionInfo["url"] = ((String)this.localVersionInfo["url"]) + shaDir + "/" + platformTag;

                this.patcher = new MellaRo(1 << 16);
                // Set to true right here, so the log block below always runs.
                patcher.verboseOutput = true;

                // Starting debug

                if (patcher.verboseOutput)
                {
                    UriBuilder logPath = new UriBuilder(dirName);
                    DateTime dt = DateTime.Now;
                    logPath.Path += "/launcher-debug.log";
                    // The log is overwritten on each start. Console output and error both go to
                    // it, so later Console writes in this class land in the file, and the Flush
                    // calls before each exit push buffered text out.
                    StreamWriter logFile = new StreamWriter(logPath.Uri.LocalPath, false);
                    Console.SetError(logFile);
                    Console.SetOut(logFile);
                    Console.WriteLine("\nPatcher log started: " + dt.ToString("yyyyMMddHHmm") + "\n");
                    Console.WriteLine("\nOS version: " + Environment.OSVersion + "\n");
                }

                String url = (String)localVersionInfo["url"];

                try
                {
                    Console.WriteLine("Determining fastest update server");

                    DateTime start = DateTime.UtcNow;
                    
                    remoteVersionInfo = patcher.GetVersionData(url + "version.txt");
                    
                    DateTime end = DateTime.UtcNow;
                    // Ticks are 100-nanosecond units, so this is the wall-clock time of the whole
                    // version request.
                    long roundtrip = end.Ticks - start.Ticks;
                    Console.WriteLine("Main server roundtrip time, ticks: " + roundtrip);

                    // The mirror uses the same key directory and platform folder. It is only
                    // probed when the configured url differs from it.
                    String url2 = "https://eu-edge.game.example/updates/" + shaDir + "/" + platformTag;
                    if (url != url2)
                    {
                        try
                        {
                            start = DateTime.UtcNow;
                            Hashtable altVersionInfo = patcher.GetVersionData(url2 + "version.txt");
                            end = DateTime.UtcNow;
                            long alt_roundtrip = end.Ticks - start.Ticks;

                            Console.WriteLine("Mirror server roundtrip time, ticks: " + alt_roundtrip);

                            // The mirror must be at least 20 percent faster. With a main roundtrip
                            // of 1,000,000 ticks, a mirror at 790,000 wins (below 800,000), while
                            // one at 850,000 does not. A failed mirror probe keeps the main
                            // server.
                            if(alt_roundtrip < (0.8 * roundtrip))
                            {
                                Console.WriteLine("EU server is faster than main one, will use it for update this time!");
                                // Switching "url" also moves bgPatcher's downloads to the mirror;
                                // "_url" keeps the configured base.
                                localVersionInfo["url"] = url2;
                                remoteVersionInfo = altVersionInfo;
                            }
                        }
                        catch (Exception eMirrorCheck)
                        {
                            Console.WriteLine("Exception while determining fastest mirror, ignoring it. Exception was: " + eMirrorCheck.Message);
                        }
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine("\nIntercepted Exception: " + e.Message);
                    // A 404 means no folder exists for this key's digest. It is rethrown to the
                    // outer catch, which deletes key.dat as a wrong key.
                    if (e.Message.IndexOf("404:") > -1 || e.Message.IndexOf("(404)") > -1)
                    {
                        throw e;
                    }
                    
                    // bgPatcher deletes saferun before patching and writes it after version.txt,
                    // so its presence means the last patch finished.
                    UriBuilder saferunPath = new UriBuilder(dirName);
                    saferunPath.Path += "/saferun";
                    if (File.Exists(saferunPath.Uri.LocalPath))
                    {
                        // old version is runnable
                        MessageBox.Show("Can not contact update server, but it seems you can run outdated version.", "Update server error");
                        localVersion.Text = "May be outdated!";
                        canLaunch = true;
                        patchButton.Text = "START";
                        patchButton.Enabled = true;
                        Console.Error.Flush();
                        Console.Out.Flush();
                        // Returning here skips the version comparison. The button launches the
                        // existing install.
                        return;
                    }
                    else
                    {
                        // no chance, we can not connect to update server that is required for load an assembly
                        throw e;
                    }
                }

                String svers = (String)remoteVersionInfo["version"];
                // Plain string equality: any difference, older or newer, counts as needing an
                // update.
                if (svers == ((String)localVersionInfo["version"]))
                {
                    localVersion.Text = svers + ", up to date!";
                    canLaunch = true;
                    patchButton.Text = "START";
                    patchButton.Enabled = true;
                }
                else
                {
                    localVersion.Text = ((String)localVersionInfo["version"]) + ", latest: " + svers;
                    // The button keeps its designer text UPDATE, and a click starts patching.
                    canLaunch = false;
                    patchButton.Enabled = true;
                }
            }
            catch (Exception e)
            {
                if (e.Message.IndexOf("404:") > -1 || e.Message.IndexOf("(404)") > -1)
                {
                    // Deleting the key makes the next start show Form2 again, since the
                    // constructor checks for key.dat.
                    File.Delete(keyPath.Uri.LocalPath);
                    MessageBox.Show("Sorry, but seems your game key is wrong.\n\nPlease, re-check your key and enter it again next time.\nProgram will exit now.");
                }
                else
                {
                    MessageBox.Show("An exceptional situation occured: " + e.Message, "Fatal error");
                }
                Console.WriteLine("\nLauncher debug finished due to exception!");
                Console.Error.Flush();
                Console.Out.Flush();
                // Exit code 1 covers every failure caught here.
                Environment.Exit(1);
            }
        }

        private void patchButton_Click(object sender, EventArgs e)
        {
            if (!canLaunch)
            {
                // Disabling the button prevents a second click from calling RunWorkerAsync on a
                // worker that is still busy, which would throw.
                patchButton.Enabled = false;
                this.owfProgressControl1.Visible = true;
                // Called once here and once in bgPatcher_RunWorkerCompleted, so the two calls pair
                // up.
                this.owfProgressControl1.toggleAnimation();
                bgPatcher.RunWorkerAsync();
                bgIndicator.RunWorkerAsync();
            }
            else
            {
                UriBuilder localPath = new UriBuilder(dirName);
                // The game executable is the "game" value from version.txt, resolved against the
                // launcher's directory.
                localPath.Path = localPath.Path + "/" + ((string)localVersionInfo["game"]);

                ProcessStartInfo startInfo = new ProcessStartInfo(localPath.Uri.LocalPath, "");
                // The executable is started directly with no arguments. The launcher then flushes
                // its log and exits with code 0.
                startInfo.UseShellExecute = false;
                
                Process.Start(startInfo);

                Console.WriteLine("\nLauncher debug finished!");
                Console.Error.Flush();
                Console.Out.Flush();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Runs on a worker thread. Every failure, including an unreadable tree hash file, shows a
        /// message box and ends the process, so RunWorkerCompleted only follows a finished patch or
        /// the cancellation branch.
        /// </summary>
        private void bgPatcher_DoWork(object sender, DoWorkEventArgs e)
        {
            if (bgPatcher.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                try
                {
                    UriBuilder saferun = new UriBuilder(dirName);
                    saferun.Path += "/saferun";
                    if (File.Exists(saferun.Uri.LocalPath))
                    {
                        // Removing the flag first means an interrupted patch leaves no saferun, so
                        // a later start without the server cannot offer the half-patched install.
                        File.Delete(saferun.Uri.LocalPath);
                    }
                    Application.DoEvents();
                    
                    UriBuilder versionPath = new UriBuilder(dirName);
                    versionPath.Path += "/version.txt";

                    String url = (String)localVersionInfo["url"];
                    String version = (String)remoteVersionInfo["version"];

                    TreeHashData remoteData;
                    String baseDir = dirName.AbsolutePath;
                    Uri bD = new Uri(baseDir + "/");
                    String localBaseDir = bD.ToString();
                    // localBaseDir is a URI string used to resolve each remote relative name;
                    // localBasePath is the full local directory ending in a separator, used for
                    // the containment check below.
                    String localBasePath = Path.GetFullPath(bD.LocalPath);
                    if (!localBasePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        localBasePath += Path.DirectorySeparatorChar;

                    // The tree hash file sits in the folder named by the remote version under the
                    // chosen server url.
                    remoteData = patcher.GetTreeHashData(url + version + "/main.dqpthd");
                    // Only tree hash format 1009 with at least one entry is accepted. Anything
                    // else shows a fatal error and exits without patching.
                    if ((remoteData.version > 0) && (MellaRo.pVersion == remoteData.version) && (remoteData.data.Length != 0))
                    {
                        ulong patchSize = 0;
                        ulong worked = 0;
                        ulong speed = 0;
                        DateTime startTime = DateTime.Now;
                        TimeSpan passed = DateTime.Now - startTime;
                        double lastCheckMoment = passed.TotalMilliseconds;

                        // Total bytes of all listed files, used as the denominator for byte
                        // progress.
                        for (int i = 0; i < remoteData.data.Length; i++)
                        {
                            patchSize += remoteData.data[i].fileLen;
                        }

                        for (int i = 0; i < remoteData.data.Length; i++)
                        {
                            //data label
                            String progStatus = "Processed " + worked.ToString() + " of " + patchSize.ToString() + " bytes, " + speed.ToString() + " KB/sec.";
                            // Percentage -1 carries status text for pInfoLabel;
                            // bgPatcher_ProgressChanged treats any negative value that way.
                            bgPatcher.ReportProgress(-1, progStatus);

                            String fileName = Path.GetFullPath(new Uri(localBaseDir + remoteData.data[i].fileName).LocalPath);
                            // Uri resolution removes dot segments, so a name like "../x.dll"
                            // resolves above the game directory and is rejected here before
                            // anything is written. A name like "Data/a.bin" stays inside it.
                            if (!fileName.StartsWith(localBasePath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new Exception("File name outside of game directory: " + remoteData.data[i].fileName);
                            }


                            //info label

                            int progress = -1;
                            double fileProgress = 0;
                            double treeProgress = 0;
                            fileProgress = ((float)worked / patchSize) * 100f;
                            treeProgress = ((float)i / remoteData.data.Length) * 100f;
                            // Averages byte progress and file count progress. For example, file
                            // index 3 of 10 with 600 of 1000 bytes done gives (60 + 30) / 2 = 45.
                            // Values under 1 are raised to 1.
                            progress = (int)((fileProgress + treeProgress) / 2.0);
                            if (progress < 1)
                                progress = 1;

                            // For non-negative percentages the handler shows only the number, so
                            // the file name passed here does not appear on screen.
                            bgPatcher.ReportProgress(progress, remoteData.data[i].fileName);

                            //main thing
                            if (!patcher.FileContentMatch(fileName, remoteData.data[i]))
                            {
                                // Up to 10 download attempts. Each failure reports a retry message
                                // and logs the exception, and the failure with retryCount 9 is
                                // rethrown to the outer catch, which exits.
                                int MAX_TMP_ERR_RETRY = 10;
                                for (int retryCount = 0; retryCount < MAX_TMP_ERR_RETRY; retryCount++)
                                {
                                    try
                                    {
                                        patcher.PatchFileFS(url + version + "/" + remoteData.data[i].fileName, remoteData.data[i].fileCreatedDate, remoteData.data[i].fileMode, fileName);
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        bgPatcher.ReportProgress(-1, "Detected networking problem (" + retryCount + "), retrying...");

                                        Console.Error.WriteLine("\n Try " + retryCount + ", Intercepted Exception:" + ex.ToString());
                                        Console.WriteLine("\nLauncher debug finished due to exception!");
                                        Console.Error.Flush();
                                        Console.Out.Flush();
                                        if (MAX_TMP_ERR_RETRY - 1 == retryCount)
                                        {
                                            throw ex;
                                        }
                                    }
                                }
                            }

                            // Applied to every listed file, whether it already matched or was just
                            // downloaded.
                            patcher.SetFileAttributes(fileName, remoteData.data[i].fileCreatedDate, remoteData.data[i].fileMode);
                            // Counts the full listed length of files that already matched too, so
                            // the byte total and speed include unchanged files.
                            worked += remoteData.data[i].fileLen;

                            passed = DateTime.Now - startTime;
                            // lastCheckMoment is taken right after startTime and never changes, so
                            // this is the average rate since the loop began; the extra 1 ms keeps
                            // the divisor above zero. For example, 2,048,000 bytes after 1999 ms
                            // gives 2000 KB / 2 s = 1000 KB/sec.
                            speed = (ulong)((float)worked / 1024f / ((passed.TotalMilliseconds - lastCheckMoment + 1.0) / 1000.0));
                        }

                        bgPatcher.ReportProgress(-1, "");
                        // save version info
                        using (StreamWriter vf = new StreamWriter(versionPath.Uri.LocalPath))
                        {
                            // The file is rewritten with only these three keys, with the remote
                            // version and the base url from "_url", so the next check4Update
                            // compares against what was just installed.
                            vf.WriteLine("#Regenerated version info file");
                            vf.WriteLine("version = " + version);
                            vf.WriteLine("url = " + ((string)localVersionInfo["_url"]));
                            vf.WriteLine("game = " + ((string)localVersionInfo["game"]));

                            vf.Close();
                        }

                        //put a flag file
                        // The flag is written after version.txt, so its presence means both the
                        // files and the version record are complete.
                        using (StreamWriter vf = new StreamWriter(saferun.Uri.LocalPath))
                        {
                            vf.WriteLine("This is a flag file. If you can read this message this mean patching was succesful and you can safely run the game!");

                            vf.Close();
                        }

                        //finish
                        bgPatcher.ReportProgress(100, "");

                        // bgIndicator checks CancellationPending only after each sleep, so its
                        // text stops changing with a delay, and its completion handler then clears
                        // progressInfo.
                        bgIndicator.CancelAsync();
                        Console.WriteLine("\n================= DONE ===================\n");
                        Console.Error.Flush();
                        Console.Out.Flush();
                        Application.DoEvents();
                    }
                    else
                    {
                        // This branch runs when the tree hash data has the wrong format or no
                        // entries; nothing has been downloaded yet.
                        MessageBox.Show("An exceptional situation occured: Tree hash data can not be read. Possible version mismatch.", "Fatal error");
                        Console.Error.Flush();
                        Console.Out.Flush();
                        Environment.Exit(1);
                    }
                }
                catch (Exception E)
                {
                    MessageBox.Show("An exceptional situation occured while patching: " + E.Message, "Fatal error");
                    Console.Error.Flush();
                    Console.Out.Flush();
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, so setting label text here is allowed, unlike in DoWork.
        /// </summary>
        private void bgPatcher_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                this.pInfoLabel.Text = e.UserState as String;
            }
            else
            {
                patchPercentLabel.Text = e.ProgressPercentage.ToString() + " %";
            }
        }

        private void bgPatcher_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The patch finished, so the button now launches the game; the animation toggle pairs
            // with the one in patchButton_Click.
            canLaunch = true;
            patchButton.Text = "START";
            patchButton.Enabled = true;
            this.localVersion.Text = "Up to date!";
            patchPercentLabel.Text = "100 %";
            this.owfProgressControl1.toggleAnimation();
        }

        private void panel5_MouseHover(object sender, EventArgs e)
        {
            // Hover and leave swap between two images of the same icon.
            this.panel5.BackgroundImage = Properties.Resources.Twitter_Hover;
        }

        private void panel5_MouseLeave(object sender, EventArgs e)
        {
            this.panel5.BackgroundImage = Properties.Resources.Twitter;
        }

        private void panel5_MouseClick(object sender, MouseEventArgs e)
        {
            // Process.Start with an address opens it through the shell's default handler; any
            // failure only shows its message.
            try
            {
                Process.Start("https://twitter.com/examplegame");
            }
            catch (Exception err)
            {
                //Show Error
                MessageBox.Show(err.Message);
            }
        }

        private void panel6_MouseHover(object sender, EventArgs e)
        {
            // Same hover swap as panel5, with its own pair of images.
            this.panel6.BackgroundImage = Properties.Resources.Facebook_Hover;
        }

        private void panel6_MouseLeave(object sender, EventArgs e)
        {
            this.panel6.BackgroundImage = Properties.Resources.Facebook;
        }

        private void panel6_MouseClick(object sender, MouseEventArgs e)
        {
            // Same pattern as panel5_MouseClick: open the link and show any error.
            try
            {
                Process.Start("https://facebook.com/examplegame");
            }
            catch (Exception err)
            {
                //Show Error
                MessageBox.Show(err.Message);
            }
        }

        private void panel7_MouseHover(object sender, EventArgs e)
        {
            // Same hover swap as panel5, with its own pair of images.
            this.panel7.BackgroundImage = Properties.Resources.Website_Hover;
        }

        private void panel7_MouseLeave(object sender, EventArgs e)
        {
            this.panel7.BackgroundImage = Properties.Resources.Website;
        }

        private void panel7_MouseClick(object sender, MouseEventArgs e)
        {
            // Same pattern as panel5_MouseClick: open the link and show any error.
            try
            {
                Process.Start("https://game.example/");
            }
            catch (Exception err)
            {
                //Show Error
                MessageBox.Show(err.Message);
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the notes page and shows any error in a message box.
                Process.Start("https://game.example/patch-v-0-0-3-3223-liquid-stone-is-now-live");
            }
            catch (Exception err)
            {
                //Show Error
                MessageBox.Show(err.Message);
            }
        }

        private void textBox1_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The read-only text box acts as a link; clicking it opens the agreement page.
                Process.Start("https://game.example/testing-agreement/");
            }
            catch (Exception err)
            {
                //Show Error
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Shows rotating status text while bgPatcher works and runs until cancelled. Only
        /// UserState matters, since bgIndicator_ProgressChanged ignores the percentage.
        /// </summary>
        private void bgIndicator_DoWork(object sender, DoWorkEventArgs e)
        {
            String [] ptexts = {
                                   "Annihilating old Universe",
                                   "Compacting Dark Energy",
                                   "Compacting Dark Matter",
                                   "Compacting Mattery",
                                   "Compacting Antimattery",
                                   "Creating singularity",
                                   "Making Bada-Boom",
                                   "Creating Quantuum Fluctuations",
                                   "Inflating new Universe",
                                   "Creating Protons",
                                   "Starting Nuclear Fusion",
                                   "Creating Neutral Hydrogen",
                                   "Creating Hydrogen Threads",
                                   "Condensing matter to form stars",
                                   "Creating stars and galaxies",
                                   "Creating Black Holes from stars",
                                   "Colliding Black Holes",
                                   "Sending gravitation waves to LIGO detectors",
                                   "Creating Planets",
                                   "Bombarding Planets with comets",
                                   "Creating primordial soup",
                                   "Downloading DNA samples",
                                   "Creating DNA",
                                   "Creating prokaryotes",
                                   "Creating eucaryotes",
                                   "Thinking",
                                   "Generating cow genes",
                                   "Chiseling mountains",
                                   "Topping up oceans",
                                   "Organising wind patterns",
                                   "Orchestrating thunderstorms",
                                   "Creating atmosphere",
                                   "Testing gravitational pull",
                                   "Painting the globe",
                                   "Unpacking planetary cores",
                                   "Picking outfits",
                                   "Importing natural selection parameters",
                                   "Counting mammoth hairs",
                                   "Sharpening wolf teeth",
                                   "Recording animal noises",
                                   "Polishing stars",
                                   "Playing with the thermostat",
                                   "Testing colour palettes",
                                   "Retrieving Nugget data",
                                   "Unzipping snow particles",
                                   "Populating oceans",
                                   "Fetching pretty sunrises",
                                   "Acquiring seasonal info",
                                   "Dissecting bear organs",
                                   "Moving building supplies",
                                   "Carving trees",
                                   "Scattering boulders",
                                   "Making it rain",
                                   "Loading building schematics",
                                   "Downloading Nugget brains",
                                   "Leveraging nearby resources",
                                   "Getting pizza recipes",
                                   "Overloading Lansatro servers",
                                   "Scavenging food files",
                                   "Hunting for animal data",
                                   "Gravitation waves detected by LIGO",
                                   "LIGO team nominated for Noble Peace Prize",
                                   "LIGO team wins Noble Peace Prize",
                                   "Consuming bandwidth",
                                   "Retrieving planetary rotation algorithms",
                                   "Filling up hard drive",
                                   "Expeditioning for lost packets",
                                   "Trying to divide 1 to 0 to obtain infinite love",
                                   "If you stil see 5% - do not worry, I`m working, be patient",
                                   "Almost finished"
                               };

            // Only an early cancellation is caught here; later cancellations are seen inside the
            // loops.
            if (bgIndicator.CancellationPending)
            {
                e.Cancel = true;
                bgIndicator.ReportProgress(0, "");
            }
            else
            {
                // All messages but the last are shown once. Each one stays for a second, then
                // gains a space and up to six dots at one per second, about seven seconds each.
                // The last message is kept for the loop below.
                for (int i = 0; i < ptexts.Length-1; i++)
                {
                    bgIndicator.ReportProgress(0, ptexts[i]);
                    System.Threading.Thread.Sleep(1000);
                    if (bgIndicator.CancellationPending)
                        break;

                    // The array element is changed in place, so each message grows on its own
                    // entry.
                    ptexts[i] += " ";
                    for (int j = 0; j < 6; j++)
                    {
                        ptexts[i] += ".";
                        bgIndicator.ReportProgress(0, ptexts[i]);
                        System.Threading.Thread.Sleep(1000);
                        // This break leaves only the dot loop. The outer loop then shows the next
                        // message, sleeps, and stops at its own check.
                        if (bgIndicator.CancellationPending)
                            break;
                    }
                }

                // After the list runs out, the last message repeats with up to 10 dots every 800
                // ms until bgPatcher cancels.
                while (!bgIndicator.CancellationPending)
                {
                    String txt = ptexts[ptexts.Length - 1];
                    bgIndicator.ReportProgress(0, txt);
                    System.Threading.Thread.Sleep(1000);
                    for (int j = 0; j < 10; j++)
                    {
                        txt += ".";
                        bgIndicator.ReportProgress(0, txt);
                        System.Threading.Thread.Sleep(800);
                        if (bgIndicator.CancellationPending)
                            break;
                    }
                }

                // Clears the status text before the worker ends; the completion handler clears it
                // again.
                bgIndicator.ReportProgress(0, "");
            }
        }

        private void bgIndicator_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressInfo.Text = "";
        }

        private void bgIndicator_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread for every message from bgIndicator_DoWork.
            this.progressInfo.Text = e.UserState as String;
        }
    }
}
