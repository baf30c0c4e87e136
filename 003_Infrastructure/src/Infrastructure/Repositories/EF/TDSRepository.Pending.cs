using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The ITDSRepository members not written yet: they read the payments to a payee, the TDS account
    /// of a category and the TDS bill sundries, none of which the company model holds yet, so each
    /// refuses with NotSupportedException instead of giving an answer.
    /// </summary>
    public partial class TDSRepository
    {
        private static string notInModel(string member) => "ITDSRepository." + member + " is not written yet: the company model does not hold its data.";

    }
}
