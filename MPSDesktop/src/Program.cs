/*
 * Starts the Windows Forms app. When the MPSAddress app setting is missing or empty, the
 * Configurations dialog is shown first, and the Main form runs only if that dialog returns OK.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string address = ConfigurationManager.AppSettings["MPSAddress"];
            if (string.IsNullOrEmpty(address))
            {
                var configurationsDialog = new Configurations(false);
                if (configurationsDialog.ShowDialog() != DialogResult.OK)
                {
                    Application.Exit();
                    // No message loop has started yet, so returning here is what ends the process.
                    return;
                }
                
                Application.Run(new Main());
            }
            else
            {
                Application.Run(new Main());
            }
        }
    }
}
