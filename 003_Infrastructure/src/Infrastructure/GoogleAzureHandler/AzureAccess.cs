/*
 * Sends _utterance to a LUIS staging-slot prediction and writes the returned query and each entity
 * to debug output. Nothing is returned to the caller.
 */
using Infrastructure.CloudServiceAPI;
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime;
using Microsoft.Azure.CognitiveServices.Language.LUIS.Runtime.Models;
using Microsoft.Rest;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Infrastructure.GoogleAzureHandler
{
    public partial class AzureAccess : IAzureAccess
    {
        public async Task ConfigureLuisAsync()
        {
            try
            {
                // The endpoint comes from the LUIS_EndPoint application setting, and the app id
                // used below comes from LUIS_AppId.
                var client = new LUISRuntimeClient(createCredentials())
                {
                    Endpoint = ConfigurationManager.AppSettings["LUIS_EndPoint"]
                };

                var requestOptions = new PredictionRequestOptions
                {
                    DeploymentSlot = "Staging",
                    LogOnAzureInsights = false
                };

                var luisResponse = await client.Prediction.GetSlotPredictionAsync(ConfigurationManager.AppSettings["LUIS_AppId"], _utterance, requestOptions);

                Debug.WriteLine(luisResponse.Query);

                // Entities are iterated as key/value pairs, and each value is written in its
                // default string form.
                foreach (var entity in luisResponse.Prediction.Entities)
                {
                    Debug.WriteLine(entity.Key + ": " + entity.Value);
                }

                Debug.WriteLine("Process finished.");

            }
            catch (Exception e)
            {
                // The message is printed and the exception rethrown, so the awaiting caller still
                // sees the failure.
                Console.WriteLine(e.Message);
                throw e;
            }
        }
    }
}
