/*
 * Alert styles with fixed values; Warning is zero though listed second.
 */
using AppKit;
using Foundation;

namespace Valsatia.Dialogs
{
	public enum MessageBoxStyle : ulong
    {
        Informational = 1,
        Warning = 0,
        Critical = 2
    }
}
