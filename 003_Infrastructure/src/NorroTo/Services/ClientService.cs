/*
 * Handles clients; every method except TransferToArchive forwards to the injected client
 * repository and returns its result. TransferToArchive mixes two paths. It reads and rewrites the
 * client through its own PostgreSQL connector, and it records the archive transfer through the
 * repository.
 */
using System;
using NorroTo.Domain.Extension;
using NorroTo.Domain.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorroTo.Controller;
using NorroTo.Domain.DTO;
using NorroTo.Domain.Enums;
using NorroTo.Properties;

namespace NorroTo.Services
{
    public class ClientService : IClientService
    {
        /// <summary>
        /// Named _service, but it holds the client repository.
        /// </summary>
        private readonly IClientRepository _service;

        public ClientService(IClientRepository service)
        {
            _service = service;
        }

        /// <summary>
        /// Two writes: the client's status goes to Archive through its own connection, then the
        /// archive record is created through the repository. If the second write fails, the client
        /// is written back as it was read, and the catch prints the error and rethrows it.
        /// </summary>
        public async Task TransferToArchive(int id, DateTime date, int reasonId, DateTime dateReason, 
                                            string info, DateTime datePasport, string personId)
        {
            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {
                // Unlike AgreementService, the id is given to FindClient as an anonymous object
                // with an id property rather than formatted into the text.
                var res = await dataBase.ReadAsync<ClientDTO>(ClientSql.FindClient, new {id});
                
                // The connection is closed, given a new transaction and reopened before the write,
                // in the same order AgreementService uses.
                await dataBase.CloseConnection();

                dataBase.NewTransaction();

                await dataBase.OpenConnection();

                // The DTO is adapted to a Client to set Status and UpdateDate, then adapted back
                // for the update statement.
                var result = res.FirstOrDefault().AdaptClient();
                result.Status = (int)Status.Archive;
                result.UpdateDate = date;
                var client = result.AdaptDTO();
                await dataBase.DoSqlAsync(ClientSql.UpdateClient , client);
                
                try
                {
                    // dateReason is stored as DateAppearance and datePasport as DatePassport; the
                    // client id is the id passed in.
                    await _service.CreateTransferToArchive(new TransferArchive
                    {
                        ClientId = id,
                        Date = date,
                        ReasonId = reasonId,
                        DateAppearance = dateReason,
                        Info = info,
                        DatePassport = datePasport,
                        PersonId = personId
                    });
                }
                catch
                {
                    // No archive record: the client goes back to the status and date it was read with.
                    await dataBase.DoSqlAsync(ClientSql.UpdateClient, res.FirstOrDefault());
                    // This rethrow reaches the outer catch, so the failure is printed once and
                    // then passed to the caller.
                    throw;
                }

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }
        }

        public async Task<Client> GetWhereId(int id)
        {
            return await _service.GetWhereId(id);
        }

        public async Task<ClientViewmodel> GetInformationClient(int id)
        {
            return await _service.GetInformationClient(id);
        }

        /// <summary>
        /// Makes the same repository call that TransferToArchive makes, but leaves the client's
        /// status unchanged.
        /// </summary>
        public async Task CreateTransferToArchive(TransferArchive data)
        {
            await _service.CreateTransferToArchive(data);
        }

        /// <summary>
        /// The pagination, filter and sort request goes to the repository unchanged.
        /// </summary>
        public async Task<PaginationClientList> GetDataPaginationFilterAndSortClients(PaginationClientListSQL sql)
        {
            return await _service.GetDataPaginationFilterAndSortClients(sql);
        }

        public async Task Update(Client client)
        {
            await _service.Update(client);
        }

        public async Task Add(Client obj)
        {
            await _service.Add(obj);
        }

        /// <summary>
        /// Passes only the id and the new phone string to the repository.
        /// </summary>
        public async Task UpdatePhone(int id, string phone)
        {
            await _service.UpdatePhone(id, phone);
        }

        public async Task<IEnumerable<Client>> GetAllActive()
        {
            return await _service.GetAllActive();
        }

        public async Task<IEnumerable<Client>> GetAll()
        {
            return await _service.GetAll();
        }

        public async Task<IEnumerable<ClientViewmodel>> GetAllClientVM()
        {
            return await _service.GetAllClientVM();
        }

        public async Task<IEnumerable<MiniClient>> GetSmallAll()
        {
            return await _service.GetSmallAll();
        }

        public async Task<ClientViewModelAgreement> GetInformationClientAgreement(int id)
        {
            return await _service.GetInformationClientAgreement(id);
        }

        public async Task InformationReadclient(int id)
        {
            await _service.InformationReadclient(id);
        }
    }
}
