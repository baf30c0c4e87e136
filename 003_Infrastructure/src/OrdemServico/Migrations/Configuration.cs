/*
 * Migration settings for DefaultContext, plus a Seed that runs after each migration update. Seed
 * builds the same two default cycles and ten steps as DbInitializer. It first checks for existing
 * default cycles, so repeated updates do not add duplicates.
 */
namespace OrdemServico.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.Entity.Migrations;
    using Chef.Domain;

    internal sealed class Configuration : DbMigrationsConfiguration<Infrastructure.Data.DefaultContext>
    {
        public Configuration()
        {
            // With automatic migrations on, model changes can be applied without a matching
            // migration class.
            AutomaticMigrationsEnabled = true;
            // Migration history rows are stored under this key, so changing it means the earlier
            // history no longer matches this context.
            ContextKey = "Infrastructure.Data.DefaultContext";
        }

        /// <summary>
        /// Runs after every migration update and adds the two default cycles and ten steps only
        /// when the default cycles are not already present.
        /// </summary>
        protected override void Seed(Infrastructure.Data.DefaultContext context)
        {
            // Finding either description is enough to skip seeding, so if only one default cycle
            // exists, the other cycle and its steps are not added.
            if (context.Cycles.Any(c => c.Description == "Ciclo Padrão 1" || c.Description == "Ciclo Padrão 2"))
            {
                base.Seed(context);
                return;
            }
            IList<Cycle> defaultCycles = new List<Cycle>();
            IList<Step> stepRegister = new List<Step>();

            defaultCycles.Add(new Cycle
            {
                Description = "Ciclo Padrão 1",
                Active = true,
                ExecutionTime = 15,
                CycleId = Guid.NewGuid()
            });

            defaultCycles.Add(new Cycle
            {
                Description = "Ciclo Padrão 2",
                Active = true,
                ExecutionTime = 30,
                CycleId = Guid.NewGuid()
            });

            foreach (Cycle defaultCycle in defaultCycles)
            {
                context.Cycles.Add(defaultCycle);
            }

            // Numbering runs on across both cycles. Steps 0 to 4 belong to the first cycle and
            // steps 5 to 9 to the second, with ExecutionTime (order + 1) * 3, which goes from 3 up
            // to 30.
            int order = 0;
            for (int i = 0; i < 5; i++)
            {
                stepRegister.Add(new Step
                {
                    IdCycle = defaultCycles[0].CycleId,
                    Description = $"Etapa {order}",
                    ExecutionTime = (order + 1) * 3,
                    Active = true,
                    StepOrder = order,
                    StepId = Guid.NewGuid()
                });
                order = order + 1;
            }

            for (int i = 0; i < 5; i++)
            {
                stepRegister.Add(new Step
                {
                    IdCycle = defaultCycles[1].CycleId,
                    Description = $"Etapa {order}",
                    ExecutionTime = (order + 1) * 3,
                    Active = true,
                    StepOrder = order,
                    StepId = Guid.NewGuid()
                });
                order = order + 1;
            }

            foreach (var stepAccount in stepRegister)
            {
                context.Steps.Add(stepAccount);
            }

            // A single SaveChanges call writes the cycles and steps together.
            context.SaveChanges();
            base.Seed(context);
        }
    }
}
