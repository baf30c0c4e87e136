/*
 * Wraps an injected instance-cycle repository behind the controller interface and passes each call
 * straight through to it. Create, Update and Delete each call the matching repository method and
 * then Commit. The reads return the repository's result as is. Every catch block rethrows with a
 * bare throw, so callers get the original exception and stack trace.
 */
namespace Chef.Controller
{
	using Chef.Controller.Interfaces;
	using Chef.Domain;
	using System;
    using System.Collections.Generic;
    using Chef.Domain.Interfaces;

    public class InstanceCyclesController : IInstanceCyclesController
    {
        /// <summary>
        /// Supplied once through the constructor and shared by all five methods. Nothing here
        /// checks it for null.
        /// </summary>
        private readonly IInstnCyclRepository _repository;

        public InstanceCyclesController(IInstnCyclRepository repository)
        {
            this._repository = repository;
        }

        public void Create(InstanceCycle instance)
        {
            try
            {
                // Commit runs second, so if Create throws, Commit is never reached.
                this._repository.Create(instance);
                this._repository.Commit();
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public void Delete(int Id)
        {
            try
            {
                this._repository.Delete(Id);
                this._repository.Commit();
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public IEnumerable<DtoInstanceCyclesView> GetAll()
        {
            try
            {
                // Returns the result of the repository's GetAllAndSave unchanged.
                var obj = this._repository.GetAllAndSave();
                return obj;
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public DtoInstanceCyclesView GetById(int id)
        {
            try
            {
                var obj = this._repository.GetById(id);
                return obj;
            }
            catch (System.Exception e)
            {  
                throw;
            }
        }

        public void Update(InstanceCycle instance)
        {
            try
            {
                this._repository.Update(instance);
                this._repository.Commit();
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
