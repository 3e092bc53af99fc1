using System.Collections.ObjectModel;

namespace Dralenix.App.Models
{
    /// <summary>
    /// A list of items under one heading, for grouped lists.
    /// </summary>
    public class GroupedList<T> : ObservableCollection<T>
    {
        public string Heading { get; set; }
    }
}
