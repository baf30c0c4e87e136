using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Creates and finds broker masters.
    /// </summary>
    public interface IBrokerMastRepository
    {
        /// <summary>
        /// To create a new Master in Busy Database for BrokerList Master excel import
        /// </summary>
        bool createBroker(string items, ref string msg);

        /// <summary> To modify an existing Master in Busy Database for BrokerList Master excel import </summary>
        bool modifyBroker(string filldata, string fieldnames, ref string msg);

        /// <summary>
        /// Overload that creates from an entity.
        /// </summary>
        bool createBroker(Master1Entity masterObj);
        string getBrokerByName(string strName);
    }
}
