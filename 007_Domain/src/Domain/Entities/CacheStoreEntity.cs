using System;

namespace Domain.Entities
{
    /// <summary>
    /// Key-value cache row; both key and value are strings, so callers serialise and parse their
    /// own data.
    /// </summary>
    public class CacheStoreEntity
    {
        private string _cachekey;
        public string cachekey { get { return _cachekey; } set { _cachekey = value; } }
        private string _cachevalue;
        public string cachevalue { get { return _cachevalue; } set { _cachevalue = value; } }
        private string _cachemasterid;
        public string cachemasterid { get { return _cachemasterid; } set { _cachemasterid = value; } }
        /// <summary>
        /// Non-nullable user id, so an unset row reads as user 0.
        /// </summary>
        private int _cacheuserid;
        public int cacheuserid { get { return _cacheuserid; } set { _cacheuserid = value; } }
        /// <summary>
        /// Nullable, so a cache entry may exist without any licence.
        /// </summary>
        private int? _licenceid;
        public int? licenceid { get { return _licenceid; } set { _licenceid = value; } }
        private string _createuser;
        public string createuser { get { return _createuser; } set { _createuser = value; } }
        private DateTime _createdon;
        public DateTime createdon { get { return _createdon; } set { _createdon = value; } }
    }
}
