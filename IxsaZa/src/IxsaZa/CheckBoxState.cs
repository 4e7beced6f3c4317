/*
 * Check box states whose values are cast from AppKit's cell state values.
 */
using AppKit;

namespace IxsaZa
{
	public enum CheckBoxState
	{
		Unchecked = (int)NSCellStateValue.Off,
		Checked = (int)NSCellStateValue.On,
		Mixed = (int)NSCellStateValue.Mixed
	}
}
