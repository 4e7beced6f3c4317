/*
 * Looks up an environment variable of the process through NSProcessInfo, returning null when the
 * name is absent.
 */
using System;
using Foundation;

namespace IxsaZa
{
	public class System
	{
		public static string EnvironmentVariable(string name)
		{
			NSString key = new NSString(name);

			return NSProcessInfo.ProcessInfo.Environment.ContainsKey(key) ? (string)(NSString)NSProcessInfo.ProcessInfo.Environment[key] : null;
		}		
	}
}
