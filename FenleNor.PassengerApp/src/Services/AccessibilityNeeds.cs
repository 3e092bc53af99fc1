/*
 * Holds free-text accessibility details; IsValid accepts every value, including null Details.
 */
namespace FenleNor.PassengerApp.Services
{
	public class AccessibilityNeeds
	{
		public string Details { get; set; }

		internal bool IsValid()
		{
			return true;
		}
	}
}
