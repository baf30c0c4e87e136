/*
 * Declares the print repository's fields: a MasterServiceRepository reference and fixed layout
 * constants, among them a 500 maximum line width and serial-column spacing.
 */
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public partial class PrintRepository : IPrintRepository
{
    #region Private Fields

    private MasterServiceRepository _masterServiceRepository;
    private const string LandscapeScript = "LandscapeScript";
    private const int MaxLineWidth = 500;
    private const int _Detail_ColSerial_Padding = 13;
    private const int _gap__ColSerial_PartNo = 10;
    #endregion Private Fields
}
