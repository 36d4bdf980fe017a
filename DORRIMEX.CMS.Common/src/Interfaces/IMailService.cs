/*
 * Declares two ways to send email: by numeric template id with a variables dictionary, or via
 * SendGrid with a string template id and a data object; the order id is optional in both.
 */
namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IMailService
    {
        Task<bool> SendEmail(int? customerId, string email, long templateId, Dictionary<string, object> variables, int? orderId = null);
        Task<bool> SendEmailViaSendGrid(int? customerId, string email, string templateId, object templateData, int? orderId = null);
    }
}
