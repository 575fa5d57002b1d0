/*
 * Runs MellaRo against the UpdateServer fixture: patch data that CreateFilesTreeHash made from a
 * small build folder, served over HTTP. All tests share one fixture, so each test writes only its
 * own file names under the served folder or its own game folder. The tests cover reading the tree,
 * patching files into a game folder, parsing key-value replies, and refusing bad replies, trees
 * and blocks.
 */
using System;
using System.Collections;
using System.IO;
using ellania.mellaro;
using Xunit;

namespace launcher.tests
{
    /// <summary>
    /// MellaRo as CPatcher uses it, against patch data that CreateFilesTreeHash made.
    /// </summary>
    public class MellaRoTests : IClassFixture<UpdateServer>
    {
        private readonly UpdateServer server;
        /// <summary>
        /// This is the same argument as the fixture's MellaRo, 1 &lt;&lt; 16 = 65536, so patching
        /// reads the data with the setting that made it. The three blocks of big.bin that the tests
        /// name follow from 132072 = 2 × 65536 + 1000.
        /// </summary>
        private readonly MellaRo patcher = new MellaRo(1 << 16);
        private readonly string url;

        public MellaRoTests(UpdateServer server)
        {
            this.server = server;
            // The fixture wrote the patch data to www/1/, which is served under this URL.
            url = server.Url + "1/";
        }

        private string NewGameDir()
        {
            // Game folders are made under Root, so the fixture's Dispose deletes them together
            // with everything else.
            string dir = Path.Combine(server.Root, "game-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void PatchJobTurnsMissingAndChangedFilesIntoTheBuild()
        {
            TreeHashData tree = patcher.GetTreeHashData(url + "main.dqpthd");
            // The tree lists the three build files. A later test shows that a tree whose version
            // differs from pVersion comes back with null data.
            Assert.Equal(MellaRo.pVersion, tree.version);
            Assert.Equal(3, tree.data.Length);

            // big.bin is there with its second block changed and its end cut, empty.dat is not empty
            // yet, and the text file is missing.
            string game = NewGameDir();
            byte[] changed = File.ReadAllBytes(server.Build + "big.bin");
            // Byte 70000 lies in block 1 (65536 to 131071). Cutting 500 bytes leaves 131572 bytes,
            // so the last block holds 500 bytes instead of 1000.
            changed[70000] ^= 0xFF;
            Array.Resize(ref changed, changed.Length - 500);
            File.WriteAllBytes(Path.Combine(game, "big.bin"), changed);
            File.WriteAllText(Path.Combine(game, "empty.dat"), "old content");

            // Names resolve against the game folder as in CPatcher.bgPatcher_DoWork.
            string localBaseDir = new Uri(game + "/").ToString();
            foreach (ShortHashData shd in tree.data)
            {
                // shd.fileName is URI-escaped, as the unescape below shows, so the space in 'sub
                // dir' comes back only by joining the name to a file URI and taking LocalPath. The
                // download URL uses the name as it stands.
                string fileName = Path.GetFullPath(new Uri(localBaseDir + shd.fileName).LocalPath);
                // Every entry differs before patching: big.bin is changed, empty.dat holds text,
                // and the text file is absent.
                Assert.False(patcher.FileContentMatch(fileName, shd), shd.fileName);
                patcher.PatchFileFS(url + shd.fileName, shd.fileCreatedDate, shd.fileMode, fileName);
                Assert.True(patcher.FileContentMatch(fileName, shd), shd.fileName);
                Assert.Equal(File.ReadAllBytes(server.Build + Uri.UnescapeDataString(shd.fileName)), File.ReadAllBytes(fileName));
            }
        }

        [Fact]
        public void VersionDataTakesKnownKeysAndMultiverseDataKeepsEveryKey()
        {
            // The comment line contains ' = ' but yields no key, and the url value keeps its own
            // '='. This leaves three keys in all.
            File.WriteAllText(server.Www + "version.txt", "# a comment = here\nversion = 2\nurl = http://mirror/?a=b\n\nextra = yes\n");

            Hashtable version = patcher.GetVersionData(server.Url + "version.txt");
            Assert.Equal("2", version["version"]);
            Assert.Equal("http://mirror/?a=b", version["url"]);
            // GetVersionData keeps only the keys it knows, so extra is dropped, while
            // GetMultiverseData keeps it.
            Assert.False(version.ContainsKey("extra"));

            Hashtable multiverse = patcher.GetMultiverseData(server.Url + "version.txt");
            Assert.Equal(3, multiverse.Count);
            Assert.Equal("http://mirror/?a=b", multiverse["url"]);
            Assert.Equal("2", multiverse["version"]);
            Assert.Equal("yes", multiverse["extra"]);
        }

        [Fact]
        public void MissingFileAnswersWith404ThatTheWindowLooksFor()
        {
            // nginx answers 404 for the missing path, and the status text ends up in the exception
            // message that the window searches for '(404)'.
            Exception e = Assert.ThrowsAny<Exception>(() => patcher.GetVersionData(server.Url + "no-such-key/windows/version.txt"));
            Assert.Contains("(404)", e.Message);
        }

        [Fact]
        public void ReplyWithoutKeyValueLineIsRefused()
        {
            File.WriteAllText(server.Www + "plain.txt", "# only a comment\nno pairs here\n");
            // Neither line is a key-value pair, so the whole reply is refused, with the reason in
            // the inner exception.
            RemoteDataDownloadingException e = Assert.Throws<RemoteDataDownloadingException>(() => patcher.GetVersionData(server.Url + "plain.txt"));
            Assert.Contains("Strange server reply", e.InnerException.Message);
        }

        [Fact]
        public void TreeOfAnotherVersionOrCutShortIsNotTaken()
        {
            Directory.CreateDirectory(server.Www + "old");
            using (BinaryWriter bw = new BinaryWriter(File.Create(server.Www + "old/main.dqpthd")))
            {
                // A header whose version is one below pVersion, followed by a zero: the version is
                // read but data stays null.
                bw.Write(MellaRo.pVersion - 1);
                bw.Write(0);
            }
            TreeHashData tree = patcher.GetTreeHashData(server.Url + "old/main.dqpthd");
            Assert.NotEqual(MellaRo.pVersion, tree.version);
            Assert.Null(tree.data);

            // The tree of this version without its last entry, as a broken download leaves it.
            byte[] full = File.ReadAllBytes(server.Www + "1/main.dqpthd");
            // Ten bytes short, the real tree cannot be read to its end, and the result carries a
            // version other than pVersion, so callers can reject it by version alone.
            Array.Resize(ref full, full.Length - 10);
            File.WriteAllBytes(server.Www + "old/cut.dqpthd", full);
            Assert.NotEqual(MellaRo.pVersion, patcher.GetTreeHashData(server.Url + "old/cut.dqpthd").version);
        }

        [Fact]
        public void CompressedBlockThatDoesNotMatchItsHashStopsThePatch()
        {
            // bad.bin is big.bin's patch data with the SHA-1 of block 0 changed (offset 120 of the
            // .dqphdb file: the header of 104 bytes, then the block's two offsets).
            byte[] hdb = File.ReadAllBytes(server.Www + "1/big.bin.dqphdb");
            hdb[120] ^= 0xFF;
            File.WriteAllBytes(server.Www + "1/bad.bin.dqphdb", hdb);
            // The compressed data is copied unchanged, so only the stored hash disagrees with it.
            File.Copy(server.Www + "1/big.bin.dqpgzc", server.Www + "1/bad.bin.dqpgzc");

            // The local copy is the build's big.bin, so blocks 1 and 2 are copied before block 0 fails.
            string fileName = Path.Combine(NewGameDir(), "bad.bin");
            File.Copy(server.Build + "big.bin", fileName);
            // The block check surfaces as the inner exception of the PatchException.
            PatchException e = Assert.Throws<PatchException>(() => patcher.PatchFileFS(url + "bad.bin", DateTime.UtcNow, 0, fileName));
            Assert.Contains("Block 0 content does not match", e.InnerException.Message);
            // After the failure the local file is still byte for byte the build's big.bin.
            Assert.Equal(File.ReadAllBytes(server.Build + "big.bin"), File.ReadAllBytes(fileName));
        }
    }
}
