/*
 * Describes one sync entity by kind and code, with an HO maximum alter ID and flags for deletion,
 * duplicate rectification, serialization and command-line identification.
 */
#region

using Domain.Enums;

#endregion

namespace Controller.DTOs
{
    public class BOControlDTO
    {
        private SyncEntityKind _entityType;
        private int _entityCode;
        private long _hoMaxAlterID;
        private bool _isDeleted;
        private bool _checkIsDeleted;
        private bool _isMasterDuplicateRectified;
        private bool _isEnforceSerialization;
        private bool _isAllowIdentificationThroughCommandLine;
    }
}
