/*
 * Creates a revision portfolio checklist for an approval, either from a given template and start
 * date or through the five-year path, which takes neither. Both return a Result wrapper rather
 * than a bare value.
 */
using CertAdmin.Application.Common.Results;

namespace CertAdmin.Application.Features.RevisionChecklists;

public interface IRevisionPortfolioChecklistCreationService
{
    Task<Result<RevisionPortfolioChecklistCreation>> CreateFromTemplateAsync(
        int approvalId,
        int templateId,
        DateTime startDate,
        RevisionPortfolioChecklistCreateScope scope,
        CancellationToken cancellationToken);

    Task<Result<RevisionPortfolioChecklistCreation>> CreateFiveYearAsync(
        int approvalId,
        RevisionPortfolioChecklistCreateScope scope,
        CancellationToken cancellationToken);
}
