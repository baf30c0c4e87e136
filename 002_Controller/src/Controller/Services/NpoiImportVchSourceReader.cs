/*
 * Reader state for ImportVch sources: an NpoiExcelReader fixed at construction, a replaceable
 * MemoryExcelReader, a disposed flag and a current index.
 */
using System;
using Controller.Helpers;
using Domain.DTOs;

namespace Controller.Services
{
    public sealed partial class NpoiImportVchSourceReader : IDisposable, IImportVchSourceReader
    {
        private readonly NpoiExcelReader npoiReader;
        private bool disposed;
        private MemoryExcelReader memoryReader;
        private int currentIndex;
    }
}
