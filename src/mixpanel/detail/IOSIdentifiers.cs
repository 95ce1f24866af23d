/*
 * Holds one static read-only flag, set to false, for mixpanel's iOS IFA option.
 */
namespace mixpanel.detail
{
	public class IOSIdentifiers
	{
		public static readonly bool MIXPANEL_USE_IOS_IFA_ENABLED = false;
	}
}
