/*
 * Runs CreateResource.exe under Mono as a separate process and checks what it leaves behind. xUnit
 * builds a fresh instance per test, so the constructor gives each test its own random temp
 * directory with an empty "out" folder and a three-entry resx, and Dispose deletes that directory.
 * The single argument packs five '?'-separated fields: resx path, output folder, mode, culture and
 * version. Read mode must compile every entry into "out" and change the System.Drawing version in
 * the resx; Write mode or a missing resx must leave both untouched.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Xml;
using Xunit;

namespace CreateResource.Tests
{
    public class ProgramTests : IDisposable
    {
        const string DrawingName = "System.Drawing, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        const string FormsName = "System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string resx;
        readonly string original;

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            resx = Path.Combine(dir, "Strings.resx");
            // The Origin entry's type names the System.Drawing alias, which resolves through the
            // assembly element, so it compiles to a Point.
            original = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n"
                + "  <resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>\n"
                + "  <resheader name=\"reader\"><value>System.Resources.ResXResourceReader, " + FormsName + "</value></resheader>\n"
                + "  <resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, " + FormsName + "</value></resheader>\n"
                + "  <assembly alias=\"System.Drawing\" name=\"" + string.Format(DrawingName, "4.0.0.0") + "\" />\n"
                + "  <assembly alias=\"System.Windows.Forms\" name=\"" + FormsName + "\" />\n"
                + "  <data name=\"Hello\"><value>Hallo</value></data>\n"
                + "  <data name=\"Bye\"><value>Tschuess</value></data>\n"
                + "  <data name=\"Origin\" type=\"System.Drawing.Point, System.Drawing\"><value>3, 4</value></data>\n"
                + "</root>\n";
            File.WriteAllText(resx, original);
        }

        public void Dispose() => Directory.Delete(dir, true);

        void Run(string argument)
        {
            // The whole packed argument is quoted as one argument, and the relative paths inside
            // it resolve against the temp working directory.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CreateResource.exe") + "\" \"" + argument + "\"")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
                // A nonzero exit fails the test, so the program must exit with 0 even for a
                // missing resx.
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void ReadRewritesDrawingReferenceAndCompilesEveryEntry()
        {
            Run("Strings.resx?out?Read?zh-CN?1.0");

            var entries = new Hashtable();
            // The output name is culture then version then ".resources", taken from the fourth and
            // fifth fields.
            using (var reader = new ResourceReader(Path.Combine(dir, "out", "zh-CN.1.0.resources")))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    // Hashtable.Add throws on a repeated key, so a duplicate entry name fails the
                    // test.
                    entries.Add(entry.Key, entry.Value);
                }
            }
            Assert.Equal(3, entries.Count);
            Assert.Equal("Hallo", entries["Hello"]);
            Assert.Equal("Tschuess", entries["Bye"]);
            Assert.Equal(new Point(3, 4), entries["Origin"]);

            var doc = new XmlDocument();
            doc.Load(resx);
            var names = doc.SelectNodes("root/assembly/@name");
            // Assembly nodes come back in document order, so index 0 is System.Drawing.
            Assert.Equal(string.Format(DrawingName, "2.0.0.0"), names[0].Value);
            Assert.Equal(FormsName, names[1].Value);
        }

        [Theory]
        [InlineData("Strings.resx?out?Write?zh-CN?1.0")]
        [InlineData("Missing.resx?out?Read?zh-CN?1.0")]
        public void OtherExecuteOrMissingResxWritesNothing(string argument)
        {
            Run(argument);

            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "out")));
            // The text is compared exactly, so even a whitespace-only rewrite of the resx fails.
            Assert.Equal(original, File.ReadAllText(resx));
        }
    }
}
