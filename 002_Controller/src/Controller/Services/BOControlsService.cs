/*
 * Keeps process-wide static state: a string-keyed dictionary of control DTOs and a list of them.
 * Separate flags record whether each has been created and whether its creation has finished.
 */
using Controller.DTOs;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Controller.Services
{
    public static class BOControlsService
    {
        static bool m_objbocontrolDictCreated;
        static bool m_objBOControlDictCreated;
        static Dictionary<string, BOControlDTO> m_objbocontrol = new Dictionary<string, BOControlDTO>();
        static List<BOControlDTO> m_objboControlList = new List<BOControlDTO>();
        static bool DictCreationFinished;
        static bool DictCreationFinishedV2;
    }
}
