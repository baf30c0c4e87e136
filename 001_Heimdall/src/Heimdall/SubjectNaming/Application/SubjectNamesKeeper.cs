/*
 * Maps task key values to subject names, with a fallback name given at construction. AddToCache
 * overwrites any earlier entry for the same key, and GetFromCache returns the fallback for any key
 * never added.
 */
using Heimdall.SubjectNaming.Domain;
using System.Collections.Generic;

namespace Heimdall.SubjectNaming.Application
{
    public class SubjectNamesKeeper
    {
        private SubjectName _defaultCache;
        private Dictionary<string, SubjectName> _cacheByTaskKey;

        public SubjectNamesKeeper(SubjectName subjectNameRow)
        {
            _defaultCache = subjectNameRow;
            _cacheByTaskKey = new Dictionary<string, SubjectName>();
        }

        public void AddToCache(string taskKeyValue, SubjectName namesRow)
        {
            _cacheByTaskKey[taskKeyValue] = namesRow;
        }

        public SubjectName GetFromCache(string taskKeyValue)
        {
            // Keys compare case-sensitively, so K1 and k1 are separate entries, and a null key
            // throws ArgumentNullException.
            if (_cacheByTaskKey.ContainsKey(taskKeyValue))
                return _cacheByTaskKey[taskKeyValue];
            
            return _defaultCache;
        }
    }
}
