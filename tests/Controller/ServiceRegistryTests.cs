using System;
using Controller.Registry;
using Xunit;

namespace Tests.Controller
{
    public class ServiceRegistryTests
    {
        private interface ISampleRepository { string Name { get; } }

        private sealed class SampleRepository : ISampleRepository
        {
            public SampleRepository(string name) { Name = name; }
            public string Name { get; }
        }

        private interface INeverRegistered { }

        [Fact]
        public void RegisteredServiceResolvesAsTheSharedInstanceAndLaterRegistrationReplacesIt()
        {
            var first = new SampleRepository("first");
            ServiceRegistry.Register<ISampleRepository>(first);

            Assert.True(ServiceRegistry.IsRegistered<ISampleRepository>());
            Assert.Same(first, ServiceRegistry.Resolve<ISampleRepository>());

            // A company switch registers a fresh repository under the same interface.
            var second = new SampleRepository("second");
            ServiceRegistry.Register<ISampleRepository>(second);
            Assert.Same(second, ServiceRegistry.Resolve<ISampleRepository>());
        }

        [Fact]
        public void ResolvingAnUnregisteredServiceThrowsSoCallersCatchIt()
        {
            Assert.False(ServiceRegistry.IsRegistered<INeverRegistered>());
            Assert.Throws<InvalidOperationException>(() => ServiceRegistry.Resolve<INeverRegistered>());
        }
    }
}
