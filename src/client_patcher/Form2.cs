using System;
using System.IO;
using System.Windows.Forms;

namespace client_patcher
{
    /// <summary>
    /// Asks for the game key when key.dat is missing. CPatcher shows it modally before it reads
    /// the key.
    /// </summary>
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The key is written as one line, which check4Update reads back with ReadLine. Closing
            // the dialog any other way writes nothing.
            using (StreamWriter kf = new StreamWriter(CPatcher.keyFile.Uri.LocalPath))
            {
                kf.WriteLine(keyBox.Text);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
