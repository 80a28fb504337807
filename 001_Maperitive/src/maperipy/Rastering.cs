using System.CodeDom.Compiler;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Rasters;
using Brejc.Geometry;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
[MaperipyDocsIgnore]
public static class Rastering
{
}
}
