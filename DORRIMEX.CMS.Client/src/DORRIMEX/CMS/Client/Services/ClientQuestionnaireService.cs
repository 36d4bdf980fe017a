/*
 * Client-side proxy that saves a list of questionnaire answers against either an order or an order
 * group. Each method posts the list as JSON to /api/Questionnaire and reports only whether the
 * server accepted it.
 */
using DORRIMEX.CMS.Common.DTOs.Questionnaire;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services;

public class ClientQuestionnaireService(HttpClient httpClient, ILogger<ClientQuestionnaireService> logger) : IQuestionnaireService
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly ILogger<ClientQuestionnaireService> _logger = logger;

    public async Task<bool> SaveAgainstOrder(Guid orderId, List<QuestionDTO> questions)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Questionnaire/Order/{orderId}", JsonContent.Create(questions));

            // The response body is ignored. True means a 2xx status; false covers any other status
            // and, through the catch, any thrown exception, which is the only case that gets
            // logged.
            return response.IsSuccessStatusCode;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SaveAgainstOrder failed");
            return false;
        }
    }

    public async Task<bool> SaveAgainstOrderGroup(Guid orderGroupId, List<QuestionDTO> questions)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Questionnaire/OrderGroup/{orderGroupId}", JsonContent.Create(questions));

            return response.IsSuccessStatusCode;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SaveAgainstOrder failed");
            return false;
        }
    }
}
