/*
 * Event data that carries a dictionary of user master-control DTOs keyed by int. The constructor
 * stores the given reference without copying it.
 */
using System;
using System.Collections.Generic;
using Controller.Authorization.UserDTOs;

namespace Presentation.ViewModels
{
    public class VchConfigControlDataEventArgs : EventArgs
    {
        public Dictionary<int, UserMasterControlsDTO> InnerDictionary { get; set; }

        public VchConfigControlDataEventArgs(
            Dictionary<int, UserMasterControlsDTO> innerDictionary)
        {
            InnerDictionary = innerDictionary;
        }
    }
}
