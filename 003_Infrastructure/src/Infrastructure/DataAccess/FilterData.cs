/*
 * Builds filtered receipt lists. Each public method opens a unit of work and loads every
 * EncodedAttributes row, ordered by its related Encoding's TranslatorEncoded. It decodes each row
 * whose TranslatorEncoded text lacks SpendingReceipt with ReceiptEncoding.Decode, then keeps the
 * receipts that match a store name, a minimum TotalAmount, or both. The methods share only the
 * context provider made in the constructor and depend neither on each other nor on call order.
 * Every call reads and decodes the whole table.
 */
using Domain.DataAccessInterfaces.Interfaces;
using Domain.DataStructs.DynamicArrayList;
using Domain.Entities;
using Domain.Game.ReceiptFiltering;
using Infrastructure.DataBases;
using Infrastructure.Encoding;
using JetEntityFrameworkProvider;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infrastructure.DataAccess
{
    public class FilterData
    {
        /// <summary>
        /// Created once in the constructor. Each method asks it for a fresh unit of work, which is
        /// disposed when that method returns.
        /// </summary>
        private ReceiptCatalogContextProvider _receiptCatalogContextProvider;

        /// <summary>
        /// Each FilterData owns its own provider, and nothing here is static, so separate instances
        /// share no state.
        /// </summary>
        public FilterData()
        {
            _receiptCatalogContextProvider = new ReceiptCatalogContextProvider();
        }

        /// <summary>
        /// Keeps receipts whose StoreName is exactly SuperMarkt. The == comparison is
        /// case-sensitive, so superMarkt or SuperMarket do not match.
        /// </summary>
        public IReceiptList GetSortedSuperMarketReceipts()
        {
            // The using block disposes the unit of work on return. The list is filled from data
            // already loaded into memory, so it stays usable afterwards.
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // ToList runs the query and loads all rows before the loop, so decoding happens in
                // memory. The sort key is x.Encoding.TranslatorEncoded, while the filter below
                // reads the row's own TranslatorEncoded.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    // String.Contains is ordinal and case-sensitive. Any row whose text includes
                    // SpendingReceipt anywhere is skipped before decoding.
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        // Decode runs once per remaining row. A null result would make the
                        // StoreName read below throw NullReferenceException.
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.StoreName == "SuperMarkt")
                        {
                            // Receipts are added in the sorted row order.
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Accepts two store names, Warehouse and Wallmart, spelled exactly so. A receipt matches
        /// at most one branch, so none is added twice.
        /// </summary>
        public IReceiptList GetSortedDepartmentStoreReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // Each call runs a new query, so the list reflects the table as it is at call
                // time.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // GetSortedNormalWarehouseReceipts returns only this first group.
                        if (_receipt.StoreName == "Warehouse")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;

                        }
                        else if (_receipt.StoreName == "Wallmart")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                // Receipts from both stores are interleaved in the sorted row order rather than
                // grouped by store.
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Inclusive threshold over all stores: a total of exactly 100 is kept and 99 is not.
        /// </summary>
        public IReceiptList Get100EuroOrMoreReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // Every row is loaded into memory before filtering, so the cost grows with the
                // table size, not with the number of matches.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Only the amount is tested here, not the store name.
                        if (_receipt.TotalAmount >= 100)
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Same scan with a threshold of 1000, so for the same data its result is a subset of
        /// Get100EuroOrMoreReceipts. A total of 1500 appears in both lists, a total of 500 only in
        /// the other one.
        /// </summary>
        public IReceiptList Get1000EuroOrMoreReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // Nothing is cached between calls, so a later call reloads and decodes every row
                // again.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.TotalAmount >= 1000)
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        //methods for all specific stores-------------------
        public IReceiptList GetSortedBillaReceipts()
        {
            // Billa receipts of any amount. Get10EuroOrMoreBillaReceipts and
            // Get100EuroOrMoreBillaReceipts return subsets of this list.
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // Sorting is done by the query before ToList, so the loop sees rows already in
                // order.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Exact match: whitespace or a different case in the decoded name excludes
                        // the receipt.
                        if (_receipt.StoreName == "Billa")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Hofer receipts of any amount, including totals of 0 or below, because no amount test is
        /// made.
        /// </summary>
        public IReceiptList GetSortedHoferReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        // A null StoreName compares unequal with ==, so such a receipt is dropped
                        // without an error.
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.StoreName == "Hofer")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Penny receipts in the order of the sorted rows. An empty table, or one with no Penny
        /// receipt, gives an empty list.
        /// </summary>
        public IReceiptList GetSortedPennyReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                // A new, empty list is made on every call, so each caller gets its own instance.
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.StoreName == "Penny")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Lidl receipts of any amount. Rows marked SpendingReceipt are never decoded, so they
        /// cannot appear even if their store is Lidl.
        /// </summary>
        public IReceiptList GetSortedLidlReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    // Decode is never called on the skipped rows, so their content cannot make
                    // Decode fail here.
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.StoreName == "Lidl")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Spar receipts of any amount, built by the same load, skip, decode and match steps as the
        /// other store methods.
        /// </summary>
        public IReceiptList GetSortedSparReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        // An exception from Decode on any row ends the whole call, and no partial
                        // list is returned.
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.StoreName == "Spar")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Warehouse receipts only. Unlike GetSortedDepartmentStoreReceipts, this leaves Wallmart
        /// receipts out.
        /// </summary>
        public IReceiptList GetSortedNormalWarehouseReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Exact match on Warehouse, with no amount check.
                        if (_receipt.StoreName == "Warehouse")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }

        }

        /// <summary>
        /// Lowest amount threshold, across all stores. A total of 10 is kept and 9 is not, and
        /// every receipt in Get100EuroOrMoreReceipts is also here.
        /// </summary>
        public IReceiptList Get10EuroOrMoreReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Only the literal 10 separates this test from the other all-store amount
                        // methods.
                        if (_receipt.TotalAmount >= 10)
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Both conditions must hold. A Warehouse total of 150 is kept, while a Warehouse total of
        /// 80 or a Wallmart total of 150 is not.
        /// </summary>
        public IReceiptList Get100EuroOrMoreWarehouseReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // && evaluates the amount test first and compares the store name only when
                        // that test passes.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Warehouse")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Warehouse receipts with a total of at least 10. This is a superset of
        /// Get100EuroOrMoreWarehouseReceipts: a total of 40 appears only here.
        /// </summary>
        public IReceiptList Get10EuroOrMoreWarehouseReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                // Rows are loaded and sorted exactly as in the store-only methods; only the test
                // below differs.
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // A Warehouse total of exactly 10 matches here but not in
                        // Get100EuroOrMoreWarehouseReceipts.
                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Warehouse")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Matches the store name Wallmart, spelled with a lowercase m as in the other methods of
        /// this class, together with a total of at least 100.
        /// </summary>
        public IReceiptList Get100EuroOrMoreWallMartReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // The amount is tested first, then the exact Wallmart name, so Warehouse
                        // receipts never match here.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Wallmart")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Wallmart receipts totalling 10 or more. A total of exactly 10 is kept because the test
        /// is &gt;=.
        /// </summary>
        public IReceiptList Get10EuroOrMoreWallMartReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Wallmart")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Billa receipts totalling at least 100: totals of 100 and 250 are kept, 99 is dropped.
        /// </summary>
        public IReceiptList Get100EuroOrMoreBillaReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Both tests sit inside one if, so a Billa receipt of 99 fails it, and so
                        // does a Spar receipt of 200.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Billa")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Billa receipts totalling at least 10. Every receipt in Get100EuroOrMoreBillaReceipts is
        /// also in this list.
        /// </summary>
        public IReceiptList Get10EuroOrMoreBillaReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Billa")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Hofer receipts that pass both the store match and a total of at least 100. The scan
        /// still decodes every row not marked SpendingReceipt.
        /// </summary>
        public IReceiptList Get100EuroOrMoreHoferReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Hofer")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Hofer receipts totalling 10 or more. A Hofer total of 5 is dropped, and so is a
        /// non-Hofer total of 50.
        /// </summary>
        public IReceiptList Get10EuroOrMoreHoferReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // A match needs the exact Hofer spelling as well as the amount.
                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Hofer")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Lidl receipts totalling 100 or more, returned in the order of the sorted rows.
        /// </summary>
        public IReceiptList Get100EuroOrMoreLidlReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // A Lidl total of exactly 100 passes because the comparison is >=.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Lidl")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Lidl receipts totalling at least 10. The lower bound is inclusive, so a total of 10
        /// matches.
        /// </summary>
        public IReceiptList Get10EuroOrMoreLidlReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Lidl")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Penny receipts with a total of at least 100, filtered in memory after the whole table
        /// has been read.
        /// </summary>
        public IReceiptList Get100EuroOrMorePennyReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Neither test alone is enough. For the same data, the result is the
                        // intersection of Get100EuroOrMoreReceipts and GetSortedPennyReceipts.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Penny")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Penny receipts with a total of at least 10. A total of 60 is in this list but not in the
        /// 100 variant.
        /// </summary>
        public IReceiptList Get10EuroOrMorePennyReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Likewise the intersection of Get10EuroOrMoreReceipts and
                        // GetSortedPennyReceipts.
                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Penny")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Spar receipts totalling at least 100. The two conditions are joined by &amp;&amp;, so
        /// both must hold.
        /// </summary>
        public IReceiptList Get100EuroOrMoreSparReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // Same pairing of amount and store as the Penny variant, with Spar as the
                        // name.
                        if (_receipt.TotalAmount >= 100 && _receipt.StoreName == "Spar")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                return _ReceiptList;
            }
        }

        /// <summary>
        /// Spar receipts totalling at least 10, built the same way as the other per-store amount
        /// filters.
        /// </summary>
        public IReceiptList Get10EuroOrMoreSparReceipts()
        {
            using (var uow = _receiptCatalogContextProvider.CreateUnitOfWork())
            {
                IReceipt _receipt;
                int funccount = 0;

                IQueryable<EncodedAttributes> EncodedAttributes = uow.Get<EncodedAttributes>();
                IList<EncodedAttributes> results = EncodedAttributes.OrderBy(x => x.Encoding.TranslatorEncoded).ToList();
                IReceiptList _ReceiptList = new ReceiptList();


                foreach (var item in results)
                {
                    if (!item.TranslatorEncoded.Contains("SpendingReceipt"))
                    {
                        _receipt = ReceiptEncoding.Decode(item.TranslatorEncoded);

                        // A Spar total of 10 passes here and a Spar total of 9 fails.
                        if (_receipt.TotalAmount >= 10 && _receipt.StoreName == "Spar")
                        {
                            _ReceiptList.Add(_receipt);
                            funccount++;
                        }
                    }
                }
                // The returned list may be empty but is never null.
                return _ReceiptList;
            }
        }
    }
}
