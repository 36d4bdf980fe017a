// Stand-in for the CMS server, which is not in the tree: /api/Questionnaire (answers saved against
// an order or a track-entry order group).
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Questionnaire;

namespace CmsServer.Endpoints;

public static class QuestionnaireEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/api/Questionnaire/Order/{orderId:guid}", (Guid orderId, List<QuestionDTO> answers, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null) return Results.NotFound();
                o.Answers = answers;
                return Results.Ok();
            }
        });

        app.MapPost("/api/Questionnaire/OrderGroup/{orderGroupId:guid}", (Guid orderGroupId, List<QuestionDTO> answers, Store store) =>
        {
            lock (store.Sync)
            {
                store.OrderGroupAnswers[orderGroupId] = answers;
                return Results.Ok();
            }
        });
    }
}
