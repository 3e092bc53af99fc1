/*
 * Wraps one document group from the API for binding, copying its title, description and documents
 * once, at construction.
 */
using System.Collections.Generic;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// A group of company documents.
    /// </summary>
    public class DocumentGroupViewModel : BaseViewModelExtendable
    {
        public DocumentGroupViewModel(DocumentGroupItem group)
        {
            Title = group.Title;
            Description = group.Description;
            // A group without documents gets an empty list, so a bound list never sees null.
            Documents = group.Documents ?? new List<DocumentItem>();
        }

        #region Data Context

        public string Description { get; }
        public List<DocumentItem> Documents { get; }

        #endregion Data Context
    }
}
