using Foundation;
using AppKit;
using ObjCRuntime;
using Valsatia.Arguments;

namespace IxsaZa
{	    
	/// <summary>
	/// Success is zero, so an unset reply reads as Success.
	/// </summary>
	public enum ApplicationReply : ulong
	{
		Success = 0,
		Cancel = 1,
		Failure = 2
	}
	
	public enum ApplicationAppearance
	{
		SystemDefault,
		Dark,
		Light
    }
}
