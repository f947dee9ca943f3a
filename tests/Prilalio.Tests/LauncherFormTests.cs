using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenvaZo;
using Xunit;

namespace FenvaZo.Tests
{
    public class LauncherFormTests
    {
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
            tray.Visible = false;
        }
    }
}
