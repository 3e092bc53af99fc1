/*
 * Checks the default launch: the New Forest NMT landing page with its Login, Register and Skip
 * buttons, and the regions listed after Skip.
 */
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheLandingPage()
        {
            using var phone = new Phone();

            Assert.Contains("New Forest NMT", phone.Screen);
            Assert.Contains("[Login]", phone.Screen);
            Assert.Contains("[Register]", phone.Screen);
            Assert.Contains("[Skip]", phone.Screen);
        }

        [Fact]
        public void Skip_ListsTheRegionsOfTheConfiguredType()
        {
            using var phone = new Phone();

            var screen = phone.Tap("Skip");

            Assert.Contains("Waterside Commuter", screen);
            Assert.Contains("Coastal Commuter", screen);
            // Forest Schools is left out here. It does show when RegionTests relaunches with
            // NewForestNMTEnum alone.
            Assert.DoesNotContain("Forest Schools", screen);
        }
    }
}
