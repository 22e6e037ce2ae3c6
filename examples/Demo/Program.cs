using System.Drawing;
using System.Globalization;
using Demo.Forms;

namespace Demo
{
    /// <summary>
    /// Prints what the form and the project's resources hand out, then exits.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Main
        /// </summary>
        private static void Main()
        {
            using (var form = new MainForm())
            {
                Print("MainForm pictureBox1.Image", form.pictureBox1.Image);
                Console.WriteLine("MainForm $this.Text: " + form.Text);
            }
            // The generated managers look a name up in the table as "{BaseName}.{name}".
            var formResources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            Console.WriteLine("Table has MainForm pictureBox1.Image: " + ResxMap.IsBitmap(formResources.BaseName + ".pictureBox1.Image"));
            var resources = new System.Resources.ResourceManager("Demo.Properties.Resources", typeof(Program).Assembly);
            Print("Resources Logo", (Image)resources.GetObject("Logo", CultureInfo.CurrentUICulture));
            Console.WriteLine("Table has Resources Logo: " + ResxMap.IsBitmap(resources.BaseName + ".Logo"));
            Console.WriteLine("Resources Greeting: " + resources.GetObject("Greeting", CultureInfo.CurrentUICulture));
        }

        /// <summary>
        /// Prints an image's size and its top-left pixel.
        /// </summary>
        private static void Print(string name, Image image)
        {
            var pixel = ((Bitmap)image).GetPixel(0, 0);
            Console.WriteLine($"{name}: {image.Width}x{image.Height}, pixel (0,0) #{pixel.ToArgb():X8}");
        }
    }
}
