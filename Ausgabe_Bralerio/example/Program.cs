using System;
using System.IO;
using Ausgabe_Bralerio;

namespace Ausgabe_Bralerio.Example
{
    /// <summary>
    /// Writes the protocol of a measurement series as Protokoll_NR.pdf into the current folder and
    /// prints the rights of a user. Arguments: series number, user name.
    /// </summary>
    internal static class Program
    {
        private const string Con = "pooling=false;character set=UTF8;data source=localhost;user id=Bralerio_Admin;password=<db-password>;initial catalog=Bralerio.fdb;servertype=0";

        private static void Main(string[] args)
        {
            int mid = Convert.ToInt32(args[0]);
            string folder = Directory.GetCurrentDirectory();
            ISatz_fo satz = new TSatz_fo();
            satz.setzePath(folder);
            using (MemoryStream pdf = satz.Protokoll_Messerie_XML(mid, Con, 1, folder, args[1]))
                File.WriteAllBytes(Path.Combine(folder, "Protokoll_" + mid + ".pdf"), pdf.ToArray());
            Console.WriteLine("Protokoll_" + mid + ".pdf");
            foreach (string recht in satz.ermittelRechte(args[1], Con))
                Console.WriteLine(recht);
        }
    }
}
