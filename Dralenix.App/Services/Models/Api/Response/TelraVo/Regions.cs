using System.Collections.Generic;

namespace Dralenix.App.Services.Models.Api.Response.TelraVo
{
    public class RegionResponseModel
    {
        public List<RegionModel> Items { get; set; } = new List<RegionModel>();
    }

    /// <summary>
    /// An area the company serves.
    /// </summary>
    public class RegionModel
    {
        public RegionModel()
        {
        }

        public RegionModel(RegionModel other)
        {
            Id = other.Id;
            Name = other.Name;
            DisplayName = other.DisplayName;
            Country = other.Country;
            Image = other.Image;
            ImageInverse = other.ImageInverse;
            ImageMasthead = other.ImageMasthead;
            TwitterHandle = other.TwitterHandle;
            Type = other.Type;
            HasPin = other.HasPin;
            HasBookableService = other.HasBookableService;
            RailStations = other.RailStations;
            Destinations = other.Destinations;
            RunBy = other.RunBy;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Country { get; set; }
        public string Image { get; set; }
        public string ImageInverse { get; set; }
        public string ImageMasthead { get; set; }
        public string TwitterHandle { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Riders need an access code to use the region.
        /// </summary>
        public bool? HasPin { get; set; }
        public bool? HasBookableService { get; set; }
        public List<RailModel> RailStations { get; set; }
        public List<DestinationModel> Destinations { get; set; }
        public List<ServiceRunByModel> RunBy { get; set; }
    }

    /// <summary>
    /// A place riders usually travel to (a workplace, a campus).
    /// </summary>
    public class DestinationModel
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string Address { get; set; }
        public string Postcode { get; set; }
        public string Town { get; set; }
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// A rail station; Id is its station code.
    /// </summary>
    public class RailModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public LocationItemModel Location { get; set; }
    }

    /// <summary>
    /// Who runs the region's services.
    /// </summary>
    public class ServiceRunByModel
    {
        public string Name { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// A coordinate as the API sends it: two strings.
    /// </summary>
    public class LocationItemModel
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
