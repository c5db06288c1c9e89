// Part of the stand-ins in stubs/: runs the Debian programs that the Aspose.Pdf stand-in hands its work to.
using System;
using System.Diagnostics;
using System.IO;

namespace Aspose.Pdf
{
    internal sealed class TempDir : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TempDir()
        {
            Directory.CreateDirectory(Folder);
        }

        public string File(string name)
        {
            return Path.Combine(Folder, name);
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); }
            catch (IOException) { }
        }
    }

    internal static class Tools
    {
        /// <summary>
        /// Runs the program and waits for it. A non-zero exit code throws with what it wrote to
        /// standard error.
        /// </summary>
        public static void Run(string program, string arguments)
        {
            using (Process proc = new Process())
            {
                proc.StartInfo = new ProcessStartInfo(program, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                proc.Start();
                var error = proc.StandardError.ReadToEndAsync();
                proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed: " + error.Result);
            }
        }

        /// <summary>
        /// The PDF's text layer, as Debian's pdftotext reads it.
        /// </summary>
        public static string PdfText(string pdf)
        {
            using (TempDir tmp = new TempDir())
            {
                string txt = tmp.File("text.txt");
                Run("pdftotext", "-enc UTF-8 " + Quote(pdf) + " " + Quote(txt));
                return System.IO.File.ReadAllText(txt, System.Text.Encoding.UTF8);
            }
        }

        public static string Quote(string arg)
        {
            return "\"" + arg + "\"";
        }

        /// <summary>
        /// Converts a copy of the file with LibreOffice headless, in a profile of its own, and
        /// returns the result. `target` is LibreOffice's "ext" or "ext:Filter name".
        /// </summary>
        public static byte[] Office(string fn, string target, string infilter)
        {
            using (TempDir tmp = new TempDir())
            {
                string input = tmp.File(Path.GetFileName(fn));
                System.IO.File.Copy(fn, input);
                Run("soffice", "--headless --norestore " + Quote("-env:UserInstallation=file://" + tmp.File("profile"))
                    + (infilter == null ? "" : " " + Quote("--infilter=" + infilter))
                    + " --convert-to " + Quote(target) + " --outdir " + Quote(tmp.Folder) + " " + Quote(input));
                string output = tmp.File(Path.GetFileNameWithoutExtension(fn) + "." + target.Split(':')[0]);
                if (!System.IO.File.Exists(output))
                    throw new InvalidOperationException("LibreOffice could not convert " + fn);
                return System.IO.File.ReadAllBytes(output);
            }
        }
    }
}
