/*
 * Tests TSatz_fo from Ausgabe_Bralerio against a database: each fact seeds rows through TestSeries
 * and Database.Execute, calls the component, and checks what comes back. xUnit disposes the class
 * after every fact, so Dispose removes series 9250 and the EXPORTER and READER role rows, and
 * facts don't see each other's data. Protocol turns the returned PDF into text with the external
 * pdftotext tool, which must be findable on the path. Several facts compare
 * Database.OpenConnections before and after the call, so that a connection the component leaves
 * open fails the test.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ausgabe_Bralerio;
using Xunit;

namespace BelvaTra.Tests
{
    /// <summary>The protocol PDF of a series and the rights of a user.</summary>
    public class AusgabeTests : IDisposable
    {
        public void Dispose()
        {
            TestSeries.Remove(9250);
            Database.Execute("delete from USERSINROLES where USERNAME='exportuser'");
            Database.Execute("delete from ROLES where ROLENAME in ('EXPORTER', 'READER')");
        }

        /// <summary>
        /// The protocol's text (pdftotext), with the FO file in folder (setzePath) and the series'
        /// files in folder/files.
        /// </summary>
        static string Protocol(int mid, string user, string folder)
        {
            // Created before the call, so the folder handed to Protokoll_Messerie_XML for the
            // series' files exists.
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            ISatz_fo satz = new TSatz_fo();
            satz.setzePath(folder);
            MemoryStream pdf = satz.Protokoll_Messerie_XML(mid, Database.Con, 1, Path.Combine(folder, "files"), user);

            // Requires the stream to come back at position 0, so a caller that reads it directly
            // gets the whole PDF; ToArray below copies every byte whatever the position.
            Assert.Equal(0, pdf.Position);
            string file = Path.Combine(folder, "read.pdf");
            File.WriteAllBytes(file, pdf.ToArray());
            // The trailing "-" makes pdftotext write the text to standard output, which is read to
            // the end before the process is disposed.
            ProcessStartInfo start = new ProcessStartInfo("pdftotext", "\"" + file + "\" -");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process pdftotext = Process.Start(start))
                return pdftotext.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// The GUID in the name gives each test run its own temp folder, which all facts of this
        /// class share.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "ausgabe-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ProtocolShowsTheSeriesItsMeasuredValuesAndFiles()
        {
            TestSeries.Add(9250);
            // Clearing the study id and adding a file row named empty.txt with a NULL last column
            // test how the protocol handles missing values; empty.txt must still be written, with
            // zero length.
            Database.Execute("update ST_0000 set ST_0004_STUDYID=NULL where ST_0001_MEASUREID=9250");
            Database.Execute("insert into ST_2500 values (9250, 2, 1, 'empty.txt', NULL)");
            int open = Database.OpenConnections();

            string text = Protocol(9250, "Tester & Co", Folder);

            Assert.Equal(open, Database.OpenConnections());

            Assert.Contains("Measure ID 9250", text);
            Assert.Contains("Tester & Co", text);
            Assert.Contains("EXPORT9250", text);
            Assert.Contains("2026/03/07", text);
            Assert.Contains("Manufacturing", text);
            Assert.Contains("12.5", text);
            Assert.Contains("mg/m3", text);
            Assert.Contains("notes.txt", text);
            Assert.Equal("attached notes", File.ReadAllText(Path.Combine(Folder, "files", "notes.txt")));
            Assert.Contains("empty.txt", text);
            Assert.Equal(0, new FileInfo(Path.Combine(Folder, "files", "empty.txt")).Length);
            Assert.True(File.Exists(Path.Combine(Folder, "Protokoll_9250.fo")));
        }

        [Fact]
        public void ProtocolOfAnUnknownSeriesShowsDashes()
        {
            // Removing 9251 first makes sure the series is unknown, so its fields fall back to
            // dashes. At least six lines holding only "-" are expected.
            TestSeries.Remove(9251);

            string text = Protocol(9251, "Tester", Folder);

            Assert.Contains("Measure ID 9251", text);
            Assert.Contains("Internal code", text);
            Assert.DoesNotContain("mg/m3", text);
            Assert.DoesNotContain("EXPORT", text);
            Assert.True(text.Split('\n').Count(line => line.Trim() == "-") >= 6, text);
        }

        [Fact]
        public void RightsAreTheApplicationsOfTheUsersRole()
        {
            // EXPORTER maps to two applications, while READER's Viewer must not appear for
            // exportuser.
            Database.Execute("insert into USERSINROLES values ('exportuser', 'EXPORTER')");
            Database.Execute("insert into ROLES values ('EXPORTER', 'BelvaTra')");
            Database.Execute("insert into ROLES values ('EXPORTER', 'Ausgabe')");
            Database.Execute("insert into ROLES values ('READER', 'Viewer')");
            ISatz_fo satz = new TSatz_fo();
            int open = Database.OpenConnections();

            ArrayList rights = satz.ermittelRechte("exportuser", Database.Con);
            // Sorted, so the comparison doesn't depend on the order in which the rights come back.
            rights.Sort();

            Assert.Equal(new object[] { "Ausgabe", "BelvaTra" }, rights.ToArray());
            // A user with no role must give an empty list.
            Assert.Empty(satz.ermittelRechte("nobody", Database.Con));
            Assert.Equal(open, Database.OpenConnections());
        }
    }
}
