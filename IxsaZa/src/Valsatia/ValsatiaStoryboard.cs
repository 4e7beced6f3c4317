using Foundation;
using AppKit;
using ObjCRuntime;
using IxsaZa;

namespace Valsatia
{
}
