/*
 * Checks LauncherForm through reflection on its private fields and methods: the initial state of a
 * new form, and how ParseOutput turns each engine output line into stage, progress and file label
 * text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenvaZo;
using Xunit;

namespace FenvaZo.Tests
{
    public class LauncherFormTests
    {
        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null and the
        /// call fail with NullReferenceException. ScannerEngineTests uses it too.
        /// </summary>
        internal static T Field<T>(LauncherForm form, string name)
        {
            return (T)typeof(LauncherForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void StartShowsTheReadyFormWithLogoAndTray()
        {
            // as Main creates it; the tests run as root, the Administrator of Mono on Linux
            var form = new LauncherForm();

            Assert.Equal("Prilalio Tarama", form.Text);
            Assert.Equal("TARAMAYI BASLAT", Field<Button>(form, "btnScan").Text);
            Assert.Equal("Durum: Hazir...", Field<Label>(form, "lblStage").Text);
            Assert.Equal("Dosya: -", Field<Label>(form, "lblFile").Text);
            Assert.Equal("Gecen Sure: 00:00:00", Field<Label>(form, "lblTime").Text);
            Assert.Contains(form.Controls.OfType<Button>(), b => b.Text == "?");
            Assert.NotNull(Field<PictureBox>(form, "pbLogo").Image);
            var tray = Field<NotifyIcon>(form, "trayIcon");
            Assert.Equal(new[] { "Goster", "Cikis" }, tray.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            // Hides the tray icon so it does not remain in the notification area after the test.
            tray.Visible = false;
        }

        [Fact]
        public void ParseOutputTurnsEngineLinesIntoStageProgressAndFile()
        {
            var form = new LauncherForm();
            Field<NotifyIcon>(form, "trayIcon").Visible = false;
            MethodInfo parse = typeof(LauncherForm).GetMethod("ParseOutput", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each call passes one line to ParseOutput and asserts all three controls. Values a
            // line does not touch carry over from earlier calls, which is why progress stays 25
            // after the [BILGI] and [SAF] lines.
            Action<string, string, int, string> check = (line, stage, progress, file) =>
            {
                parse.Invoke(form, new object[] { line });
                Assert.Equal("Durum: " + stage, Field<Label>(form, "lblStage").Text);
                Assert.Equal(progress, Field<ProgressBar>(form, "pbScan").Value);
                Assert.Equal("Dosya: " + file, Field<Label>(form, "lblFile").Text);
            };

            check("[OTOMATIK] /oyun/cs16", "Oyun Tespit Edildi!", 0, "/oyun/cs16");
            // 1 of 4 modules gives 1 * 100 / 4 = 25.
            check("[PRG] 1|4|cstrike/dlls/mp.dll", "Dosyalar Taraniyor...", 25, "cstrike/dlls/mp.dll");
            check("[BILGI] Veritabani Disi: cstrike/addons/x.dll", "Inceleniyor...", 25, "Veritabani Disi: cstrike/addons/x.dll");
            check("[SAF] TEMIZ", "TEMIZ", 25, "Degerlendiriliyor...");
            // The completion line sets progress to 100 whatever it was before.
            check("Tarama Tamamlandi! Rapor: /oyun/ScanReport_1.html", "Tamamlandi!", 100, "Tarama Bitti.");
        }
    }
}
