/*
 * Callback contract receiving a result typed R, which must implement Result.
 */
using System.Xml.XPath;

namespace Com.Google.Android.Gms.Common.Api {
	public interface ResultCallback<R> where R : Result
	{
		void onResult(R arg_Result_1);
	}
}
