using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Registry;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Barcode printing from stock status and from an Excel sheet: the stock of the items and the label rows (BarCodeService).</summary>
    [Collection("Controller.ServiceRegistry")]
    public class BarcodeStockLabelTests
    {
        private static BarCodeService serviceOver(InMemoryMasterDbContext db)
        {
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 6, Name = "Pen", Alias = "PEN-01" });
            db.Master1Set.Add(new Master1Entity { Code = 21, MasterType = 6, Name = "Ink", Alias = "INK-01" });
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = 11, Name = "Main Store" });
            db.Master1Set.Add(new Master1Entity { Code = 41, MasterType = 11, Name = "Shop" });
            void line(int vch, int item, int mc, int day, double qty, short recType = 2)
                => db.Tran2Set.Add(new Tran2Entity { VchCode = vch, SrNo = 1, RecType = recType, Date = new DateTime(2026, 4, day), MasterCode1 = item, MasterCode2 = mc, Value1 = qty });
            line(1, 20, 40, 1, 5);
            line(2, 20, 41, 5, 3);
            line(3, 20, 40, 10, -2);
            line(4, 21, 41, 2, 4);
            line(5, 21, 41, 3, -4);
            line(6, 20, 0, 3, 1000, 1);
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            return new BarCodeService(new BarCodeRepository(db));
        }

        [Fact]
        public void TheItemsInStockAreCountedFromTheItemLinesOfTheCentreUpToTheDate()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());
            var end = new DateTime(2026, 4, 30);

            var main = svc.getItemStockList("Main Store", null, end);
            Assert.Equal(("Pen", 3.0), (main.Single().Item_Name, main.Single().PhyStock));
            // Every centre: Ink's stock is sold out, so only Pen (5 - 2 + 3) is listed; the account line is no stock.
            Assert.Equal(new[] { ("Pen", 6.0) }, svc.getItemStockList("", null, end).Select(i => (i.Item_Name, i.PhyStock)));
            Assert.Equal(5, svc.getItemStockList("Main Store", "Pen", new DateTime(2026, 4, 5)).Single().PhyStock);
            Assert.Empty(svc.getItemStockList("Shop", "Ink", end));
            Assert.Null(svc.getItemStockList("Back Room", null, end));
            Assert.Null(svc.getItemStockList(null, "Pencil", end));
        }

        [Fact]
        public void LabelRowsAreFoundByNameOrBarcode_AndAnUnknownItemIsNamed()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());

            var rows = svc.getBCDataForItems(new List<(string, int)> { ("Pen", 3), (" ink-01 ", 2) }, out string missing);
            Assert.Null(missing);
            Assert.Equal(new[] { ("Pen", "PEN-01", 3), ("Ink", "INK-01", 2) }, rows.Select(r => (r.ItemName, r.BarCode, r.barcodeQty)));

            Assert.Null(svc.getBCDataForItems(new List<(string, int)> { ("Pen", 1), ("Pencil", 1) }, out missing));
            Assert.Equal("Pencil", missing);
        }
    }
}
