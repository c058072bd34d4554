/*
 * Installs the desktop app or saves the Android package by copying resources embedded in the
 * running assembly to disk. SaveApk writes one package file into a folder. InstallWindows writes
 * the executable, unpacks the bundled zip into a www subfolder and writes a marker file; when
 * asked for a system install it also adds shortcuts and a per-user uninstall entry. Both methods
 * create the target folder first and read through Resource, which throws when a named resource is
 * absent.
 */
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;

namespace ProjectSlemSetup {
    internal static class Installer {
        public const string AndroidHelp =
            "Как установить на телефон:\r\n" +
            "1. Передайте файл ProjectSLEM-Expert.apk на телефон (кабелем, через мессенджер или облачный диск).\r\n" +
            "2. Откройте файл на телефоне.\r\n" +
            "3. Разрешите установку из этого источника, когда телефон спросит.\r\n" +
            "4. Нажмите «Установить».\r\n" +
            "Нужен Android 8.0 или новее.";

        /// <summary>
        /// Per-user folder under local application data, so writing there needs no administrator
        /// rights.
        /// </summary>
        public static string DefaultFolder {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "ProjectSLEMExpert"); }
        }

        /// <summary>
        /// Looks up an embedded resource by its manifest name and turns a missing one into an
        /// exception instead of a null stream, so callers can use the result directly.
        /// </summary>
        static Stream Resource(string name) {
            var s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            if (s == null) throw new Exception("Установщик повреждён: нет " + name);
            return s;
        }

        static void Copy(string resource, string target) {
            // File.Create truncates an existing target, so reinstalling overwrites earlier copies;
            // both streams are disposed even if the copy throws.
            using (var s = Resource(resource)) using (var f = File.Create(target)) s.CopyTo(f);
        }

        public static string SaveApk(string folder) {
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, "ProjectSLEM-Expert.apk");
            Copy("ProjectSLEM-Expert.apk", target);
            return target;
        }

        public static string InstallWindows(string folder, bool desktop, bool system) {
            Directory.CreateDirectory(folder);
            var exe = Path.Combine(folder, "ProjectSLEM-Expert.exe");
            Copy("ProjectSLEM-Expert.exe", exe);
            // The trailing separator makes the prefix test below match only paths inside www, not
            // a sibling such as www2.
            var root = Path.GetFullPath(Path.Combine(folder, "www")) + Path.DirectorySeparatorChar;
            using (var a = new ZipArchive(Resource("www.zip"), ZipArchiveMode.Read)) {
                foreach (var item in a.Entries) {
                    // GetFullPath resolves entry names containing .. segments or rooted paths to
                    // their real location before the containment check.
                    var target = Path.GetFullPath(Path.Combine(root, item.FullName));
                    // Skips entries that resolve outside root, and directory entries, whose Name
                    // is empty; the prefix test ignores case as Windows paths do.
                    if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase) || item.Name.Length == 0) continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Existing files are overwritten, so running the install again replaces the
                    // web content.
                    item.ExtractToFile(target, true);
                }
            }
            File.WriteAllText(Path.Combine(folder, "ProjectSLEM-Expert.install"), "ProjectSLEM Expert 1.2");
            // Without this flag, as in the command-line extract mode, only files are written: no
            // shortcuts and no registry entry.
            if (system) {
                Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.Programs), exe, folder);
                if (desktop) Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), exe, folder);
                // An entry under the current user's Uninstall key needs no elevation and lists the
                // app among installed programs; its uninstall command runs the installed exe with
                // --uninstall.
                using (var r = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\ProjectSLEMExpert")) {
                    r.SetValue("DisplayName", "ProjectSLEM Эксперт");
                    r.SetValue("DisplayVersion", "1.2");
                    r.SetValue("DisplayIcon", exe);
                    r.SetValue("InstallLocation", folder);
                    r.SetValue("UninstallString", "\"" + exe + "\" --uninstall");
                    // NoModify and NoRepair set to 1 leave removal as the only action offered for
                    // the entry.
                    r.SetValue("NoModify", 1, RegistryValueKind.DWord);
                    r.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                }
            }
            return exe;
        }

        /// <summary>
        /// Creates a .lnk file through the WScript.Shell COM object using late-bound reflection, so
        /// no interop assembly is referenced; the properties must be set before Save writes the
        /// file.
        /// </summary>
        static void Shortcut(string where, string exe, string folder) {
            var type = Type.GetTypeFromProgID("WScript.Shell");
            var shell = Activator.CreateInstance(type);
            var link = type.InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod,
                null, shell, new object[] { Path.Combine(where, "ProjectSLEM Эксперт.lnk") });
            var t = link.GetType();
            t.InvokeMember("TargetPath", System.Reflection.BindingFlags.SetProperty, null, link, new object[] { exe });
            t.InvokeMember("WorkingDirectory", System.Reflection.BindingFlags.SetProperty, null, link, new object[] { folder });
            t.InvokeMember("Description", System.Reflection.BindingFlags.SetProperty, null, link, new object[] { "Анализ проектов и оценка стоимости" });
            t.InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, link, null);
        }
    }
}
