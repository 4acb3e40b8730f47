/*
 * Result contract: any result object exposes its Status through getStatus.
 */
using System.Xml.XPath;

namespace Com.Google.Android.Gms.Common.Api {
	public interface Result
	{
		Status getStatus();
	}
}
