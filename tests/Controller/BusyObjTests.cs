using System;
using Controller.BusyObjects;
using Xunit;

namespace Tests.Controller
{
    public class BusyObjTests
    {
        [Fact]
        public void EngineObjectIsCreatedByProgIdHeldAndRecreatedAfterRelease()
        {
            object comp = BusyObj.comp;
            Assert.NotNull(comp);
            Assert.Equal("CCompany", comp.GetType().Name);
            Assert.Same(comp, (object)BusyObj.comp);

            // Late-bound call as the screens make it: the licence check of the stand-in stays in force.
            Assert.True((bool)BusyObj.comp.BLSExpired);

            BusyObj.releaseAll();
            Assert.NotSame(comp, (object)BusyObj.comp);
        }

        [Fact]
        public void InitComCreatesACallerOwnedObjectAndReleaseComClearsIt()
        {
            object rewrite = null;
            Assert.True(BusyObj.initCom(ref rewrite, "BM2L.CRewrite"));
            Assert.NotNull(rewrite);
            Assert.NotSame(rewrite, (object)BusyObj.cRewrite);

            BusyObj.releaseCom(ref rewrite);
            Assert.Null(rewrite);

            object unknown = new object();
            Assert.False(BusyObj.initCom(ref unknown, "BM2L.NoSuchClass"));
            Assert.Null(unknown);
        }

        [Fact]
        public void RunInFinancialYearSwitchesTheYearOnlyForTheWork()
        {
            BusyObj.fy = 2025;
            int seen = BusyObj.runInFinancialYear(2024, () => BusyObj.fy);
            Assert.Equal(2024, seen);
            Assert.Equal(2025, BusyObj.fy);

            Assert.Throws<InvalidOperationException>(() =>
                BusyObj.runInFinancialYear(2023, () => { throw new InvalidOperationException(); }));
            Assert.Equal(2025, BusyObj.fy);
        }
    }
}
