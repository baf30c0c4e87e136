using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>What the user chose when a row fails during an import.</summary>
    public enum ErrorChoice { Skip, SkipAll, AbortImport }

    /// <summary>What the engine tells the user about a failed row.</summary>
    public class ErrorPromptContext
    {
    }

    public partial class ImportVchEngine
    {
    }
}
