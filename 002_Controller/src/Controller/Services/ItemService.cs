using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// ItemService for the screens: each member goes to the IItemRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class ItemService
    {
        private IItemRepository repository;

        public ItemService()
        {
        }

        public ItemService(IItemRepository repository)
        {
            this.repository = repository;
        }

        private IItemRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IItemRepository>());

        public Boolean createItem(string xmlData, ref string barcodeQRValue) => Repo.createItem(xmlData, ref barcodeQRValue);
        public Boolean modifyItem(string p1, string xmlData, ref string barcodeQRValue) => Repo.modifyItem(p1, xmlData, ref barcodeQRValue);
        public string getItemHSNAsOfDate(string itemCode, DateTime asOfDate) => Repo.getItemHSNAsOfDate(itemCode, asOfDate);
    }
}
