/*
 * Declares the instance-cycle operations the controller offers: create, update, delete by id, and
 * reads of all views or one view by id.
 */
namespace Chef.Controller.Interfaces
{
    using Chef.Domain;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    public interface IInstanceCyclesController
    {
        void Create(InstanceCycle instance);
        void Delete(int Id);
        IEnumerable<DtoInstanceCyclesView> GetAll();
        DtoInstanceCyclesView GetById(int id);
        void Update(InstanceCycle instance);

    }
}
