/*
 * Declares a synchronous generator that turns one application submission detail DTO into a
 * generated file.
 */
namespace CertAdmin.Application.Features.Applications;

public interface IApplicationSummaryPdfGenerator
{
    ApplicationGeneratedFile Generate(ApplicationSubmissionDetailDto application);
}
