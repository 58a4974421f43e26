using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using TALDAVEL.Framework.VCT.Helper;
using Xunit;

// The library logs to one file per day and MDBToVCT works in the program's folder: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TALDAVEL.Framework.VCT.Tests
{
    /// <summary>Copies of the test VCT in a fresh folder of their own.</summary>
    internal static class TestData
    {
        static TestData()
        {
            // GB2312 is the library's to register, when it loads.
            RuntimeHelpers.RunModuleConstructor(typeof(VCTIndexHelper).Module.ModuleHandle);
        }

        public static Encoding GB2312 { get { return Encoding.GetEncoding("gb2312"); } }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vcttests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string SampleText
        {
            get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "sample.vct"), GB2312); }
        }

        /// <summary>The test VCT, changed by edit, written as GB2312 into a new folder.</summary>
        public static string Vct(Func<string, string> edit = null, string name = "sample.vct")
        {
            string path = Path.Combine(NewFolder(), name);
            File.WriteAllText(path, edit == null ? SampleText : edit(SampleText), GB2312);
            return path;
        }

        public static string[] Lines(string path)
        {
            return File.ReadAllLines(path, GB2312);
        }
    }
}
