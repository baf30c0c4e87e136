/*
 * Tallies master inserts, updates and rejections, both overall and per int entity key. Every
 * counter starts at zero.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class RemoteReceiveCountsDTO
    {
        public int Master_Ins = 0;
        public int Master_Upd = 0;
        public int Rejected = 0;

        /// <summary>
        /// The dictionaries are created with the object and are readonly, so they are never null.
        /// Their entries can still be added or changed.
        /// </summary>
        public readonly Dictionary<int, int> rowsInsertedByEntity = new Dictionary<int, int>();
        public readonly Dictionary<int, int> rowsUpdatedByEntity = new Dictionary<int, int>();
        public readonly Dictionary<int, int> rowsRejectedByEntity = new Dictionary<int, int>();

        public int TotalCurrentlyRejected = 0;
    }
}
