/*
 * Declares a contract of three asynchronous methods, each returning a NewPhotoModel;
 * implementations decide how the photo is obtained.
 */
using System.Threading.Tasks;
using Dralenix.App.Models;

namespace Dralenix.App.Services
{
    public interface IPhotoService
    {
        Task<NewPhotoModel> GetPhotoFromLibraryOrTakeNewPhotoAsync();
        Task<NewPhotoModel> ChosePhotoAsync();
        Task<NewPhotoModel> TakePhotoAsync();
    }
}
