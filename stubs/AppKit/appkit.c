/* Stand-in for the two AppKit C functions Canvas.cs imports. A renderer is not rebuilt: they
 * draw nothing. */
typedef struct { double x, y, width, height; } CGRect;

void NSSetFocusRingStyle(unsigned long placement)
{
	(void)placement;
}

void NSRectFill(CGRect rect)
{
	(void)rect;
}
