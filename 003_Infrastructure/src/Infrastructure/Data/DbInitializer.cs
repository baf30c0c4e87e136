/*
 * Database initializer whose Seed fills a newly created database with two active default cycles
 * and ten steps, five per cycle. Cycles and steps are first added to the context and then saved
 * together with a single SaveChanges call at the end.
 */
namespace Infrastructure.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using Chef.Domain;

    /// <summary>
    /// Because this class derives from CreateDatabaseIfNotExists, Seed runs only when this
    /// initializer creates the database, never against an existing one.
    /// </summary>
    public class DbInitializer : CreateDatabaseIfNotExists<DefaultContext>
    {
        protected override void Seed(DefaultContext context)
        {
            IList<Cycle> defaultCycles = new List<Cycle>();
            IList<Step> stepRegister = new List<Step>();

            // CycleId is a GUID made here rather than by the database, so the steps can point at
            // their cycle before anything is saved.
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

            // The order counter is not reset between the two loops. The first cycle's steps get
            // StepOrder 0 to 4 and ExecutionTime 3, 6, 9, 12 and 15. The second cycle's steps get
            // StepOrder 5 to 9, ExecutionTime 18 to 30, and the descriptions "Etapa 5" to "Etapa
            // 9".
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

            // Everything queued above is written at this point, so a failure here leaves no
            // partial seed.
            context.SaveChanges();
            base.Seed(context);
        }
    }
}
