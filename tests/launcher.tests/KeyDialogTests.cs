/*
 * Checks that Form2's OK button writes the typed key to the file that CPatcher.keyFile points at,
 * as exactly one line.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using client_patcher;
using Xunit;

namespace launcher.tests
{
    /// <summary>
    /// Form2 as the CPatcher constructor shows it when key.dat is missing; needs a display (Xvfb).
    /// </summary>
    public class KeyDialogTests
    {
        [Fact]
        public void OkWritesTheKeyAsTheLineThatCheck4UpdateReads()
        {
            string dir = Path.Combine(Path.GetTempPath(), "launcher-key-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // keyFile is built from the temporary folder's file URI, and appending to Path points
            // it at key.dat inside that folder, which Form2 turns back into a local path.
            CPatcher.keyFile = new UriBuilder(new Uri(dir));
            CPatcher.keyFile.Path += "/key.dat";

            using (Form2 f = new Form2())
            {
                // Show makes the button visible, which PerformClick needs before it raises Click.
                f.Show();
                f.Controls.OfType<TextBox>().Single().Text = "ABCD-1234-EFGH";
                ((Button)f.AcceptButton).PerformClick();
            }

            using (StreamReader key = new StreamReader(Path.Combine(dir, "key.dat")))
            {
                Assert.Equal("ABCD-1234-EFGH", key.ReadLine().Trim());
                // A second ReadLine that returns null shows that nothing follows the key line.
                Assert.Null(key.ReadLine());
            }
            Directory.Delete(dir, true);
        }
    }
}
