/*
 * Checks the command-line arguments and opens the main window only when they name a supported
 * service. The first argument must be exactly "IDENTIFY" or "ENROLL", compared case-sensitively.
 * ENROLL also needs a second argument. Every failing case shows a message box and returns without
 * starting a message loop, and the whole argument array is passed on to PsWindowMain.
 */
using System;
using System.Windows.Forms;

namespace ValraRio
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {                
                MessageBox.Show("No Arguments");
            }
            else
            {
                bool canLaunch = false;
                // Equals is an ordinal, case-sensitive comparison, so "identify" in lower case
                // gets the not-found message.
                if (!"IDENTIFY".Equals(args[0]) && !"ENROLL".Equals(args[0]))
                {
                    MessageBox.Show("Service not found.");
                }
                else
                {
                    if ("ENROLL".Equals(args[0]))
                    {
                        // For example, "ENROLL user1" launches, but "ENROLL" alone only shows the
                        // prompt.
                        if (args.Length < 2)
                        {
                            MessageBox.Show("Username is required.");
                        }
                        else
                        {
                            canLaunch = true;
                        }
                    }
                    else
                    {
                        canLaunch = true;
                    }
                }
                
                if (canLaunch) {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new PsWindowMain(args));
                }
            }
        }
    }    
}
