/*
 * Autofac module that binds five infrastructure classes to the interfaces the rest of the program
 * resolves. Callers ask for IQuizGenerator, IAzureAccess and the others instead of constructing
 * the classes themselves.
 */
using Autofac;
using Autofac.Core.Lifetime;
using Capstone_2024_Desktop_App.Controller;
using Domain.DataAccessInterfaces.Interfaces;
using Domain.Entities;
using Infrastructure.CloudServiceAPI;
using Infrastructure.DataAccess;
using Infrastructure.GoogleAzureHandler;

namespace Capstone_2024_Desktop_App.Infrastructure.DIContainer
{
    public class InfrastructureModule : Module
    {

        protected override void Load(ContainerBuilder builder)
        {
            // InstancePerLifetimeScope gives one shared instance per Autofac lifetime scope: two
            // resolutions in the same scope get the same object, and a child scope gets its own.
            builder.RegisterType<QuizGenerator>().As<IQuizGenerator>().InstancePerLifetimeScope();
            builder.RegisterType<DifficultyClassifier>().As<IDifficultyClassifier>().InstancePerLifetimeScope();
            builder.RegisterType<GoogleCloudAccess>().As<IGoogleCloudAccess>().InstancePerLifetimeScope();
            builder.RegisterType<AzureAccess>().As<IAzureAccess>().InstancePerLifetimeScope();
            builder.RegisterType<HuffmanCodingTree>().As<IHuffmanCoding>().InstancePerLifetimeScope();
        }
    }
}
