/*
 * Shows a WinForms setup dialog that asks for an install folder and three shortcut or launch
 * options. When the user clicks Install, it writes the embedded resources into a fresh temp folder
 * and runs the bundled Install.ps1 through powershell.exe, with arguments built from those
 * choices. Program.Main only shows the form; all the work runs in DoInstall on the UI thread,
 * which blocks until the script exits. The script's exit code decides the outcome: on success the
 * form closes, on failure an error is shown and the buttons come back. The temp folder is deleted
 * either way.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

internal static class Program {
    [STAThread]
    private static void Main() {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new SetupForm());
    }
}

internal class SetupForm : Form {
    /// <summary>
    /// Names of manifest resources to extract. Each one is looked up by its exact name and written
    /// under that same name in the temp folder. A missing resource is skipped, except Install.ps1,
    /// which DoInstall requires.
    /// </summary>
    static readonly string[] Payload = new string[] {
        "Launcher.ps1",
        "Phoenix-App-Launcher.exe",
        "launcher.config.json",
        "README.md",
        "App-Launcher.vbs",
        "Install.ps1"
    };

    TextBox txtPath;
    CheckBox chkStart;
    CheckBox chkDesktop;
    CheckBox chkLaunch;
    Button btnBrowse;
    Button btnInstall;
    Button btnCancel;
    Label lblStatus;

    public SetupForm() {
        Text = "Phoenix App Launcher - Setup";
        ClientSize = new Size(540, 300);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.FromArgb(23, 32, 45);
        ForeColor = Color.FromArgb(199, 213, 224);
        Font = new Font("Segoe UI", 9f);

        var head = new Label {
            Text = "Phoenix App Launcher installieren",
            AutoSize = true, Left = 20, Top = 16,
            ForeColor = Color.White, Font = new Font("Segoe UI", 14f, FontStyle.Bold)
        };

        var sub = new Label {
            Text = "Waehle den Installationsordner und die Optionen.",
            AutoSize = true, Left = 22, Top = 50,
            ForeColor = Color.FromArgb(143, 152, 160)
        };

        var lblPath = new Label {
            Text = "Installationsordner:", AutoSize = true, Left = 22, Top = 90
        };

        // The default target is a per-user folder under LocalApplicationData\Programs, ending in
        // the fixed name "Phoenix App Launcher".
        string defaultPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Programs", "Phoenix App Launcher");

        txtPath = new TextBox {
            Left = 24, Top = 110, Width = 390, Text = defaultPath,
            BackColor = Color.FromArgb(30, 42, 58), ForeColor = Color.White,
            BorderStyle = BorderStyle.FixedSingle
        };

        btnBrowse = new Button {
            Text = "Durchsuchen...", Left = 420, Top = 108, Width = 98, Height = 26,
            FlatStyle = FlatStyle.Flat
        };
        btnBrowse.FlatAppearance.BorderColor = Color.FromArgb(60, 80, 105);
        btnBrowse.Click += delegate {
            using (var dlg = new FolderBrowserDialog()) {
                dlg.Description = "Zielordner waehlen (es wird ein Unterordner 'Phoenix App Launcher' angelegt)";
                if (dlg.ShowDialog() == DialogResult.OK)
                    txtPath.Text = Path.Combine(dlg.SelectedPath, "Phoenix App Launcher");
            }
        };

        chkStart = new CheckBox {
            Text = "Startmenue-Verknuepfung anlegen", Left = 24, Top = 150, AutoSize = true,
            Checked = true
        };
        chkDesktop = new CheckBox {
            Text = "Desktop-Verknuepfung anlegen", Left = 24, Top = 176, AutoSize = true,
            Checked = true
        };
        chkLaunch = new CheckBox {
            Text = "Launcher nach der Installation starten", Left = 24, Top = 202, AutoSize = true,
            Checked = true
        };

        lblStatus = new Label {
            Text = "", AutoSize = true, Left = 24, Top = 238,
            ForeColor = Color.FromArgb(142, 214, 41)
        };

        btnInstall = new Button {
            Text = "Installieren", Left = 312, Top = 250, Width = 110, Height = 32,
            FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(26, 63, 90), ForeColor = Color.White
        };
        btnInstall.FlatAppearance.BorderColor = Color.FromArgb(40, 90, 130);

        btnCancel = new Button {
            Text = "Abbrechen", Left = 428, Top = 250, Width = 90, Height = 32,
            FlatStyle = FlatStyle.Flat
        };
        btnCancel.FlatAppearance.BorderColor = Color.FromArgb(60, 80, 105);
        btnCancel.Click += delegate { Close(); };

        btnInstall.Click += DoInstall;

        Controls.AddRange(new Control[] {
            head, sub, lblPath, txtPath, btnBrowse, chkStart, chkDesktop, chkLaunch,
            lblStatus, btnInstall, btnCancel
        });

        AcceptButton = btnInstall;
        CancelButton = btnCancel;
    }

    /// <summary>
    /// Validates the path, extracts the payload, runs the install script and waits for it, then
    /// reports the result. Failures from extraction, from a missing script or from a nonzero exit
    /// code all end in the same catch block.
    /// </summary>
    void DoInstall(object sender, EventArgs e) {
        string dest = txtPath.Text.Trim();
        if (dest.Length == 0) {
            MessageBox.Show("Bitte einen Installationsordner angeben.", "Setup",
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Both buttons are disabled so that neither a second click nor Cancel can act while the
        // thread blocks on the script. DoEvents lets the status text repaint before that wait
        // begins.
        btnInstall.Enabled = false;
        btnCancel.Enabled = false;
        lblStatus.ForeColor = Color.FromArgb(199, 213, 224);
        lblStatus.Text = "Installiere ...";
        Application.DoEvents();

        // The first 8 hex characters of a GUID make the temp folder name unique for each run.
        string tmp = Path.Combine(Path.GetTempPath(), "phxsetup_" + Guid.NewGuid().ToString("N").Substring(0, 8));

        try {
            Directory.CreateDirectory(tmp);
            Assembly asm = Assembly.GetExecutingAssembly();
            foreach (string res in Payload) {
                using (Stream s = asm.GetManifestResourceStream(res)) {
                    if (s == null) continue;
                    using (FileStream fs = File.Create(Path.Combine(tmp, res))) {
                        s.CopyTo(fs);
                    }
                }
            }

            string installScript = Path.Combine(tmp, "Install.ps1");
            if (!File.Exists(installScript))
                throw new Exception("Install.ps1 wurde nicht mitgeliefert (Build fehlerhaft).");

            // The path is wrapped in double quotes on the command line, so any quote inside it
            // would end the argument early. Removing them keeps it as a single argument.
            string argDest = dest.Replace("\"", "");
            // A backslash just before the closing quote would escape that quote under Windows
            // argument parsing. Doubling it turns C:\Apps\ into "C:\Apps\\", which the script
            // receives as C:\Apps\.
            if (argDest.EndsWith("\\")) argDest += "\\";

            // -Silent is always passed. Unchecked shortcut options add -NoDesktop or -NoStartMenu,
            // and the checked launch option adds -Launch.
            string args = "-NoProfile -ExecutionPolicy Bypass -File \"" + installScript + "\" -Dest \"" + argDest + "\" -Silent";
            if (chkDesktop.Checked == false) args += " -NoDesktop";
            if (chkStart.Checked == false) args += " -NoStartMenu";
            if (chkLaunch.Checked) args += " -Launch";

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "powershell.exe";
            psi.Arguments = args;
            // UseShellExecute must be false for CreateNoWindow to take effect, which keeps the
            // console window hidden.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            int exitCode;
            using (Process p = Process.Start(psi)) {
                // There is no timeout, so the form stays unresponsive until the script ends.
                p.WaitForExit();
                exitCode = p.ExitCode;
            }

            if (exitCode == 0) {
                lblStatus.ForeColor = Color.FromArgb(142, 214, 41);
                lblStatus.Text = "Fertig installiert.";
                MessageBox.Show("Phoenix App Launcher wurde installiert:\n" + dest,
                    "Setup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            } else {
                // A nonzero exit code is turned into an exception so it shares the catch path with
                // the other failures.
                throw new Exception("Der Installationsschritt meldete einen Fehler (Code " + exitCode + ").");
            }
        }
        catch (Exception ex) {
            lblStatus.ForeColor = Color.FromArgb(220, 90, 90);
            lblStatus.Text = "Fehler bei der Installation.";
            MessageBox.Show("Installation fehlgeschlagen:\n" + ex.Message, "Setup",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            // The buttons are re-enabled only on failure, so the user can retry, for example with
            // a different folder.
            btnInstall.Enabled = true;
            btnCancel.Enabled = true;
        }
        finally {
            try {
                // Errors during cleanup are swallowed so they cannot replace the install result
                // the user has already been shown.
                if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
            } catch { }
        }
    }
}
