/*
 * Counts starts in a stored option, puts the count in the window title, and registers the window
 * with the config once it loads.
 */
using System;
using System.Windows.Forms;
using ConfigFiles;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ConfigFile Config = new ConfigFile("ConfigFiles", "Example");
            // A missing option gives 0, so the first start shows 1.
            int Starts = Config.GetOption("starts", 0) + 1;
            Config.SetOption("starts", Starts);

            Form MainForm = new Form();
            MainForm.Name = "MainForm";
            MainForm.Text = "Example: start number " + Starts;
            MainForm.Load += (sender, e) => Config.AddForm(MainForm);
            Application.Run(MainForm);
        }
    }
}
