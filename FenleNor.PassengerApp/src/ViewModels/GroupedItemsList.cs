/*
 * Builds one headed group of booking view models for a grouped list, adding the items in the order
 * the sequence yields them.
 */
using System.Collections.Generic;
using Dralenix.App.Models;
using Dralenix.App.ViewModels.Booking;

namespace FenleNor.PassengerApp.ViewModels
{
    public class GroupedItemsList : GroupedList<MyBookingViewModel>
    {
        public GroupedItemsList(string heading, IEnumerable<MyBookingViewModel> collection)
        {
            Heading = heading;
            // A null collection throws here, and an empty one gives a group that has only its
            // heading.
            foreach (var item in collection)
            {
                Add(item);
            }
        }
    }
}
