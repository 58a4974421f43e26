using System.Runtime.CompilerServices;
using System.Text;

namespace TALDAVEL.Framework.VCT.Helper
{
    /// <summary>
    /// GB2312 is a code-page encoding: .NET has it once the code-pages provider is registered,
    /// which happens here when the library is loaded, so no caller has to.
    /// </summary>
    internal static class EncodingRegistration
    {
        [ModuleInitializer]
        internal static void Register()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
