namespace CertAdmin.Application.Features.Applications.PersonApplications;

public sealed record PersonApplicationDisciplineReference(
    int Id,
    string Name);

public sealed record PersonApplicationIssuerReference(
    int Id,
    string Name);

public sealed record PersonApplicationCertifiedPersonReference(
    int Id,
    string FirstName,
    string LastName);

public sealed record PersonApplicationExistingCertificate(
    int PersonApprovalId,
    int? ApprovalDisciplineId);
