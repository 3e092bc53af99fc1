/*
 * Valid when a hall of residence is given, or when none is given and PrivateResidence is exactly
 * "Yes".
 */
namespace FenleNor.PassengerApp.Services
{
	public class AcademicAccommodation
	{
		public string PrivateResidence { get; set; }
		public string HallOfResidence { get; set; }

		internal bool IsValid()
		{
			return (string.IsNullOrEmpty(HallOfResidence) && PrivateResidence == "Yes") || !string.IsNullOrEmpty(HallOfResidence);
		}
	}
}
