/*
 * Plain data holder that pairs a list of region strings with the DateTime they were saved.
 */
using System;
using System.Collections.Generic;

namespace FenleNor.PassengerApp.Services
{
    public class RegionSubscriptionSavedModel
    {
        public DateTime SavedDate { get; set; }
        public List<string> Regions { get; set; }
    }
}
