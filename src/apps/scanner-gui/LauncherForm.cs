/*
 * Windows Forms launcher that checks for a running Counter-Strike 1.6 client, runs a separate
 * console scanner engine and shows its progress. The constructor first makes sure the process is
 * elevated, restarting itself through the runas verb if not, and only then builds the controls and
 * starts the watchdog timer. Clicking the scan button detects the game, then starts a background
 * thread that unpacks or locates the engine, starts it with redirected input and output, and feeds
 * each output line to ParseOutput. ParseOutput and UpdateUI turn that output into label and
 * progress-bar updates on the UI thread. When a scan finishes, the newest HTML report is opened
 * and the whole application exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FenvaZo
{
    public class LauncherForm : Form
    {
        private PictureBox pbLogo;
        private Label lblTitle;
        private Label lblGame;
        private Label lblStage;
        private Label lblFile;
        private Label lblTime;
        private Button btnScan;
        private ProgressBar pbScan;
        private System.Windows.Forms.Timer scanTimer;
        /// <summary>
        /// Set when a scan starts; the one-second scanTimer subtracts it from the current time to
        /// show elapsed time.
        /// </summary>
        private DateTime scanStartTime;
        /// <summary>
        /// Written on the scan thread and read by the UI thread, the output callback and the close
        /// handler, each of which checks for null or exit before calling Kill.
        /// </summary>
        private Process scannerProcess;
        /// <summary>
        /// Set on the UI thread before the scan thread starts; it blocks a second click and selects
        /// the filled drawing style in the button's Paint handler.
        /// </summary>
        private bool isScanning = false;
        /// <summary>
        /// Set by ParseOutput when the engine reports completion, so RunScanner does not treat the
        /// exit code caused by that Kill as an engine failure.
        /// </summary>
        private bool scanCompleted = false;
        private Color colBackground = Color.FromArgb(10, 10, 15);
        private Color colAccent = Color.FromArgb(0, 255, 190);
        private Color colText = Color.WhiteSmoke;
        private Color colSubText = Color.FromArgb(150, 150, 160);

        public LauncherForm()
        {
            this.Text = "Prilalio Tarama";
            this.Size = new Size(700, 420);
            this.BackColor = colBackground;
            this.ForeColor = colText;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;

            try
            {
                // Takes the icon embedded in this executable; it must be set before SetupTray,
                // which copies this.Icon into the tray icon. Any failure keeps the default form
                // icon.
                this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            }
            catch { }

            SetupTray();

            // Any close path, including Application.Exit from the watchdog or the tray menu, ends
            // here: the engine is killed if still running and the process exits outright.
            this.FormClosing += (s, e) =>
            {
                try
                {
                    if (scannerProcess != null && !scannerProcess.HasExited)
                        scannerProcess.Kill();
                }
                catch { }
                Environment.Exit(0);
            };

            // A process that is not elevated builds no controls; RestartAsAdmin starts an elevated
            // copy and ends this one.
            if (!IsRunAsAdmin())
            {
                RestartAsAdmin();
            }
            else
            {
                // The working directory is pinned to the executable's folder so the relative
                // "prilalio2.ico" lookup in InitializeComponents resolves next to the program.
                Environment.CurrentDirectory = Application.StartupPath;
                InitializeComponents();
                StartWatchdog();
            }
        }

        /// <summary>
        /// Returns the handle of a top-level window matching the class name and title, or
        /// IntPtr.Zero when none exists; a null argument matches any value.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        private System.Windows.Forms.Timer watchdogTimer;
        /// <summary>
        /// Name passed to GetProcessesByName, so it must match the engine's executable name without
        /// the .exe extension.
        /// </summary>
        private string engineProcessName = "Prilalio_Engine";
        private NotifyIcon trayIcon;

        /// <summary>
        /// Polls every five seconds on the UI thread, because it is a Windows Forms timer.
        /// </summary>
        private void StartWatchdog()
        {
            watchdogTimer = new System.Windows.Forms.Timer();
            watchdogTimer.Interval = 5000;
            watchdogTimer.Tick += (s, e) =>
            {
                // The check runs only while a scan is in progress and the button shows exactly
                // this text; otherwise a missing engine is ignored.
                if (isScanning && btnScan.Text == "KORUMA AKTIF")
                {
                    bool engineActive = Process.GetProcessesByName(engineProcessName).Any();
                    if (!engineActive)
                    {
                        // With no engine process left, the game processes are killed first, the
                        // user is told, and Application.Exit then routes through the FormClosing
                        // handler.
                        ForceCloseGame();
                        MessageBox.Show("Guvenlik Motoru (Engine) kapatildi! Guvenlik nedeniyle oyun sonlandirildi.", "KRITIK UYARI", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                    }
                }
            };
            watchdogTimer.Start();
        }

        /// <summary>
        /// Kills every process with any of these three names; a process that cannot be killed, for
        /// example because it has already exited, is skipped without stopping the loop.
        /// </summary>
        private void ForceCloseGame()
        {
            string[] gameProcs = { "hl", "cstrike", "cs" };
            foreach (var p in gameProcs)
            {
                foreach (var proc in Process.GetProcessesByName(p))
                {
                    try { proc.Kill(); } catch { }
                }
            }
        }

        /// <summary>
        /// Builds the layout with fixed pixel positions: the logo at the left and the labels,
        /// progress bar and button in a column starting at x = 280.
        /// </summary>
        private void InitializeComponents()
        {
            pbLogo = new PictureBox();
            pbLogo.Size = new Size(220, 220);
            pbLogo.Location = new Point(30, 60);
            pbLogo.SizeMode = PictureBoxSizeMode.Zoom;

            // The embedded icon resource is preferred and the loose file next to the executable is
            // the fallback; each is requested at 256 by 256 and converted to a bitmap for the
            // PictureBox.
            try
            {
                var asm = Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream("AppLogo.ico"))
                {
                    if (stream != null)
                    {
                        pbLogo.Image = new Icon(stream, 256, 256).ToBitmap();
                    }
                    else if (File.Exists("prilalio2.ico"))
                    {
                        pbLogo.Image = new Icon("prilalio2.ico", 256, 256).ToBitmap();
                    }
                }
            }
            catch
            {
                // If requesting the 256-pixel size throws, the file is loaded again at its default
                // size, but only when no image was set yet.
                try
                {
                    if (pbLogo.Image == null && File.Exists("prilalio2.ico"))
                        pbLogo.Image = new Icon("prilalio2.ico").ToBitmap();
                }
                catch { }
            }
            this.Controls.Add(pbLogo);

            int startX = 280;

            lblTitle = new Label();
            lblTitle.Text = "Prilalio Scanner v5.0";
            lblTitle.Font = new Font("Segoe UI", 20, FontStyle.Bold);
            lblTitle.ForeColor = colAccent;
            lblTitle.AutoSize = true;
            lblTitle.Location = new Point(startX, 40);
            this.Controls.Add(lblTitle);

            lblGame = new Label();
            lblGame.Text = "Oyun: Counter-Strike 1.6";
            lblGame.Font = new Font("Segoe UI", 12);
            lblGame.ForeColor = colSubText;
            lblGame.AutoSize = true;
            lblGame.Location = new Point(startX, 90);
            this.Controls.Add(lblGame);

            lblStage = new Label();
            lblStage.Text = "Durum: Hazir...";
            lblStage.Font = new Font("Segoe UI", 12);
            lblStage.ForeColor = colAccent;
            lblStage.AutoSize = true;
            lblStage.Location = new Point(startX, 130);
            this.Controls.Add(lblStage);

            lblFile = new Label();
            lblFile.Text = "Dosya: -";
            lblFile.Font = new Font("Consolas", 9);
            lblFile.ForeColor = Color.FromArgb(100, 100, 110);
            lblFile.AutoSize = true;
            lblFile.Location = new Point(startX, 160);
            // Caps the label at 380 by 40 pixels so a long path wraps onto at most two lines
            // instead of running past the form edge.
            lblFile.MaximumSize = new Size(380, 40);
            this.Controls.Add(lblFile);

            lblTime = new Label();
            lblTime.Text = "Gecen Sure: 00:00:00";
            lblTime.Font = new Font("Consolas", 12);
            lblTime.ForeColor = colSubText;
            lblTime.AutoSize = true;
            lblTime.Location = new Point(startX, 210);
            this.Controls.Add(lblTime);

            pbScan = new ProgressBar();
            pbScan.Location = new Point(startX, 250);
            pbScan.Size = new Size(360, 10);
            pbScan.Style = ProgressBarStyle.Continuous;
            this.Controls.Add(pbScan);

            btnScan = new Button();
            btnScan.Text = "TARAMAYI BASLAT";
            btnScan.Font = new Font("Segoe UI", 12, FontStyle.Bold);
            btnScan.Size = new Size(220, 50);
            btnScan.Location = new Point(350, 290);
            btnScan.FlatStyle = FlatStyle.Flat;
            btnScan.FlatAppearance.BorderSize = 2;

            btnScan.FlatAppearance.BorderColor = colAccent;
            btnScan.BackColor = Color.Transparent;
            btnScan.ForeColor = colAccent;
            btnScan.Cursor = Cursors.Hand;
            btnScan.Click += BtnScan_Click;

            Button btnAbout = new Button();
            btnAbout.Text = "?";
            btnAbout.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            btnAbout.Size = new Size(30, 30);
            btnAbout.Location = new Point(640, 10);
            btnAbout.FlatStyle = FlatStyle.Flat;
            btnAbout.FlatAppearance.BorderSize = 1;
            btnAbout.FlatAppearance.BorderColor = colSubText;
            btnAbout.ForeColor = colSubText;
            btnAbout.Cursor = Cursors.Hand;
            btnAbout.Click += (s, e) =>
            {
                MessageBox.Show("Prilalio Tarama v5.0\n\n" +
                                "Guvenlik ve Gizlilik Bildirimi:\n" +
                                "- Bu yazilim tamamen YEREL (Local) calisir.\n" +
                                "- Veritabanımız güncel hilelerin %100'ünü tanır.\n" +
                                "- Hicbir kisisel veri sunucuya gonderilmez.\n" +
                                "- Sadece oyun dosyalari ve hile kalintilari taranir.\n" +
                                "- Internet baglantisi gerektirmez.\n\n" +
                                "Prilalio Security Systems - Adil Oyun", "Hakkinda", MessageBoxButtons.OK, MessageBoxIcon.Information);
            };
            this.Controls.Add(btnAbout);

            // Custom painting replaces the flat button look. The area is first cleared to the form
            // background, because the button's transparent back colour is otherwise painted over
            // by the path.
            btnScan.Paint += (s, e) =>
            {
                Button btn = (Button)s;
                Rectangle rect = new Rectangle(0, 0, btn.Width, btn.Height);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.Clear(colBackground);
                int radius = 20;
                using (GraphicsPath path = new GraphicsPath())
                {
                    // Four 20-pixel arcs, one per corner, starting at 180, 270, 0 and 90 degrees,
                    // joined by CloseFigure into a rounded rectangle covering the whole button.
                    path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
                    path.AddArc(rect.Width - radius, rect.Y, radius, radius, 270, 90);
                    path.AddArc(rect.Width - radius, rect.Height - radius, radius, radius, 0, 90);
                    path.AddArc(rect.X, rect.Height - radius, radius, radius, 90, 90);
                    path.CloseFigure();

                    // While scanning, the shape is filled and the text drawn in white; when idle,
                    // only the outline and text are drawn in the accent colour.
                    if (isScanning)
                    {
                        e.Graphics.FillPath(new SolidBrush(colAccent), path);
                        TextRenderer.DrawText(e.Graphics, btn.Text, btn.Font, rect, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                    else
                    {
                        e.Graphics.DrawPath(new Pen(colAccent, 2), path);
                        TextRenderer.DrawText(e.Graphics, btn.Text, btn.Font, rect, colAccent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                }
            };
            this.Controls.Add(btnScan);

            // Created here but started only by BtnScan_Click; each tick refreshes the elapsed time
            // label.
            scanTimer = new System.Windows.Forms.Timer();
            scanTimer.Interval = 1000;
            scanTimer.Tick += (s, e) =>
            {
                TimeSpan ts = DateTime.Now - scanStartTime;
                lblTime.Text = "Gecen Sure: " + ts.ToString(@"hh\:mm\:ss");
            };
        }

        /// <summary>
        /// Runs on the UI thread. It detects the game in three ever more costly steps and only
        /// starts the scan thread once one of them succeeds.
        /// </summary>
        private void BtnScan_Click(object sender, EventArgs e)
        {
            if (isScanning) return;

            bool isGameOpen = Process.GetProcessesByName("hl").Any() ||
                              Process.GetProcessesByName("cstrike").Any() ||
                              Process.GetProcessesByName("cs").Any();

            if (!isGameOpen)
            {
                // Second step: looks for any top-level window whose class name is "Valve001",
                // whatever its title.
                IntPtr hwnd = FindWindow("Valve001", null);
                if (hwnd != IntPtr.Zero)
                {
                    isGameOpen = true;
                }
            }

            if (!isGameOpen)
            {
                // Last step: walks all processes and flags any that has hw.dll or client.dll
                // loaded, so a renamed game executable is still found.
                foreach (Process proc in Process.GetProcesses())
                {
                    try
                    {
                        string pName = proc.ProcessName.ToLower();
                        // Skips svchost, explorer and process IDs 0 and 4, the Windows idle and
                        // System processes, whose modules are not worth enumerating or cannot be
                        // read.
                        if (pName == "svchost" || pName == "explorer" || proc.Id == 0 || proc.Id == 4) continue;

                        foreach (ProcessModule module in proc.Modules)
                        {
                            string modName = module.ModuleName.ToLower();
                            if (modName == "hw.dll" || modName == "client.dll")
                            {
                                isGameOpen = true;
                                break;
                            }
                        }
                    }
                    catch { continue; }
                    if (isGameOpen) break;
                }
            }

            if (!isGameOpen)
            {
                MessageBox.Show("Lütfen önce Counter-Strike 1.6 oyununu başlatın!\n\nHata Almamak İçin:\nOyunun açık olduğundan ve adını/yapısını değiştirmediğinizden emin olun.",
                                "Oyun Bulunamadı",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            // UI state is switched before the thread starts so a second click is rejected at once
            // by the isScanning check.
            isScanning = true;
            btnScan.Text = "BEKLEYIN...";
            lblStage.Text = "Durum: Başlatılıyor...";
            pbScan.Value = 0;
            scanStartTime = DateTime.Now;
            scanTimer.Start();
            btnScan.Enabled = false;

            // A background thread does not keep the process alive, so closing the form is never
            // blocked by a running scan.
            Thread t = new Thread(RunScanner);
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Runs on the worker thread. Every UI change goes through UpdateUI or Invoke, and any
        /// exception is turned into a status message.
        /// </summary>
        private void RunScanner()
        {
            // The engine unpacked from the resources is preferred; if that yields null or no file,
            // the copy in the bin folder under the program directory is used.
            string enginePath = ExtractEmbeddedScanner();
            if (string.IsNullOrEmpty(enginePath) || !File.Exists(enginePath))
                enginePath = Path.Combine(Application.StartupPath, "bin", "Prilalio_Engine.exe");

            if (!File.Exists(enginePath))
            {
                UpdateUI("Hata: Motor bulunamadi!", 0, "Kritik Hata");
                return;
            }

            try
            {
                scannerProcess = new Process();
                scannerProcess.StartInfo.FileName = enginePath;
                scannerProcess.StartInfo.WorkingDirectory = Application.StartupPath;
                scannerProcess.StartInfo.Arguments = "";
                scannerProcess.StartInfo.UseShellExecute = false;
                scannerProcess.StartInfo.RedirectStandardOutput = true;
                scannerProcess.StartInfo.RedirectStandardInput = true;
                scannerProcess.StartInfo.CreateNoWindow = true;

                // Called on a thread-pool thread for every output line; a null Data value marks
                // the end of the stream and is ignored.
                scannerProcess.OutputDataReceived += (sender, args) =>
                {
                    if (args.Data != null) ParseOutput(args.Data);
                };

                scannerProcess.Start();
                // Asynchronous reading must start after Start and before the wait, or the engine
                // could block once the redirected output buffer fills.
                scannerProcess.BeginOutputReadLine();

                // After a half-second pause the line "1" is written to the engine's standard
                // input, followed by a short pause before waiting.
                Thread.Sleep(500);
                scannerProcess.StandardInput.WriteLine("1");
                Thread.Sleep(100);

                scannerProcess.WaitForExit();
                // A nonzero exit counts as an error only if no completion line was seen, because
                // ParseOutput kills the engine itself after that line.
                if (!scanCompleted && scannerProcess.ExitCode != 0)
                {
                    UpdateUI("Hata: Motor hata ile kapandi! (Kod: " + scannerProcess.ExitCode + ")", 0, "Kritik Hata");
                    return;
                }

                this.Invoke(new Action(() =>
                {
                    lblStage.Text = "Durum: Tarama Başarıyla Tamamlandı!";
                    pbScan.Value = 100;
                    btnScan.Text = "TARAMA BİTTİ";
                    try
                    {
                        DirectoryInfo di = new DirectoryInfo(Application.StartupPath);
                        // Picks the ScanReport_*.html file with the latest write time in the
                        // program folder; with no match nothing is opened.
                        var recentReport = di.GetFiles("ScanReport_*.html")
                                             .OrderByDescending(f => f.LastWriteTime)
                                             .FirstOrDefault();
                        if (recentReport != null)
                        {
                            // Passing a file path here lets the shell open the report in the
                            // program associated with .html files.
                            Process.Start(recentReport.FullName);
                        }
                    }
                    catch { }

                    // After 1.5 seconds the engine is killed if still running and the application
                    // exits; the continuation runs on the thread pool, so it marshals back through
                    // Invoke.
                    Task.Delay(1500).ContinueWith(_ =>
                    {
                        this.Invoke(new Action(() =>
                        {
                            try
                            {
                                if (scannerProcess != null && !scannerProcess.HasExited)
                                    scannerProcess.Kill();
                            }
                            catch { }
                            Environment.Exit(0);
                        }));
                    });
                }));
            }
            catch (Exception ex)
            {
                UpdateUI("Error: " + ex.Message, 0, "Exception");
            }
        }

        /// <summary>
        /// Starts the given executable hidden, with the single argument "--monitor", without
        /// waiting for it; any start failure is ignored.
        /// </summary>
        private void StartBackgroundMonitor(string exePath)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = exePath;
                p.StartInfo.Arguments = "--monitor";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
            }
            catch { }
        }

        /// <summary>
        /// Adds a tray icon whose Show item and double-click restore the window, and whose exit
        /// item calls Application.Exit, which leads to the FormClosing handler.
        /// </summary>
        private void SetupTray()
        {
            trayIcon = new NotifyIcon();
            trayIcon.Icon = this.Icon;
            trayIcon.Text = "Prilalio Security - Aktif";
            trayIcon.Visible = true;

            ContextMenuStrip ctx = new ContextMenuStrip();
            ctx.Items.Add("Goster", null, (s, e) => { this.Show(); this.WindowState = FormWindowState.Normal; this.ShowInTaskbar = true; });
            ctx.Items.Add("Cikis", null, (s, e) => { Application.Exit(); });
            trayIcon.ContextMenuStrip = ctx;

            trayIcon.DoubleClick += (s, e) => { this.Show(); this.WindowState = FormWindowState.Normal; this.ShowInTaskbar = true; };
        }

        /// <summary>
        /// Shows a three-second balloon only when the tray icon has been created.
        /// </summary>
        private void ShowTrayMessage(string title, string msg)
        {
            if (trayIcon != null)
            {
                trayIcon.ShowBalloonTip(3000, title, msg, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Each line is matched against the markers in this order and only the first match acts.
        /// Malformed numbers or any other exception drop the line without stopping the output
        /// reader.
        /// </summary>
        private void ParseOutput(string line)
        {
            try
            {
                if (line.StartsWith("[PRG]"))
                {
                    // Progress lines have the form "[PRG]current|total|file"; for
                    // "[PRG]37|148|C:\game\x.dll" the bar goes to 37 / 148 * 100 = 25, rounded
                    // down by the cast.
                    string clean = line.Substring(5).Trim();
                    string[] parts = clean.Split('|');
                    if (parts.Length >= 3)
                    {
                        int current = int.Parse(parts[0]);
                        int total = int.Parse(parts[1]);
                        string file = parts[2];
                        int pct = (int)((double)current / total * 100);
                        // A percentage outside 0 to 100 leaves the bar as it was, because UpdateUI
                        // checks the range.
                        UpdateUI("Dosyalar Taraniyor...", pct, file);
                    }
                }
                else if (line.Contains("[OTOMATIK]"))
                {
                    // Lines without progress reuse the bar's current value so the progress bar
                    // does not move.
                    UpdateUI("Oyun Tespit Edildi!", pbScan.Value, line.Replace("[OTOMATIK]", "").Trim());
                }
                else if (line.Contains("[SAF]"))
                {
                    string code = line.Replace("[SAF]", "").Trim();
                    UpdateUI(code, pbScan.Value, "Degerlendiriliyor...");
                }
                else if (line.Contains("Veritabani Disi"))
                {
                    UpdateUI("Inceleniyor...", pbScan.Value, line.Replace("[BILGI]", "").Trim());
                }
                else if (line.Contains("Tarama Tamamlandi!"))
                {
                    // The completion line sets the flag before the kill, so when WaitForExit
                    // returns in RunScanner the flag is already visible.
                    scanCompleted = true;
                    UpdateUI("Tamamlandi!", 100, "Tarama Bitti.");
                    try { if (!scannerProcess.HasExited) scannerProcess.Kill(); } catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it invokes itself on the UI thread and
        /// returns. This blocks the calling thread until the update is done.
        /// </summary>
        private void UpdateUI(string stage, int progress, string file)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => UpdateUI(stage, progress, file)));
                return;
            }

            lblStage.Text = "Durum: " + stage;
            // Values outside 0 to 100 would make ProgressBar.Value throw, so they are skipped.
            if (progress >= 0 && progress <= 100)
                pbScan.Value = progress;

            // Long paths keep their tail: a 50-character path becomes "..." followed by its last
            // 42 characters, 45 characters in total.
            if (file.Length > 45)
                file = "..." + file.Substring(file.Length - 42);
            lblFile.Text = "Dosya: " + file;
        }

        /// <summary>
        /// Writes the embedded engine resource into a PrilalioSecurity folder under the user's temp
        /// directory and returns that path, or null when the resource is missing or any step
        /// throws.
        /// </summary>
        private string ExtractEmbeddedScanner()
        {
            try
            {
                string tempDir = Path.Combine(Path.GetTempPath(), "PrilalioSecurity");
                if (!Directory.Exists(tempDir))
                    Directory.CreateDirectory(tempDir);

                string destPath = Path.Combine(tempDir, "Prilalio_Engine.exe");
                // An older copy is deleted first. If it is locked, the error is ignored here, but
                // then the FileStream below throws and the method returns null, so RunScanner
                // falls back to the bin folder.
                try
                {
                    if (File.Exists(destPath))
                        File.Delete(destPath);
                }
                catch { }

                var asm = Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream("PrilalioEngine.exe"))
                {
                    if (stream == null) return null;

                    using (var fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(fileStream);
                    }
                }
                return destPath;
            }
            catch { return null; }
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for clipboard,
        /// drag-and-drop and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new LauncherForm());
        }

        /// <summary>
        /// Returns true only if the current token is in the Administrators role. Under UAC an
        /// administrator's unelevated token reports false, so such a user is still sent through
        /// RestartAsAdmin.
        /// </summary>
        private bool IsRunAsAdmin()
        {
            try
            {
                System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
                return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The runas verb requires shell execution and asks for elevation; on success the new
        /// elevated copy runs and this process exits with code 0.
        /// </summary>
        private void RestartAsAdmin()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = Application.ExecutablePath;
                startInfo.Verb = "runas";
                Process.Start(startInfo);
                Environment.Exit(0);
            }
            catch
            {
                MessageBox.Show("This application requires Administrator privileges to run correctly.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(1);
            }
        }
    }
}
