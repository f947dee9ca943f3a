/*
 * Exercises ScannerEngine.Run against temporary folders. One test starts a copy of /bin/sleep
 * named hl so the engine finds its folder, then checks the tagged output lines and the HTML
 * report. The other checks the paths with no game and with an invalid choice, and that the
 * launcher shows the engine's exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FenvaZo;
using Xunit;

// Mono's Windows Forms draws through libgdiplus, which crashes when two threads build forms at once
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenvaZo.Tests
{
    // one class, so that its tests never run beside each other: each counts the games that are running
    public class ScannerEngineTests
    {
        /// <summary>
        /// A GUID in "N" format makes each folder name unique between runs.
        /// </summary>
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "prilalio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Feeds the choice as one input line and returns the output split into non-empty lines.
        /// </summary>
        private static string[] RunEngine(string choice, string reportDir)
        {
            var output = new StringWriter();
            ScannerEngine.Run(new StringReader(choice + "\n"), output, reportDir);
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void AutomaticScanFindsTheCheatInTheRunningGamesFolder()
        {
            string gameDir = NewFolder(), reportDir = NewFolder();
            foreach (string module in new[] { "hw.dll", "a&b.dll", "opengl32.dll" })
                File.WriteAllText(Path.Combine(gameDir, module), "");
            // The copy runs as a process named hl, one of the names the engine searches for, and
            // its argument 60 keeps it alive while the scan runs.
            File.Copy("/bin/sleep", Path.Combine(gameDir, "hl"));
            string[] lines;
            using (Process game = Process.Start(new ProcessStartInfo(Path.Combine(gameDir, "hl"), "60") { UseShellExecute = false }))
            {
                try
                {
                    // Waits up to 5 seconds for the process to be listed before scanning.
                    Assert.True(SpinWait.SpinUntil(() => Process.GetProcessesByName("hl").Any(), 5000));
                    lines = RunEngine("1", reportDir);
                }
                finally { game.Kill(); game.WaitForExit(); }
            }

            // Skip(2) drops the two menu lines. The sort puts a&b.dll first, and the known clean
            // hw.dll gets only its [PRG] line.
            Assert.Equal(new[]
            {
                "[OTOMATIK] " + gameDir,
                "[PRG] 1|3|a&b.dll",
                "[BILGI] Veritabani Disi: a&b.dll",
                "[PRG] 2|3|hw.dll",
                "[PRG] 3|3|opengl32.dll",
                "[HILE] opengl32.dll : OpenGL32 Wallhack",
                "[SAF] HILE TESPIT EDILDI (1 adet)",
            }, lines.Skip(2).Take(7));
            string report = Directory.GetFiles(reportDir, "ScanReport_*.html").Single();
            Assert.Equal("Tarama Tamamlandi! Rapor: " + report, lines.Last());
            string html = File.ReadAllText(report);
            Assert.Contains("<li>opengl32.dll - OpenGL32 Wallhack</li>", html);
            Assert.Contains("<li>a&amp;b.dll</li>", html);
            // hw.dll is known clean, so the report leaves it out.
            Assert.DoesNotContain("hw.dll", html);
        }

        [Fact]
        public void NoGameOrAnInvalidChoiceEndsWithoutAReport()
        {
            string reportDir = NewFolder();
            // This holds only while no hl, cstrike or cs process is running, so the first test's
            // game must already have been killed.
            Assert.StartsWith("[HATA] Oyun bulunamadi!", RunEngine("1", reportDir).Last());
            Assert.Equal("Gecersiz secim: 2", RunEngine("2", reportDir).Last());
            Assert.Empty(Directory.GetFiles(reportDir));

            // the launcher's scan shows the engine's error, not a finished scan
            var form = new LauncherForm();
            LauncherFormTests.Field<NotifyIcon>(form, "trayIcon").Visible = false;
            IntPtr window = form.Handle; // as when the form is shown
            // The stage label is expected to show the engine's exit code 1 rather than a finished
            // scan.
            typeof(LauncherForm).GetMethod("RunScanner", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            Assert.Equal("Durum: Hata: Motor hata ile kapandi! (Kod: 1)", LauncherFormTests.Field<Label>(form, "lblStage").Text);
        }
    }
}
