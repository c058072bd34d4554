/*
 * Setup window offering two targets: install on this computer or save the Android package.
 * Switching the radio buttons triggers Refill, which shows or hides the desktop checkbox and
 * rewrites the button caption and info text. The action button calls Run, which performs the
 * chosen action through Installer and reports failures in message boxes instead of letting them
 * escape.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ProjectSlemSetup {
    /// <summary>
    /// Controls are fields because Refill and Run read their state after construction.
    /// </summary>
    internal class SetupForm : Form {
        readonly RadioButton windows = new RadioButton();
        readonly RadioButton android = new RadioButton();
        readonly CheckBox desktop = new CheckBox();
        readonly TextBox info = new TextBox();
        readonly Button go = new Button();

        public SetupForm() {
            Text = "Установка ProjectSLEM Эксперт";
            Font = new Font("Segoe UI", 10);
            // The coordinates below are given for 96 DPI; Dpi scaling enlarges them on higher-DPI
            // screens.
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(600, 460);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            // A failed icon extraction is ignored, so the window still opens with the default
            // icon.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch (Exception) { }

            var header = new Panel { Bounds = new Rectangle(0, 0, 600, 76), BackColor = Color.FromArgb(20, 50, 79) };
            header.Controls.Add(new Label { Text = "ProjectSLEM Эксперт", ForeColor = Color.White, Font = new Font("Segoe UI Semibold", 17), Bounds = new Rectangle(22, 10, 550, 34) });
            header.Controls.Add(new Label { Text = "Анализ проектов и оценка стоимости работ  ·  Разработка EvneRen", ForeColor = Color.FromArgb(200, 214, 228), Bounds = new Rectangle(24, 44, 550, 22) });
            Controls.Add(header);

            Controls.Add(new Label { Text = "Куда установить приложение?", Font = new Font("Segoe UI Semibold", 11), Bounds = new Rectangle(22, 94, 560, 26) });
            windows.Text = "Windows — на этот компьютер";
            windows.Bounds = new Rectangle(26, 126, 540, 28);
            // Both radio buttons sit directly on the form, so checking one clears the other.
            windows.Checked = true;
            android.Text = "Android — на телефон или планшет (сохранить APK-файл)";
            android.Bounds = new Rectangle(26, 156, 560, 28);
            desktop.Text = "Создать ярлык на рабочем столе";
            desktop.Bounds = new Rectangle(52, 196, 500, 26);
            desktop.Checked = true;
            info.Bounds = new Rectangle(26, 232, 548, 150);
            info.Multiline = true;
            info.ReadOnly = true;
            info.TabStop = false;
            info.BackColor = Color.FromArgb(242, 243, 245);
            info.BorderStyle = BorderStyle.FixedSingle;
            go.Bounds = new Rectangle(300, 404, 170, 38);
            go.BackColor = Color.FromArgb(27, 94, 147);
            go.ForeColor = Color.White;
            go.FlatStyle = FlatStyle.Flat;
            var close = new Button { Text = "Закрыть", Bounds = new Rectangle(480, 404, 94, 38), FlatStyle = FlatStyle.Flat };
            close.Click += (s, e) => Close();
            go.Click += (s, e) => Run();
            // Only windows is wired to Refill; because the buttons are exclusive, every switch
            // changes windows.Checked, so one handler covers both directions.
            windows.CheckedChanged += (s, e) => Refill();
            var note = new Label {
                Text = "Проекты и сметы остаются на вашем устройстве. Копирование и взлом запрещены.\r\n© Иванов Пётр Сергеевич, 2026",
                Bounds = new Rectangle(26, 394, 262, 60),
                Font = new Font("Segoe UI", 8.5F),
                ForeColor = Color.FromArgb(85, 95, 107)
            };
            Controls.AddRange(new Control[] { windows, android, desktop, info, go, close, note });
            // Enter triggers the action button and Escape closes the form.
            AcceptButton = go;
            CancelButton = close;
            // Fills the caption and text for the default Windows choice before the form is first
            // shown.
            Refill();
        }

        /// <summary>
        /// Checking android clears windows, whose CheckedChanged handler then calls Refill.
        /// </summary>
        public void ChooseAndroid() { android.Checked = true; }

        void Refill() {
            desktop.Visible = windows.Checked;
            go.Text = windows.Checked ? "Установить" : "Сохранить APK…";
            info.Text = windows.Checked
                ? "Приложение будет установлено в папку:\r\n" + Installer.DefaultFolder + "\r\n\r\nПрава администратора не нужны. Требуется Windows 10 или 11 с Microsoft Edge.\r\nУдалить можно через «Параметры → Приложения»."
                : Installer.AndroidHelp;
            // Clears the selection so the new read-only text does not appear highlighted.
            info.Select(0, 0);
        }

        void Run() {
            try {
                if (windows.Checked) {
                    // The interactive path always installs to the default folder, with shortcuts
                    // and the uninstall entry.
                    var exe = Installer.InstallWindows(Installer.DefaultFolder, desktop.Checked, true);
                    if (MessageBox.Show(this, "ProjectSLEM Эксперт установлен.\n\nЗапустить сейчас?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) Process.Start(exe);
                    // The form closes whether or not the user chooses to launch the app.
                    Close();
                } else {
                    using (var d = new FolderBrowserDialog()) {
                        d.Description = "Выберите папку для файла ProjectSLEM-Expert.apk (можно сразу на подключённый накопитель)";
                        // Cancelling the folder dialog returns without saving anything or changing
                        // the text.
                        if (d.ShowDialog(this) != DialogResult.OK) return;
                        var apk = Installer.SaveApk(d.SelectedPath);
                        info.Text = "Файл сохранён:\r\n" + apk + "\r\n\r\n" + Installer.AndroidHelp;
                        info.Select(0, 0);
                        // Opens Explorer with the saved file selected, ready to copy to a phone.
                        Process.Start("explorer.exe", "/select,\"" + apk + "\"");
                    }
                }
            } catch (IOException ex) {
                // An IOException gets a hint about a running copy, since Windows blocks
                // overwriting an executable that is in use.
                MessageBox.Show(this, "Не удалось записать файлы. Если ProjectSLEM Эксперт открыт, закройте его и повторите.\n\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
