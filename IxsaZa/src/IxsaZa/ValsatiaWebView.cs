/*
 * Ways a web navigation can fail, and three navigation policy answers, Cancel zero.
 */
using Foundation;
using AppKit;

namespace IxsaZa
{
	public enum NavigationFailType
	{
		FailedNavigation,
		FailedProvisionalNavigation,
		WebViewContentProcessTerminated
	}

	public enum NavigationPolicy : long
	{
		Cancel = 0,
		Allow = 1,
		Download = 2
	}
}
