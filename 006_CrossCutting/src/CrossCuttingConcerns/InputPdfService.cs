/*
 * Exposes ExtractPdfOptions, which takes an HTTP request feature and returns null whatever it
 * contains.
 */
using iText.Kernel.Pdf;
using Microsoft.Extensions.Primitives;

namespace CrossCuttingConcerns;

using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

public class InputPdfService
{
    public Dictionary<string, StringValues> ExtractPdfOptions(IHttpRequestFeature reqForm)
    {
        return null;
    }
}
