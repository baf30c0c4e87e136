/*
 * Holds one cached entry as a text key and text value, tagged with a master id string, a user id,
 * an optional licence id, the creating user and a creation time. Each private field is read and
 * written through both a lowercase and a capitalised property.
 */
using System;

namespace Domain.Entities
{
    public class CacheStoreEntity
    {
        private string _cachekey;
        public string cachekey { get { return _cachekey; } set { _cachekey = value; } }
        private string _cachevalue;
        public string cachevalue { get { return _cachevalue; } set { _cachevalue = value; } }
        private string _cachemasterid;
        public string cachemasterid { get { return _cachemasterid; } set { _cachemasterid = value; } }
        private int _cacheuserid;
        public int cacheuserid { get { return _cacheuserid; } set { _cacheuserid = value; } }
        /// <summary>
        /// licenceid is int?, so null means no licence id and is distinct from 0.
        /// </summary>
        private int? _licenceid;
        public int? licenceid { get { return _licenceid; } set { _licenceid = value; } }
        private string _createuser;
        public string createuser { get { return _createuser; } set { _createuser = value; } }
        /// <summary>
        /// createdon is not set by the class, so an entry built without it reads DateTime.MinValue.
        /// </summary>
        private DateTime _createdon;
        public DateTime createdon { get { return _createdon; } set { _createdon = value; } }

        // Public properties over the fields above, for EF and the repositories.
        public string Cachekey { get => _cachekey; set => _cachekey = value; }
        public string Cachevalue { get => _cachevalue; set => _cachevalue = value; }
        public string Cachemasterid { get => _cachemasterid; set => _cachemasterid = value; }
        public int Cacheuserid { get => _cacheuserid; set => _cacheuserid = value; }
        public int? Licenceid { get => _licenceid; set => _licenceid = value; }
        public string Createuser { get => _createuser; set => _createuser = value; }
        public DateTime Createdon { get => _createdon; set => _createdon = value; }
    }
}
