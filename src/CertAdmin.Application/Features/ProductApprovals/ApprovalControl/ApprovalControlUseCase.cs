/*
 * Serves the approval-control list and summary straight from the query, and changes how a
 * selection of product approvals is routed, in two steps. PreviewAsync and ApplyAsync build the
 * same plan through PlanAsync. The plan holds a routing target derived from the action, the
 * selected approvals sorted by id, the subset whose routing would change, and a SHA-256 token over
 * the action, the target and every selected approval. Apply writes only when the caller sends back
 * a token equal to the one just recomputed. It then updates the changed approvals, saves once, and
 * queues each one for re-indexing after the save.
 */
using System.Security.Cryptography;
using System.Text;
using CertAdmin.Application.Common.Results;
using CertAdmin.Application.Features.ProductApprovals.Indexing;
using CertAdmin.Domain.Utility;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

/// <summary>
/// The approval-control page, and batch changes of how approvals are routed to the revision portfolio:
/// previewed first, then applied when the selection has not changed since the preview.
/// </summary>
public sealed class ApprovalControlUseCase(
    IApprovalControlQuery query,
    IApprovalControlRepository repository,
    IProductApprovalIndexingQueue indexingQueue)
{
    public Task<ApprovalControlListPageDto> GetPageAsync(ApprovalControlListPageParams parameters, CancellationToken cancellationToken) =>
        query.GetPageAsync(parameters, cancellationToken);

    public Task<ApprovalControlSummaryDto> GetSummaryAsync(CancellationToken cancellationToken) =>
        query.GetSummaryAsync(cancellationToken);

    /// <summary>
    /// Preview only counts; it loads facts but writes nothing.
    /// </summary>
    public async Task<Result<ApprovalControlBatchPreviewDto>> PreviewAsync(ApprovalControlBatchRequest request, CancellationToken cancellationToken)
    {
        var plan = await PlanAsync(request, cancellationToken);
        if (plan is Result<BatchPlan>.Failed failed)
        {
            return new Result<ApprovalControlBatchPreviewDto>.Failed(failed.Failure);
        }

        // Removed assignments are counted only when the target clears the head of research, which
        // happens for UseDirectAssignees and Exclude. For example, 10 matched and 4 changed, 3 of
        // them with a head, gives 3.
        return Result.Success(new ApprovalControlBatchPreviewDto
        {
            MatchedCount = plan.Value.Facts.Count,
            ChangedCount = plan.Value.Changed.Count,
            HeadOfResearchAssignmentsRemoved = plan.Value.Target is { HeadOfResearchId: null, KeepHeadOfResearch: false }
                ? plan.Value.Changed.Count(fact => fact.HeadOfResearchId is not null)
                : 0,
            PreviewToken = plan.Value.Token
        });
    }

    public async Task<Result<ApprovalControlBatchResultDto>> ApplyAsync(ApprovalControlBatchRequest request, CancellationToken cancellationToken)
    {
        var plan = await PlanAsync(request, cancellationToken);
        if (plan is Result<BatchPlan>.Failed failed)
        {
            return new Result<ApprovalControlBatchResultDto>.Failed(failed.Failure);
        }

        // The token is recomputed from current data. If the selection or any value that goes into
        // the token differs from the preview, the strings differ and nothing is written. A missing
        // token also conflicts.
        if (!string.Equals(request.PreviewToken, plan.Value.Token, StringComparison.Ordinal))
        {
            return Result.Conflict<ApprovalControlBatchResultDto>("Utvalget er endret siden forhåndsvisningen. Forhåndsvis på nytt.");
        }

        var changedIds = plan.Value.Changed.Select(fact => fact.Id).ToList();
        // Only changed approvals are loaded and written. Unchanged ones are counted in
        // MatchedCount but left alone.
        var approvals = await repository.LoadTrackedApprovalsAsync(changedIds, cancellationToken);
        foreach (var approval in approvals.Values)
        {
            // The target's head id wins when set. Otherwise the current head is kept for
            // ResetAutomatic and cleared for every other action.
            approval.HeadOfResearchId = plan.Value.Target.HeadOfResearchId ?? (plan.Value.Target.KeepHeadOfResearch ? approval.HeadOfResearchId : null);
            approval.RevisionPortfolioRoutingMode = plan.Value.Target.Mode;
            approval.RevisionPortfolioRoutingReason = plan.Value.Target.Reason;
        }

        // Saving comes before queueing, so work items are queued only after the changes are saved.
        // An exception from the save leaves nothing queued.
        await repository.SaveChangesAsync(cancellationToken);
        foreach (var approvalId in changedIds)
        {
            await indexingQueue.EnqueueAsync(
                new ProductApprovalIndexingWorkItem(approvalId, ProductApprovalIndexingSources.ApprovalControl),
                cancellationToken);
        }

        return Result.Success(new ApprovalControlBatchResultDto
        {
            MatchedCount = plan.Value.Facts.Count,
            ChangedCount = changedIds.Count
        });
    }

    private async Task<Result<BatchPlan>> PlanAsync(ApprovalControlBatchRequest request, CancellationToken cancellationToken)
    {
        // A blank or whitespace-only reason becomes null and any other reason is trimmed.
        // ResetAutomatic ignores it and always uses null.
        var reason = string.IsNullOrWhiteSpace(request.Reason) ? null : request.Reason.Trim();
        RoutingTarget target;
        switch (request.Action)
        {
            case ApprovalControlAction.AssignHeadOfResearch:
                // A missing head id fails with the same message as an inactive one.
                if (request.HeadOfResearchId is not int headOfResearchId
                    || !await repository.IsActiveHeadOfResearchAsync(headOfResearchId, cancellationToken))
                {
                    return Result.ValidationFailed<BatchPlan>("Velg en aktiv forskningsleder.");
                }

                target = new RoutingTarget(RevisionPortfolioRoutingMode.HeadOfResearch, headOfResearchId, false, reason);
                break;
            case ApprovalControlAction.UseDirectAssignees:
                target = new RoutingTarget(RevisionPortfolioRoutingMode.DirectAssignees, null, false, reason);
                break;
            case ApprovalControlAction.ResetAutomatic:
                target = new RoutingTarget(RevisionPortfolioRoutingMode.Automatic, null, true, null);
                break;
            case ApprovalControlAction.Exclude:
                target = new RoutingTarget(RevisionPortfolioRoutingMode.Excluded, null, false, reason);
                break;
            // Any action value outside the four handled cases fails validation before any facts
            // are loaded.
            default:
                return Result.ValidationFailed<BatchPlan>("Ukjent handling.");
        }

        // Sorting by id keeps the token independent of the order in which the repository returns
        // facts.
        var facts = (await repository.LoadSelectionFactsAsync(request.Selection, cancellationToken)).OrderBy(fact => fact.Id).ToList();
        // An approval changes when its mode or its reason differs, or when its head differs from
        // the target's, unless the head is kept. For ResetAutomatic only mode and reason matter.
        var changed = facts.Where(fact => fact.RevisionPortfolioRoutingMode != target.Mode
                                          || fact.RevisionPortfolioRoutingReason != target.Reason
                                          || (!target.KeepHeadOfResearch && fact.HeadOfResearchId != target.HeadOfResearchId)).ToList();
        return Result.Success(new BatchPlan(facts, changed, target, ComputeToken(request.Action, target, facts)));
    }

    /// <summary>A fingerprint of the action and of the selected approvals as they stand now.</summary>
    private static string ComputeToken(ApprovalControlAction action, RoutingTarget target, IEnumerable<ApprovalControlApprovalFact> facts)
    {
        // The token text is the action, the target record's text (which lists its property values)
        // and each fact's string form, joined with '|'. The 32-byte hash becomes a 64-character
        // uppercase hex string, compared ordinally in ApplyAsync.
        var text = new StringBuilder($"{action}|{target}");
        foreach (var fact in facts)
        {
            text.Append('|').Append(fact);
        }

        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text.ToString())));
    }

    /// <summary>
    /// KeepHeadOfResearch is true only for ResetAutomatic.
    /// </summary>
    private sealed record RoutingTarget(RevisionPortfolioRoutingMode Mode, int? HeadOfResearchId, bool KeepHeadOfResearch, string? Reason);

    private sealed record BatchPlan(
        IReadOnlyList<ApprovalControlApprovalFact> Facts,
        IReadOnlyList<ApprovalControlApprovalFact> Changed,
        RoutingTarget Target,
        string Token);
}
