/*
 * Result contract whose only member, getStatus, returns a Status; ResultCallback uses it as its
 * type constraint.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Com.Google.Android.Gms.Common.Api.Status getStatus();
	}
}
