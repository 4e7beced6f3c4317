/*
 * Five text alignments with fixed values, Left zero through Natural four.
 */
using AppKit;
using Foundation;
using CoreGraphics;

namespace IxsaZa  
{
    public enum TextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2,
		Justified = 3,
		Natural = 4
	}
}
