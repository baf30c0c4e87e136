using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// FAQGroupService for the screens: each member goes to the IFAQGroupRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class FAQGroupService
    {
        private IFAQGroupRepository repository;

        public FAQGroupService()
        {
        }

        public FAQGroupService(IFAQGroupRepository repository)
        {
            this.repository = repository;
        }

        private IFAQGroupRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IFAQGroupRepository>());

        public bool saveFAQGroup(int groupCode, FAQGroupDTO group, int mode, ref string errorMessage) => Repo.saveFAQGroup(groupCode, group, mode, ref errorMessage);
        public FAQGroupDTO loadFAQGroup(int groupCode, short masterType, ref string errorMessage) => Repo.loadFAQGroup(groupCode, masterType, ref errorMessage);
        public bool canDeleteFAQGroup(int groupCode, ref string errorMessage) => Repo.canDeleteFAQGroup(groupCode, ref errorMessage);
        public bool deleteFAQGroup(int groupCode, ref string errorMessage) => Repo.deleteFAQGroup(groupCode, ref errorMessage);
        public string faqGroupCode2Name(int groupCode) => Repo.faqGroupCode2Name(groupCode);
    }
}
