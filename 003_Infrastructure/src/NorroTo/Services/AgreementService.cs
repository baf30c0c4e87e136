/*
 * Handles agreements for the rest of the program. Most methods pass straight through to the
 * injected agreement repository. The cancel, update, renew, extend and conclusion-document methods
 * instead work on PostgreSQL directly. Each of these gets a connector from the connection string
 * and reads the agreement by id. It then closes the connection, starts a new transaction, reopens
 * the connection, changes a few fields on the first row read and writes the whole object back. Any
 * exception in these methods is printed and then rethrown to the caller.
 */
using System;
using NorroTo.Controller;
using NorroTo.Domain;
using NorroTo.Domain.DTO;
using NorroTo.Domain.Enums;
using NorroTo.Domain.Extension;
using NorroTo.Domain.Interface;
using NorroTo.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace NorroTo.Services
{
    public class AgreementService : IAgreementService
    {
        /// <summary>
        /// Named _service, but it holds the agreement repository that every pass-through method
        /// below calls.
        /// </summary>
        private readonly IAgreementRepository _service;
        private readonly IClientRepository _clientRepository;
        private readonly IEarningRepository _earningRepository;
        private readonly PostgreSQL database;

        public AgreementService(IAgreementRepository service, IClientRepository clientRepository, IEarningRepository earningRepository,
                                PostgreSQL database)
        {
            _service = service;
            _clientRepository = clientRepository;
            _earningRepository = earningRepository;
            this.database = database;
        }

        public async Task Add(Agreement obj)
        {
            await _service.Add(obj);
        }
        
        /// <summary>
        /// Makes the same repository call as GetWhereId; GetSchedule uses it to load the agreement
        /// before asking for schedules.
        /// </summary>
        public async Task<Agreement> GetAgreementFullInformation(int id)
        {
            return await _service.GetWhereId(id);
        }

        public async Task Update(Agreement obj)
        {
            await _service.Update(obj);
        }


        public async Task<Agreement> GetWhereId(int id)
        {
            return await _service.GetWhereId(id);
        }

        public async Task<IEnumerable<AgreementClientInfo>> GetAllClient(int clientId)
        {
            return await _service.GetAllClient(clientId);
        }

        /// <summary>
        /// Makes two repository round trips: the agreement is loaded by id, then schedules are
        /// fetched by its City and DateWork. If the lookup yields null, reading City throws.
        /// </summary>
        public async Task<IEnumerable<Schedule>> GetSchedule(int id)
        {
            var res = await GetAgreementFullInformation(id);
            return await _service.GetSchedule(res.City,res.DateWork);
        }

        public async Task<IEnumerable<Agreement>> GetAllAgreement()
        {
            return await _service.GetAllAgreement();
        }

        public async Task<IEnumerable<AgreementListVM>> GetAllAgreementVM()
        {
            return await _service.GetAllAgreementVM();
        }
        
        public async Task<IEnumerable<AgreementListVM>> GetAllAgreementActual()
        {
            return await _service.GetAllAgreementActual();
        }

        public async Task<AgreementListVM> GetAgreementVMWhereId(int id)
        {
            return await _service.GetAgreementVMWhereId(id);
        }

        /// <summary>
        /// Passes the whole id list to the repository in one call.
        /// </summary>
        public async Task<IEnumerable<AgreementListVM>> GetInformationAgreementWhereId(List<int> id)
        {
            return await _service.GetInformationAgreementWhereId(id);
        }

        /// <summary>
        /// Passes dateTimeFinish through unchanged with the agreement id.
        /// </summary>
        public async Task<decimal> GetPenaltySumAgreement(int agreementId, DateTime dateTimeFinish)
        {
            return await _service.GetPenaltySumAgreement(agreementId,dateTimeFinish);
        }

        public async Task<Penalty> GetPenaltyAgreementWhereId(int agreementId)
        {
            return await _service.GetPenaltyAgreementWhereId(agreementId);
        }

        /// <summary>
        /// Only StatusId, Info, BlankId, BlankTemplateId, Note and DateUpdate are changed; every
        /// other property is written back with the value just read.
        /// </summary>
        public async Task CancelAgreement(int id, DateTime dateUpdate, bool info, int blankId, int blankTemplateId, string note, int status)
        {
            // The connection comes from Connector.Instance and the connection string, not from the
            // injected repository, so this work has its own connection.
            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {

                // The id is put into the query text by string.Format, so FindAgreement must hold a
                // {0} placeholder for it.
                var resultSql = await dataBase.ReadAsync<Agreement>(string.Format(AgreementSql.FindAgreement, id));

                // Between the read and the write, the connector is closed, given a new transaction
                // and reopened, so the two run in separate open/close cycles.
                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
        
                // FirstOrDefault gives null when no agreement matches, and the assignment that
                // follows then throws. The catch below prints that exception and rethrows it to
                // the caller.
                var res = resultSql.FirstOrDefault();
                res.StatusId = status;
                res.Info = info;
                res.BlankId = blankId;
                res.BlankTemplateId = blankTemplateId;
                res.Note = note;
                res.DateUpdate = dateUpdate;
                // The whole Agreement object is passed as the parameter source for the update
                // statement.
                await dataBase.DoSqlAsync(AgreementSql.UpdateAgreement,res);

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }

        }
        
        /// <summary>
        /// Follows the same flow as CancelAgreement, but StatusId and BlankTemplateId keep the
        /// values read.
        /// </summary>
        public async Task UpdateAgreement(int id, DateTime dateUpdate, bool info,  int blankId, string note)
        {
            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {

                var resultSql = await dataBase.ReadAsync<Agreement>(string.Format(AgreementSql.FindAgreement, id));

                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
        
                // There is no null check here: an unknown id makes the next assignment throw, and
                // the catch then prints and rethrows it.
                var res = resultSql.FirstOrDefault();
                res.Info = info;
                res.BlankId = blankId;
                res.Note = note;
                res.DateUpdate = dateUpdate;
                await dataBase.DoSqlAsync(AgreementSql.UpdateAgreement,res);

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes only DateWork and DateUpdate. GetSchedule looks schedules up by DateWork, so
        /// after a renew it sees the new date.
        /// </summary>
        public async Task RenewAgreement(int agreementId, DateTime dateUpdate, DateTime dateWork)
        {

            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {

                var resultSql = await dataBase.ReadAsync<Agreement>(string.Format(AgreementSql.FindAgreement, agreementId));
                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
        
                var res = resultSql.FirstOrDefault();
                res.DateWork = dateWork;
                res.DateUpdate = dateUpdate;
                await dataBase.DoSqlAsync(AgreementSql.UpdateAgreement,res);

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }

        }

        /// <summary>
        /// Steps in order: update or create the agreement's damage record, move the finish date and
        /// number, then set the client to Inactive. Each step writes on its own, so a failure
        /// partway keeps the earlier writes, and the catch prints the error and rethrows it.
        /// </summary>
        public async Task ExtendAgreement(int agreementId, DateTime dateUpdate, DateTime dateFinish, string numberAgreement, Damage damage)
        {
            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {
                // The agreement id reaches FindDamageInAgreement through a {0} placeholder.
                var res =  await dataBase.ReadAsync<DamageDTO>(string.Format(AgreementSql.FindDamageInAgreement, agreementId));
                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
        
                // When several damage rows exist, only the first is updated. damage.Status is cast
                // to int for the DTO.
                if (res.Any())
                {
                    var damageDTO = res.FirstOrDefault();
                    damageDTO.Status = (int)damage.Status;
                    damageDTO.Comment = damage.Comment;
                    damageDTO.Sum = damage.Sum;
                    await dataBase.DoSqlAsync(EarningSql.UpdateDamage, damageDTO);
                }
                else
                {
                    // The caller's Damage object is changed in place: its AgreementId is set
                    // before it is converted to a DTO for the insert.
                    damage.AgreementId = agreementId;
                    await dataBase.DoSqlAsync(EarningSql.CreateDamage, damage.AdaptDamageDTO());
                }

                // This agreement read runs on the connection reopened above, after the damage
                // write.
                var resA = await dataBase.ReadAsync<Agreement>(string.Format(AgreementSql.FindAgreement, agreementId));
                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
                
                // NumberAgreement is replaced together with DateFinish, so the agreement number
                // changes whenever the agreement is extended.
                var result = resA.FirstOrDefault();
                result.DateUpdate = dateUpdate;
                result.DateFinish = dateFinish;
                result.NumberAgreement = numberAgreement;
                await dataBase.DoSqlAsync(AgreementSql.UpdateAgreement,result);
                
                // The client id comes from the agreement just read and goes into FindClient
                // through string.Format. ClientService.TransferToArchive passes an anonymous
                // object to the same query instead.
                var resultClient = await dataBase.ReadAsync<ClientDTO>(  
                    string.Format(ClientSql.FindClient ,result.ClientId));
                // The DTO is adapted to a Client so Status and UpdateDate can be set, then adapted
                // back for the update.
                var resClient = resultClient.FirstOrDefault().AdaptClient();
                // Extending an agreement always sets its client to Status.Inactive, cast to int.
                resClient.Status = (int)Status.Inactive;
                resClient.UpdateDate = dateUpdate;
                await dataBase.DoSqlAsync(ClientSql.UpdateClient , resClient.AdaptDTO());

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// Records the verification flag and the verifying person's id. It writes with
        /// UpdateAgreementDocument, not UpdateAgreement.
        /// </summary>
        public async Task CreateConclusionDocument(int agreementId, DateTime dateUpdate, bool verification, string personId)
        {
            var dataBase = Connector.Instance(PropertyProvider.GetPostgreSQLConnectionString());
            await dataBase.OpenConnection();
            dataBase.NewTransaction();

            try
            {
                var res = await dataBase.ReadAsync<Agreement>(string.Format(AgreementSql.FindAgreement, agreementId));
                await dataBase.CloseConnection();
        
                dataBase.NewTransaction();
        
                await dataBase.OpenConnection();
                
                var result = res.FirstOrDefault();
                result.Verification = verification;
                result.VerificationId = personId;
                result.DateUpdate = dateUpdate;
                await dataBase.DoSqlAsync(AgreementSql.UpdateAgreementDocument, result);

                await dataBase.CloseConnection();
            }
            catch (Exception ex)
            {
                Print.ExceptionMessage(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks the agreement up by its number string rather than by its id.
        /// </summary>
        public async Task<AgreementInformationVM> GetAgreementVmWhereNumbeAgreement(string number)
        {
            return await _service.GetAgreementVmWhereNumbeAgreement(number);
        }
        
        /// <summary>
        /// Passes the agreement id through to the repository with no checks.
        /// </summary>
        public async Task InformationReadAgreement(int agreementId)
        {
            await _service.InformationReadAgreement(agreementId);
        }
    }
}
