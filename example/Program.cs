/*
 * Picks one of three commands by the first argument and the argument count, hands the rest of the
 * arguments to a helper, and prints that helper's result or a derived path before returning 0.
 * Export is the only command that builds state before its helper runs: it loads a template VCT,
 * writes XZQDM and DK into its header, then passes it to MDBToVCT. A wrong verb or count prints
 * the usage text and returns 2; a bad number throws out of Main.
 */
using System;
using System.Globalization;
using System.IO;
using TALDAVEL.Framework.VCT.Entity;
using TALDAVEL.Framework.VCT.Helper;

namespace TALDAVEL.Framework.VCT.Example
{
    /// <summary>The library's one start: index, import and export a VCT from the command line.</summary>
    internal static class Program
    {
        private const string Usage = @"usage:
  index  <file.vct>
  import <file.vct> <outdir> <0|1|2> [newname]      (0 .mdb, 1 .gdb, 2 SDE: outdir is the connection string)
  export <file.mdb> <template.vct> <outdir> <xzqdm> <dk> [ffh]";

        private static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "index")
            {
                new VCTIndexHelper().CreateIdxByVCTFile(args[1], false);
                string full = Path.GetFullPath(args[1]);
                // The path is derived from the input name, not returned by the helper: for
                // data/a.vct it prints the absolute folder of data followed by a_idx.
                Console.WriteLine(Path.Combine(Path.GetDirectoryName(full), Path.GetFileNameWithoutExtension(full) + "_idx"));
                return 0;
            }
            if ((args.Length == 4 || args.Length == 5) && args[0] == "import")
            {
                VCTConvertGeodatabaseHelper helper = new VCTConvertGeodatabaseHelper();
                helper.RootPath = args[2];
                Console.WriteLine(helper.VCTConvertGeodatabse(args[1], int.Parse(args[3]), false, args.Length == 5));
                return 0;
            }
            if ((args.Length == 6 || args.Length == 7) && args[0] == "export")
            {
                VctVectorData data = new VCTFileConvertHelper().GetVctVectorData(args[2], true);
                data.VctHead.XZQDM = args[4];
                // The invariant culture makes "0.5" parse the same on every machine, whatever its
                // decimal separator.
                data.VctHead.DK = float.Parse(args[5], CultureInfo.InvariantCulture);
                MDBToVCTHelper helper = new MDBToVCTHelper();
                // CreateDirectory makes the folder when it is missing and returns it when it
                // exists, so RootPath is always an absolute path.
                helper.RootPath = Directory.CreateDirectory(args[3]).FullName;
                helper.MaxBSM = 1;
                Console.WriteLine(helper.MDBToVCT(args[1], data, args.Length == 7 ? args[6] : null));
                return 0;
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }
    }
}
