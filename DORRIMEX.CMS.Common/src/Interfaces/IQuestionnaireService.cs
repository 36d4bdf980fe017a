/*
 * Declares saving questionnaire answers against a single order or against an order group, each
 * returning a bool.
 */
using DORRIMEX.CMS.Common.DTOs.Questionnaire;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IQuestionnaireService
    {
        Task<bool> SaveAgainstOrder(Guid orderId, List<QuestionDTO> questions);
        Task<bool> SaveAgainstOrderGroup(Guid orderGroupId, List<QuestionDTO> questions);
    }
}
