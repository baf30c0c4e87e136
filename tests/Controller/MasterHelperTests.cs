using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Xunit;

namespace Tests.Controller
{
    /// <summary>
    /// Registers a master repository in the process-wide ServiceRegistry, so it runs alone.
    /// </summary>
    [CollectionDefinition("Controller.ServiceRegistry", DisableParallelization = true)]
    public class ServiceRegistryCollection
    {
    }

    [Collection("Controller.ServiceRegistry")]
    public class MasterHelperTests
    {
        /// <summary>
        /// A master repository over a small in-memory group tree; only the lookups MasterHelper
        /// uses answer.
        /// </summary>
        private sealed class MasterTree : RealProxy
        {
            private readonly Dictionary<long, long> parents;
            private readonly Dictionary<long, string> names;

            public MasterTree(Dictionary<long, long> parents, Dictionary<long, string> names) : base(typeof(IMasterServiceRepository))
            {
                this.parents = parents;
                this.names = names;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "getParentGrp":
                        long code = Convert.ToInt64(call.InArgs[0]);
                        long parent = parents.TryGetValue(code, out long p) ? p : 0;
                        result = call.MethodBase.ToString().StartsWith("Int32") ? (object)(int)parent : parent;
                        break;
                    case "getMasterName":
                        result = names.TryGetValue((long)call.InArgs[0], out string n) ? n : null;
                        break;
                    case "getMasterCode":
                        result = 0;
                        foreach (var kv in names)
                            if (string.Equals(kv.Value, (string)call.InArgs[0], StringComparison.OrdinalIgnoreCase)) result = (int)kv.Key;
                        break;
                    case "getAllVchSeriesCodes":
                        result = (int)call.InArgs[0] == 9 ? new List<int> { 1, 2, 3 } : new List<int>();
                        break;
                    case "getVchSeriesCodesInGroup":
                        result = new List<int> { 2, 3, 40 };
                        break;
                    case "getVchSeriesNameByCodeMap":
                        result = new Dictionary<int, string> { { 1, "Main" }, { 2, "Retail" }, { 3, "Export" }, { 40, "Other type" } };
                        break;
                    default:
                        throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        public MasterHelperTests()
        {
            // 109 > 20 > 300 (a ledger), 116 > 501 (a debtor), and a loop 7 <-> 8 that must not hang the walk.
            var parents = new Dictionary<long, long> { { 20, 109 }, { 300, 20 }, { 7, 8 }, { 8, 7 }, { 501, 116 } };
            var names = new Dictionary<long, string> { { 300, "Cash" }, { 20, "Current Assets" } };
            ServiceRegistry.Register((IMasterServiceRepository)new MasterTree(parents, names).GetTransparentProxy());
        }

        [Fact]
        public void IfChildFollowsParentGroupsUpwardAndCountsTheGroupItself()
        {
            Assert.True(MasterHelper.ifChild(300, 109));
            Assert.True(MasterHelper.ifChild(300, 20));
            Assert.False(MasterHelper.ifChild(20, 300));
            Assert.True(MasterHelper.ifChild(109, 109));
            Assert.False(MasterHelper.ifChild(7, 109));
            Assert.False(MasterHelper.ifChild(0, 109));
        }

        [Fact]
        public void PartiesAreMastersUnderSundryDebtorsOrCreditors()
        {
            Assert.True(MasterHelper.ifParty(117));
            Assert.True(MasterHelper.ifParty(501));
            Assert.False(MasterHelper.ifParty(300));
        }

        [Fact]
        public void NameAndCodeLookupsTrimAndGiveEmptyResultsForBlankOrUnknown()
        {
            Assert.Equal(300, MasterHelper.MasterName2CodeIfExist("  cash ", 2));
            bool exists = true;
            Assert.Equal(0, MasterHelper.MasterName2CodeIfExist("Nobody", 2, ref exists));
            Assert.False(exists);
            Assert.Equal(0, MasterHelper.MasterName2CodeIfExist("   ", 2));
            Assert.Equal("Cash", MasterHelper.masterCode2NameIfExist(300));
            Assert.Equal("", MasterHelper.masterCode2NameIfExist(0));
            Assert.Equal("", MasterHelper.masterCode2NameIfExist(999));
        }

        [Fact]
        public void SeriesOfAGroupAreOnlyThoseOfTheVoucherTypeAndGroupZeroGivesAll()
        {
            Assert.Equal(new List<string> { "Retail", "Export" }, OtherServices.getVchSeriesNamesInGroup(9, 5));
            Assert.Equal(new List<string> { "Main", "Retail", "Export" }, OtherServices.getVchSeriesNamesInGroup(9, 0));
        }
    }
}
