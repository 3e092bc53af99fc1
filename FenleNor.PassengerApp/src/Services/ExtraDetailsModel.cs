/*
 * Holds the optional extra registration sections, each null until supplied. Terms counts as valid
 * only once accepted, and Student only with a non-empty student number.
 */
namespace FenleNor.PassengerApp.Services
{
    public class ExtraDetailsModel
    {
        public Student Student { get; set; }
        public AcademicAccommodation AcademicAccommodation { get; set; }
        public AccessibilityNeeds AccessibilityNeeds { get; set; }
        public Flight Flight { get; set; }
        public Terms Terms { get; set; }
    }
    public class Terms
    {
        public bool Accepted { get; set; }

        public bool IsValid()
        {
            return Accepted == true;
        }
    }
    public class Student
    {
        public string StudentNumber { get; set; }

        public bool IsValid()
        {
            return string.IsNullOrEmpty(StudentNumber) == false;
        }
    }
}
