/*
 * Runs one automatic scan of the folder of a running game process. It reads a menu choice and
 * continues only on "1". It then lists every file under that folder with a module extension and
 * looks up each file name in an embedded database. Each step is written to the output as a tagged
 * line ([OTOMATIK], [PRG], [BILGI], [HILE], [SAF]) that the launcher parses. It ends by writing a
 * timestamped HTML report and returns 0, or returns 1 without a report when the choice is invalid
 * or no game is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace FenvaZo
{
    public static class ScannerEngine
    {
        /// <summary>
        /// Names are passed to Process.GetProcessesByName, so they carry no extension; the first
        /// name whose process has a readable main module decides the folder.
        /// </summary>
        private static readonly string[] gameProcs = { "hl", "cstrike", "cs" };
        /// <summary>
        /// Extensions are compared after lowercasing, so each entry here must be lowercase.
        /// </summary>
        private static readonly string[] moduleExts = { ".dll", ".exe", ".asi" };

        /// <summary>
        /// The report lands in the working directory.
        /// </summary>
        static int Main()
        {
            return Run(Console.In, Console.Out, Environment.CurrentDirectory);
        }

        public static int Run(TextReader input, TextWriter output, string reportDir)
        {
            output.WriteLine("Prilalio Engine v5.0");
            output.WriteLine("Secim yapin (1 = Otomatik Tarama):");
            string choice = input.ReadLine();
            // ReadLine gives null at end of input; trimming accepts " 1 ", and any other text
            // stops before scanning.
            if (choice == null || choice.Trim() != "1")
            {
                output.WriteLine("Gecersiz secim: " + choice);
                return 1;
            }

            string gameDir = FindGameFolder();
            if (gameDir == null)
            {
                output.WriteLine("[HATA] Oyun bulunamadi! Once Counter-Strike 1.6'yi baslatin.");
                return 1;
            }
            output.WriteLine("[OTOMATIK] " + gameDir);

            Dictionary<string, string> db = LoadDatabase();
            // Paths become relative to the game folder, e.g. /g/cstrike/x.dll becomes
            // cstrike/x.dll, and the case-insensitive sort fixes the order in which progress lines
            // appear.
            List<string> modules = Directory.GetFiles(gameDir, "*", SearchOption.AllDirectories)
                                            .Where(f => moduleExts.Contains(Path.GetExtension(f).ToLowerInvariant()))
                                            .Select(f => f.Substring(gameDir.Length).TrimStart(Path.DirectorySeparatorChar))
                                            .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                                            .ToList();

            var findings = new List<KeyValuePair<string, string>>();
            var unknown = new List<string>();
            for (int i = 0; i < modules.Count; i++)
            {
                string module = modules[i];
                // The counter is 1-based, so "[PRG] 1|4|..." lets the launcher show 25 percent.
                output.WriteLine("[PRG] " + (i + 1) + "|" + modules.Count + "|" + module);
                string cheat;
                // Only the file name is looked up, case-insensitively, so cstrike/dlls/HW.DLL
                // matches an entry hw.dll. A missing entry makes the module unknown, a non-null
                // value is a cheat finding, and a null value (a known clean module) prints nothing
                // more and stays out of the report.
                if (!db.TryGetValue(Path.GetFileName(module), out cheat))
                {
                    unknown.Add(module);
                    output.WriteLine("[BILGI] Veritabani Disi: " + module);
                }
                else if (cheat != null)
                {
                    findings.Add(new KeyValuePair<string, string>(module, cheat));
                    output.WriteLine("[HILE] " + module + " : " + cheat);
                }
            }

            string verdict = findings.Count == 0 ? "TEMIZ" : "HILE TESPIT EDILDI (" + findings.Count + " adet)";
            output.WriteLine("[SAF] " + verdict);

            DateTime now = DateTime.Now;
            // The name carries the time to the second, e.g. ScanReport_20240101_120000.html.
            string reportPath = Path.Combine(reportDir, "ScanReport_" + now.ToString("yyyyMMdd_HHmmss") + ".html");
            File.WriteAllText(reportPath, BuildReport(now, gameDir, modules.Count, findings, unknown, verdict), Encoding.UTF8);
            output.WriteLine("Tarama Tamamlandi! Rapor: " + reportPath);
            return 0;
        }

        /// <summary>
        /// MainModule can throw for a process that cannot be read or has exited; the exception is
        /// swallowed and the next process is tried, and null means none succeeded.
        /// </summary>
        private static string FindGameFolder()
        {
            foreach (string name in gameProcs)
            {
                foreach (Process proc in Process.GetProcessesByName(name))
                {
                    try { return Path.GetDirectoryName(proc.MainModule.FileName); } catch { }
                }
            }
            return null;
        }

        // dosya adi -> hilenin adi; oyunun kendi modullerinde null
        private static Dictionary<string, string> LoadDatabase()
        {
            // Keys compare case-insensitively, matching the lookup by file name in Run.
            var db = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Database.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split('|');
                    // Lines starting with # and lines without a pipe are skipped.
                    if (line.StartsWith("#") || parts.Length < 2) continue;
                    // A line name|HILE|label maps name to label, any other second field maps it to
                    // null, and a later line for the same name overwrites an earlier one.
                    db[parts[0].Trim()] = parts[1].Trim() == "HILE" ? parts[2].Trim() : null;
                }
            }
            return db;
        }

        /// <summary>
        /// Only findings and unknown modules are listed, so clean modules appear only in the
        /// scanned count; every path and name goes through HtmlEncode, so a&amp;b.dll is written as
        /// a&amp;amp;b.dll.
        /// </summary>
        private static string BuildReport(DateTime time, string gameDir, int scanned, List<KeyValuePair<string, string>> findings, List<string> unknown, string verdict)
        {
            var html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Prilalio Tarama Raporu</title></head><body>");
            html.AppendLine("<h1>Prilalio Tarama Raporu</h1>");
            html.AppendLine("<p>Zaman: " + time.ToString("yyyy-MM-dd HH:mm:ss") + "</p>");
            html.AppendLine("<p>Oyun klasoru: " + WebUtility.HtmlEncode(gameDir) + "</p>");
            html.AppendLine("<p>Taranan modul: " + scanned + "</p>");
            html.AppendLine("<h2>Bulunan hileler</h2><ul>");
            foreach (var finding in findings)
                html.AppendLine("<li>" + WebUtility.HtmlEncode(finding.Key) + " - " + WebUtility.HtmlEncode(finding.Value) + "</li>");
            html.AppendLine("</ul><h2>Veritabani disi moduller</h2><ul>");
            foreach (string module in unknown)
                html.AppendLine("<li>" + WebUtility.HtmlEncode(module) + "</li>");
            html.AppendLine("</ul><h2>Sonuc: " + WebUtility.HtmlEncode(verdict) + "</h2>");
            html.AppendLine("</body></html>");
            return html.ToString();
        }
    }
}
