using Dralenix.Companies.Models;

namespace Dralenix.Companies
{
    /// <summary>
    /// Supplies the company configuration the app runs with.
    /// </summary>
    public interface IMothership
    {
        AppConfigurationModel AppConfiguration { get; }
    }
}
