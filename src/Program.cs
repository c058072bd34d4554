/*
 * Entry point that either runs the setup window or, given a switch, performs one action without
 * user input and returns an exit code. --extract-to PATH unpacks the Windows files without
 * shortcuts or registry changes, --apk-to PATH saves the package, and --render PATH draws the
 * window into a PNG. Failures in these modes print the message to stderr and return 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectSlemSetup {
    internal static class Program {
        [STAThread]
        static int Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try {
                if (args.Length == 2 && args[0] == "--extract-to") {
                    Installer.InstallWindows(args[1], false, false);
                    return 0;
                }
                if (args.Length == 2 && args[0] == "--apk-to") {
                    Installer.SaveApk(args[1]);
                    return 0;
                }
                // Shows the form off-screen with no taskbar entry, pumps messages once so the
                // controls paint, then saves a bitmap of the whole window; a third argument of
                // android renders that choice.
                if (args.Length >= 2 && args[0] == "--render") {
                    using (var f = new SetupForm()) {
                        if (args.Length > 2 && args[2] == "android") f.ChooseAndroid();
                        f.StartPosition = FormStartPosition.Manual;
                        f.Location = new Point(-3000, -3000);
                        f.ShowInTaskbar = false;
                        f.Show();
                        Application.DoEvents();
                        using (var bmp = new Bitmap(f.Width, f.Height)) { f.DrawToBitmap(bmp, new Rectangle(0, 0, f.Width, f.Height)); bmp.Save(args[1], System.Drawing.Imaging.ImageFormat.Png); }
                    }
                    return 0;
                }
            } catch (Exception ex) { Console.Error.WriteLine(ex.Message); return 1; }
            // Any other arguments, including none, open the interactive window; exceptions raised
            // here are outside the catch above.
            Application.Run(new SetupForm());
            return 0;
        }
    }
}
