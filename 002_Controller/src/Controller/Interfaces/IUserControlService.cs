/*
 * Declares favourites management over UserControlDTO: adding, removing and re-captioning by node
 * key, each reporting through an out message, plus listing.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IUserControlService
    {
        bool AddToFavorites(UserControlDTO dto, out string message);

        bool RemoveFromFavorites(string nodeKey, out string message);

        bool UpdateFavoriteCaption(string nodeKey, string newCaption, out string message);

        List<UserControlDTO> GetFavorites();
    }
}
