/*
 * Drives seat booking end to end for Robin on the app. A second rider, Sam, works straight on the
 * server's HTTP routes to fill or count tomorrow's 08:30 departure. MyBookings signs Robin in,
 * picks the bookable region and lands on the empty bookings list. FindTimes then fills in the
 * booking form and gets past the profile-photo request that Find times raises, so booking tests
 * call the two in that order. Sam logs in with a password for a bearer token, which SamBooks and
 * Booked use on the v2 booking routes. Assertions read the rendered screen text and the server's
 * log lines.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Booking a seat and my bookings. Forest Commuter's F1 can be booked: 8 seats a journey, bookings
    /// close 2 hours before departure; Lyndhurst Car Park (1900FR01) to Lymington Town Station (1900FR04) leaves at
    /// half past each hour from 06:30 to 21:30, and back at 5 past from 07:05 to 22:05. Robin owns a Day Rider.
    /// </summary>
    public class BookingTests
    {
        /// <summary>
        /// Midnight starting tomorrow; AddHours(8.5) on it gives the 08:30 departure that SamBooks
        /// and Booked target.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        /// <summary>
        /// Robin signs in with the SMS code, takes Forest Commuter and opens My bookings.
        /// </summary>
        static Phone MyBookings()
        {
            var phone = new Phone();
            phone.SignInWithCode();
            var screen = phone.Tap("Forest Commuter");
            // Each Service Updates alert is declined, and the loop goes on while the returned
            // screen still shows one.
            while (screen.Contains("*** alert: Service Updates"))
            {
                screen = DeviceScreen.Answer("No");
            }
            phone.Tap("Bookings");
            // Waiting for the empty-list text confirms Robin starts with no bookings before a test
            // adds any.
            phone.WaitFor("You have no bookings");
            return phone;
        }

        /// <summary>
        /// The booking form (BOOK), filled in for F1 from Lyndhurst to Lymington on the day (picked after FIRSTPICKED,
        /// when given); then Find times, and the photo the profile asks for. Returns the departures.
        /// </summary>
        static string FindTimes(Phone phone, DateTime? day = null, bool returning = false, DateTime? firstPicked = null)
        {
            phone.Tap("BOOK");
            phone.WaitFor("Select service: <F1>");
            // Dates are picked in order, firstPicked then day, and null ones are skipped; with
            // Tomorrow then Today the second pick is a real change back to today.
            foreach (var picked in new[] { firstPicked, day }.Where(d => d.HasValue))
            {
                DeviceScreen.Pick("OutboundDatePicker", picked.Value.ToString("yyyy-MM-dd"));
            }
            DeviceScreen.Pick("Select start location", "Lyndhurst");
            DeviceScreen.Pick("Select end location", "Lymington");
            if (returning)
            {
                // Toggling To turns on the return leg, and waiting for ReturnDatePicker makes sure
                // its fields exist before Find times.
                DeviceScreen.Toggle("To");
                phone.WaitFor("ReturnDatePicker");
            }
            phone.Tap("FIND TIMES");
            // Find times first asks for a completed profile; once a photo is chosen, the screen
            // after USE THIS PHOTO is the departure list that is returned.
            phone.WaitFor("Complete your profile");
            phone.Tap("Change photo");
            DeviceScreen.Answer("Choose a photo");
            return phone.Tap("USE THIS PHOTO");
        }

        /// <summary>
        /// Sam, signed in on another phone: a client of the server's own routes.
        /// </summary>
        static HttpClient Sam(Phone phone)
        {
            var http = new HttpClient { BaseAddress = new Uri(phone.Server.BaseUrl) };
            // Calls block on .Result. The login response's access_token becomes the default Bearer
            // header, so every later request from this client is made as Sam.
            var login = http.PostAsync("api/v1/account/login", Json("{\"username\":\"sam@passenger.example\",\"password\":\"Passw0rd!\"}")).Result;
            var token = JsonDocument.Parse(login.Content.ReadAsStringAsync().Result).RootElement.GetProperty("access_token").GetString();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return http;
        }

        static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        /// <summary>
        /// Sam books seats on tomorrow's 08:30.
        /// </summary>
        static bool SamBooks(Phone phone, int passengers)
        {
            using var http = Sam(phone);
            return http.PostAsync("api/v2/bookings", Json($"{{\"bookings\":[{{\"date\":\"{Tomorrow.AddHours(8.5):yyyy-MM-ddTHH:mm:ss}\",\"pickupAtcocode\":\"1900FR01\","
                + $"\"dropoffAtcocode\":\"1900FR04\",\"direction\":\"Outbound\",\"lineId\":201,\"passengers\":{passengers}}}]}}")).Result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Seats booked on tomorrow's 08:30, as the server counts them.
        /// </summary>
        static int Booked(Phone phone)
        {
            using var http = Sam(phone);
            // Reads tomorrow's departures between the two stops, takes the first whose time
            // formats as 08:30 and returns its bookingOptions.bookings count; First throws if no
            // 08:30 is listed.
            var times = JsonDocument.Parse(http.GetStringAsync($"api/v2/lines/201/booking-times?date={Tomorrow:yyyy-MM-dd}&pickup=1900FR01&dropoff=1900FR04").Result);
            return times.RootElement.GetProperty("items").EnumerateArray()
                .First(d => d.GetProperty("departureTime").GetDateTime().ToString("HH:mm") == "08:30")
                .GetProperty("bookingOptions").GetProperty("bookings").GetInt32();
        }

        [Fact]
        public void BookASeat_OutAndBack_ChoosesTimesAndTickets_ThenConfirmsToTheReviewOrder()
        {
            using var phone = MyBookings();

            var screen = FindTimes(phone, Tomorrow, returning: true);
            Assert.Contains("# Tomorrow", screen);
            Assert.Contains("08:30 | 08:30 | Lyndhurst Car Park | Lyndhurst, Stop A | [2 stops] | 09:00 | Lymington Town Station", screen);

            // Picking the outbound 08:30 moves on to the return list, where 17:05 runs the same
            // stops in reverse.
            phone.Tap("08:30");
            screen = phone.WaitFor("Return journey");
            Assert.Contains("17:05 | 17:05 | Lymington Town Station | Lymington, Stop D | [2 stops] | 17:35 | Lyndhurst Car Park", screen);

            phone.Tap("17:05");
            // The outbound leg offers Robin's Day Rider, and using it needs no payment.
            phone.WaitFor("Day Rider - Adult | Ticket ID: DAYROBIN01 | [Use ticket]");
            phone.Tap("Use ticket");
            phone.Tap("NEXT");
            phone.WaitFor("Return journey");
            // The return leg is paid instead: one tap on plus sets one adult single at £2.60.
            phone.Tap("Buy a ticket");
            screen = phone.Tap("plus");
            Assert.Contains("Adult | £2.60 | [image minus] | 1 | [image plus]", screen);
            screen = phone.Tap("NEXT");
            // The summary gives each leg its long-form date, time, passenger count and line, with
            // the ticket used under each.
            Assert.Contains($"Outbound | {Tomorrow:dddd dd MMMM yyyy} 08:30 | 1 | F1", screen);
            Assert.Contains("Day Rider - Adult | Ticket ID: DAYROBIN01", screen);
            Assert.Contains($"Inbound | {Tomorrow:dddd dd MMMM yyyy} 17:05 | 1 | F1", screen);
            Assert.Contains("Single - Adult | £2.60", screen);

            phone.Tap("MAKE PAYMENT");
            screen = phone.WaitFor("Review order");
            Assert.Contains("Single (Adult) | x1 | £2.60", screen);
            // The server must log one booking per leg, with the return's stops swapped.
            Assert.Contains(phone.Server.Log, l => Regex.IsMatch(l, @"Booking \d+: 1 on F1 .* 08:30 1900FR01 -> 1900FR04"));
            Assert.Contains(phone.Server.Log, l => Regex.IsMatch(l, @"Booking \d+: 1 on F1 .* 17:05 1900FR04 -> 1900FR01"));
        }

        [Fact]
        public void MyBookings_ListsTheBooking_AndCancellingItFreesTheSeat()
        {
            using var phone = MyBookings();
            FindTimes(phone, Tomorrow);
            phone.Tap("08:30");
            phone.WaitFor("Use ticket");
            phone.Tap("Use ticket");
            phone.Tap("NEXT");
            // With the Day Rider covering the only leg, the booking confirms without a payment
            // step.
            phone.Tap("CONFIRM BOOKING");

            var screen = phone.WaitFor("Scheduled bookings");
            Assert.Contains("F1 | Ref: ", screen);
            Assert.Contains($"| {Tomorrow:ddd dd MMM yyyy} | OUT | 08:30 | Lyndhurst Car Park | Lyndhurst, Stop A | 09:00 | Lymington Town Station | Lymington, Stop D | [CANCEL] | [VIEW]", screen);
            // The server must now count one seat taken on the 08:30.
            Assert.Equal(1, Booked(phone));

            // VIEW opens the booked journey: the booking, its stops and the route on the map.
            phone.Tap("VIEW");
            screen = phone.WaitFor("4. Lymington Town Station");
            Assert.Contains("[Your booking ", screen);
            Assert.Contains("Ref: ", screen);
            Assert.Contains("1. Lyndhurst Car Park", screen);
            Assert.Contains("map: 1 route lines", screen);
            DeviceScreen.Back();
            phone.WaitFor("Scheduled bookings");

            // Cancelling asks for confirmation first. Afterwards the row reads CANCELLED with no
            // CANCEL button, and the server count drops back to 0.
            phone.Tap("CANCEL");
            phone.WaitFor("Are you sure you want to cancel this booking?");
            phone.Tap("YES");
            screen = phone.WaitFor("CANCELLED");
            Assert.Contains("| 09:00 | Lymington Town Station | Lymington, Stop D | CANCELLED", screen);
            Assert.DoesNotContain("[CANCEL]", screen);
            Assert.Equal(0, Booked(phone));
        }

        [Fact]
        public void FullyBookedDeparture_ShowsTheFullCard_AndRegistersInterestInMoreSeats()
        {
            using var phone = MyBookings();
            // Sam takes all 8 seats, so the 08:30 shows as full while 09:30 stays bookable.
            Assert.True(SamBooks(phone, 8));

            var screen = FindTimes(phone, Tomorrow);
            Assert.Contains("08:30 | Fully booked | Register interest | 08:30 | Lyndhurst Car Park", screen);
            Assert.Contains("09:30 | 09:30 | Lyndhurst Car Park", screen);

            screen = phone.Tap("Fully booked");
            Assert.Contains("Thank you. We will let you know if more seats become available.", screen);
            // Tapping Fully booked logs an extra-capacity request in Robin's name and leaves the
            // times list on screen.
            Assert.Contains(phone.Server.Log, l => l.Contains("Request Extra Capacity from Robin Rider"));
            Assert.Contains("# Tomorrow", screen);
        }

        [Fact]
        public void SeatsTakenBeforeConfirming_TheBookingIsRefusedWithTheServersReason()
        {
            using var phone = MyBookings();
            FindTimes(phone, Tomorrow);
            phone.Tap("08:30");
            phone.WaitFor("Use ticket");
            phone.Tap("Use ticket");
            phone.Tap("NEXT");
            phone.WaitFor("CONFIRM BOOKING");

            // Sam fills the journey while Robin waits on the summary. The refused extra seat shows
            // the limit of 8 is applied by the server.
            Assert.True(SamBooks(phone, 8));
            Assert.False(SamBooks(phone, 1));
            // Robin's confirmation is then refused with the server's reason, and the app stays on
            // the booking summary.
            var screen = phone.Tap("CONFIRM BOOKING");

            Assert.Contains("*** alert: Booking not confirmed", screen);
            Assert.Contains("The 08:30 is full", screen);
            Assert.Contains("# Booking summary", screen);
        }

        [Fact]
        public void TodaysDepartures_LeaveNoSoonerThanTheHoursBeforeBooking()
        {
            using var phone = MyBookings();
            // Two hours from now is the booking cut-off for today's departures.
            var earliest = DateTime.Now.AddHours(2);

            // Today picked again on the date picker (its midnight) still takes a same-day return.
            var screen = FindTimes(phone, DateTime.Today, returning: true, firstPicked: Tomorrow);

            // Each numbered row's first HH:mm is parsed and placed on today's date.
            var listed = Regex.Matches(screen, @"^\d+\. (\d\d:\d\d) \|", RegexOptions.Multiline)
                .Select(m => DateTime.Today + TimeSpan.ParseExact(m.Groups[1].Value, "hh\\:mm", CultureInfo.InvariantCulture)).ToList();
            // The 16 outbound departures, 06:30 to 21:30, one each hour.
            var timetable = Enumerable.Range(0, 16).Select(h => DateTime.Today.AddHours(6.5 + h)).ToList();
            // A departure within a minute of the limit may fall either side of it while the page loads.
            Assert.All(listed, t => Assert.True(t > earliest.AddMinutes(-1), $"{t:HH:mm} is listed"));
            Assert.All(timetable.Where(t => t > earliest.AddMinutes(1)), t => Assert.Contains(t, listed));
            // After about 19:29 nothing is left, and the page must say so rather than show an
            // empty list.
            if (listed.Count == 0)
            {
                Assert.Contains("There are no departures to show.", screen);
            }
        }
    }
}
