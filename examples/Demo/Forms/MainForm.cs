using System.Drawing;
using System.Windows.Forms;

namespace Demo.Forms
{
    /// <summary>
    /// A form that loads its picture and its title from MainForm.resx, as the designer writes it.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// pictureBox1
        /// </summary>
        internal PictureBox pictureBox1;

        /// <summary>
        /// MainForm
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pictureBox1 = new PictureBox();
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.Controls.Add(this.pictureBox1);
            this.Text = (string)resources.GetObject("$this.Text");
        }
    }
}
