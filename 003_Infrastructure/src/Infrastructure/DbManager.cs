/*
 * Declares a class that holds one private, read-only map from string keys to unsigned integers.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using Domain;

namespace Infrastructure
{
    public class DbManager
    {
        private readonly Dictionary<string, uint> EltarelIdentifiers;
    }


}
