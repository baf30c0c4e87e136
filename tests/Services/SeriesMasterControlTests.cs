using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// The voucher series' control on cost centres, as the cost-centre details screen checks each row
    /// (FrmCCDetails -> OtherServices.checkMasterControlValidation), over a small master tree.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class SeriesMasterControlTests
    {
        /// <summary>Masters by name and their parent groups; only the lookups used answer.</summary>
        private sealed class Masters : RealProxy
        {
            private readonly Dictionary<string, int> codes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            { { "Sales Dept", 41 }, { "Stores", 42 }, { "Admin", 43 } };
            // 41 and 42 lie under cost-centre group 40; 43 under 50.
            private readonly Dictionary<long, long> parents = new Dictionary<long, long> { { 41, 40 }, { 42, 40 }, { 43, 50 } };

            public Masters() : base(typeof(IMasterServiceRepository)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result;
                switch (call.MethodName)
                {
                    case "getMasterCode":
                        result = codes.TryGetValue((string)call.InArgs[0], out int c) ? c : 0;
                        break;
                    case "getParentGrp":
                        long code = Convert.ToInt64(call.InArgs[0]);
                        long parent = parents.TryGetValue(code, out long p) ? p : 0;
                        result = call.MethodBase.ToString().StartsWith("Int32") ? (object)(int)parent : parent;
                        break;
                    default:
                        throw new NotSupportedException(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static bool check(ControlMastersInVchDTO controls, string name, int rowNo, out string error)
        {
            error = "";
            return new OtherServices().checkMasterControlValidation(controls, name, MasterConstants.CC_MAST,
                MasterConstants.CC_MAST, rowNo, ref error, false);
        }

        private static ControlMastersInVchDTO groupControl(VchControl kind) => new ControlMastersInVchDTO
        {
            CcControl = new ControlMasterForVchDTO
            { Restriction = true, RestrictionType = (int)kind, MastType = MasterConstants.CCGRP_MAST, MastCode = 40 }
        };

        [Fact]
        public void SeriesControlOnACostCentreGroupAllowsOrRefusesItsMembers()
        {
            var saved = ServiceRegistry.IsRegistered<IMasterServiceRepository>() ? ServiceRegistry.Resolve<IMasterServiceRepository>() : null;
            ServiceRegistry.Register((IMasterServiceRepository)new Masters().GetTransparentProxy());
            try
            {
                var allow = groupControl(VchControl.Allow);
                Assert.True(check(allow, "Sales Dept", 1, out _));
                Assert.False(check(allow, "Admin", 3, out string err));
                Assert.Contains("Admin", err);
                Assert.Contains("S.No - 3", err);

                var disallow = groupControl(VchControl.Disallow);
                Assert.False(check(disallow, "Stores", 2, out _));
                Assert.True(check(disallow, "Admin", 3, out _));

                // No restriction on cost centres, or a name that is no master: nothing to refuse.
                Assert.True(check(new ControlMastersInVchDTO { CcControl = new ControlMasterForVchDTO() }, "Admin", 1, out _));
                Assert.True(check(allow, "Unknown Centre", 1, out _));
            }
            finally
            {
                if (saved != null) ServiceRegistry.Register(saved);
            }
        }
    }
}
