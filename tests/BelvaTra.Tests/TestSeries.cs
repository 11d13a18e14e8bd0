/*
 * Creates and deletes a complete measurement series, keyed by its measure id, across the tables in
 * Tables. Add calls Remove first so it can be rerun over leftover rows. It then inserts one row
 * per table, mostly with sub-record ids of 1, which the export tests assert on. Remove deletes the
 * series from each table by the column paired with that table.
 */
using System;

namespace BelvaTra.Tests
{
    /// <summary>A measurement series with one worker, activity, location, local control, material, sample and file.</summary>
    public static class TestSeries
    {
        /// <summary>
        /// Each entry is table:column, where the column holds the series id to delete by.
        /// </summary>
        static readonly string[] Tables = { "ST_0000:ST_0001_MEASUREID", "ST_1000:ST_1001_MID", "BAS_1100:BAS_1102_PID", "ST_2000:ST_2001_MID",
            "ST_8000:ST_8001_MID", "ST_5000:ST_5001_MID", "ST_5800:ST_5801_MID", "ST_5100:ST_5101_MID", "ST_5400:ST_5401__MID",
            "ST_4000:ST_4001_MID", "ST_4100:ST_4101_MID", "ST_7000:ST_7001_MID", "ST_5300:ST_5301_MID", "ST_3000:ST_3001_MID",
            "ST_3100:ST_3101_MID", "ST_9000:ST_9001_MID", "ST_11000:ST_11001_MID", "ST_11100:ST_11101_MID", "ST_2500:ST_2501_MID" };

        public static void Add(int mid)
        {
            Remove(mid);
            // Later rows take their times as hour offsets from this one, so their order stays
            // fixed.
            DateTime day = new DateTime(2026, 3, 7, 8, 30, 0);
            Database.Execute("insert into ST_0000 values (?, 1, 1, ?, ?, 1)", mid, day, "EXPORT" + mid);
            Database.Execute("insert into ST_1000 values (?, ?, 25)", mid, mid);
            Database.Execute("insert into BAS_1100 values (?, 'Plant One', 276)", mid);
            // The description holds a line break: the workbook checks expect it kept, and the CSV
            // checks expect it as a space.
            Database.Execute("insert into ST_2000 values (?, 1, 'Hall A', ?, 'R1')", mid, "Line one\nLine two");
            Database.Execute("insert into ST_8000 values (?, 1, 7212, 40)", mid);
            Database.Execute("insert into ST_5000 values (?, 1, 1, ?)", mid, day.AddHours(1));
            Database.Execute("insert into ST_5800 values (?, 1, 1, ?)", mid, day.AddHours(2));
            Database.Execute("insert into ST_5100 values (?, 1, 'Report', 'Checked')", mid);
            Database.Execute("insert into ST_5400 values (?, 1, 1, 1)", mid);
            Database.Execute("insert into ST_4000 values (?, 1, 1, 1, 2.5, 0.3)", mid);
            Database.Execute("insert into ST_4100 values (?, 1, 1, 1, 1, 'Works')", mid);
            Database.Execute("insert into ST_7000 values (?, 1, 'Steel', '7439-89-6')", mid);
            Database.Execute("insert into ST_5300 values (?, 1, 1, 3.5)", mid);
            Database.Execute("insert into ST_3000 values (?, 1, 1, ?, 1, ?)", mid, day, day.AddHours(3));
            Database.Execute("insert into ST_3100 values (?, 1, 1, 1, NULL, 'Near the line')", mid);
            Database.Execute("insert into ST_9000 values (?, 1, 1, 1, 1, 0.42, 1)", mid);
            Database.Execute("insert into ST_11000 values (?, 1, 1, 1)", mid);
            Database.Execute("insert into ST_11100 values (?, 1, 1, 1, 1, ?, ?, 1, 'PM', 1, 12.5, 1, 1)", mid, day, day.AddHours(4));
            // The attached notes.txt holds the ASCII bytes of "attached notes", which the export
            // tests read back from disk.
            Database.Execute("insert into ST_2500 values (?, 1, 1, 'notes.txt', ?)", mid, System.Text.Encoding.ASCII.GetBytes("attached notes"));
        }

        public static void Remove(int mid)
        {
            foreach (string table in Tables)
            {
                string[] parts = table.Split(':');
                Database.Execute("delete from " + parts[0] + " where " + parts[1] + "=?", mid);
            }
        }
    }
}
